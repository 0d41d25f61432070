using System;
using System.Windows;

namespace Fenviza.Utilities;

/// <summary>
/// Schließt ein Dialogfenster, sobald das DialogResult seines View-Models gesetzt wird (true: bestätigt, false: abgebrochen).
/// </summary>
public static class DialogCloser
{
    public static readonly DependencyProperty DialogResultProperty =
        DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(null, DialogResultChanged));

    public static void SetDialogResult(Window target, bool? value) => target.SetValue(DialogResultProperty, value);

    public static bool? GetDialogResult(Window target) => (bool?)target.GetValue(DialogResultProperty);

    private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (!(d is Window window) || e.NewValue == null || !window.IsLoaded)
        {
            return;
        }
        try
        {
            window.DialogResult = (bool?)e.NewValue;
        }
        catch (InvalidOperationException)
        {
            // nicht modal geöffnet
            window.Close();
        }
    }
}
