using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CyriLix.Interfaces;
using CyriLix.ViewModel;
using Fenviza.View;
using Fenviza.View.Controls;
using Fenviza.View.Pages;
using GalaSoft.MvvmLight.Messaging;
using IxnoNo.Messages;
using Microsoft.Practices.ServiceLocation;

namespace Fenviza.Utilities;

/// <summary>
/// Die Empfänger der Dialog-Nachrichten: die View-Models schicken eine Nachricht und lesen gleich danach ihren State;
/// hier wird dazu das Fenster modal gezeigt und das Ergebnis in die Nachricht geschrieben.
/// </summary>
public static class DialogMessageReceivers
{
    private static readonly object Recipient = new object();

    private static SalesPageViewModel Sales => ServiceLocator.Current.GetInstance<SalesPageViewModel>();

    public static void Register()
    {
        var messenger = Messenger.Default;

        messenger.Register<ReversalMessage>(Recipient, message =>
        {
            var viewModel = Sales.ReversalVm;
            viewModel.ReversalComment = string.Empty;
            var accepted = ShowDialog(new ReversalDialog(), viewModel);
            message.ReversalComment = viewModel.ReversalComment ?? string.Empty;
            message.State = accepted ? DialogMessage.DialogState.Yes : DialogMessage.DialogState.No;
        });

        messenger.Register<MultiplePluMessage>(Recipient, message =>
            message.State = ShowDialog(new SelectMultiplePlu(), Sales.MultiplePlu) ? DialogState.Yes : DialogState.No);

        messenger.Register<MultiplePluDialogMessage>(Recipient, message =>
            message.State = ShowDialog(new SelectMultiplePlu(), Sales.MultiplePlu) ? DialogMessage.DialogState.Yes : DialogMessage.DialogState.No);

        messenger.Register<VariablePriceMessage>(Recipient, message =>
            message.State = ShowDialog(new VariablePrice(), Sales.VariablePrice) ? VariablePriceMessage.DialogState.Yes : VariablePriceMessage.DialogState.No);

        messenger.Register<SupplementMessage>(Recipient, message =>
            message.State = ShowDialog(new SupplementSelect(), Sales.SupplementVm) ? SupplementMessage.DialogState.Yes : SupplementMessage.DialogState.No);

        messenger.Register<DiscountDialogMessage>(Recipient, message =>
            message.State = ShowDialog(new RapidDiscount(), Sales.QuickDiscount) ? DialogMessage.DialogState.Yes : DialogMessage.DialogState.No);

        messenger.Register<RksvReceiptPopupMessage>(Recipient, message =>
        {
            var window = new Window
            {
                Title = "RKSV",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new Frame { Content = new RksvActivation() }
            };
            message.State = ShowDialog(window, ServiceLocator.Current.GetInstance<RksvViewModel>()) ? DialogState.Yes : DialogState.No;
        });

        // EC-Zahlung am Terminal: EcModal zahlt beim Öffnen und schließt sich mit dem Ergebnis (oder "Manuell bestätigen")
        messenger.Register<EcPaymentMessage>(Recipient, message =>
            message.State = ShowModal(new EcModal(message)) ? DialogState.Ok : DialogState.No);

        messenger.Register<CriticalConsistencyMessage>(Recipient, message => new CriticalStock().Show());

        messenger.Register<CloseWindowMessage>(Recipient, message => AppWindowUtility.CloseWindowByName((string)message.Payload));

        messenger.Register<PopupMessage>(Recipient, message =>
        {
            MessageBox.Show((string)message.Payload);
            message.State = DialogState.Ok;
        });

        // Rechnung: den eben gebuchten Beleg in der Belegsuche zeigen (dort Rechnung und Bewirtungsbeleg drucken)
        messenger.Register<InvoiceLookupMessage>(Recipient, message =>
        {
            var lookup = ServiceLocator.Current.GetInstance<LookupReceiptViewModel>();
            ServiceLocator.Current.GetInstance<IFrameNavigationService>().NavigateTo("LookupReceipt");
            lookup.LookupNumber = (string)message.Payload;
            lookup.LookupReceipt.Execute(null);
        });
    }

    /// <summary>
    /// Zeigt das Fenster modal mit dem View-Model; es schließt sich, wenn dessen DialogResult gesetzt wird.
    /// </summary>
    private static bool ShowDialog(Window window, object viewModel)
    {
        viewModel.GetType().GetProperty("DialogResult")?.SetValue(viewModel, null);
        window.DataContext = viewModel;
        window.SetBinding(DialogCloser.DialogResultProperty, new Binding("DialogResult"));
        return ShowModal(window);
    }

    /// <summary>
    /// Zeigt das Fenster modal über dem Hauptfenster.
    /// </summary>
    private static bool ShowModal(Window window)
    {
        var owner = Application.Current.MainWindow;
        if (owner != null && owner != window && owner.IsVisible)
        {
            window.Owner = owner;
        }
        return window.ShowDialog() == true;
    }
}
