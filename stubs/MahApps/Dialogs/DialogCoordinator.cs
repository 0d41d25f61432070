// Stand-in für MahApps.Metro (MahApps.Metro.Controls.Dialogs): die Dialog-API, die CyriLix aufruft, aus diesen Aufrufern
// geschrieben. Die Dialoge sind schlichte WPF-Fenster über dem Hauptfenster (statt der Overlay-Dialoge im MetroWindow).
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme,
        Accented,
        Inverted
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";
        public string NegativeButtonText { get; set; } = "Cancel";
        public MetroDialogColorScheme ColorScheme { get; set; }
        public bool AnimateShow { get; set; } = true;
        public bool AnimateHide { get; set; } = true;
    }

    /// <summary>Ein Dialog, der über dem Fenster liegt; HideMetroDialogAsync schließt ihn.</summary>
    public class BaseMetroDialog : ContentControl
    {
    }

    public interface IDialogCoordinator
    {
        Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null);
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);
        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null);
        Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);
    }

    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        /// <summary>Fragt einen Text ab; Abbrechen (NegativeButtonText) gibt null.</summary>
        public Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var input = new TextBox { Margin = new Thickness(0, 8, 0, 8) };
            string result = null;
            var window = CreateWindow(title, message, input);
            AddButtons(window, settings, true, affirmative => { result = affirmative ? input.Text : null; });
            window.Loaded += (s, e) => input.Focus();
            window.ShowDialog();
            return Task.FromResult(result);
        }

        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var result = MessageDialogResult.Negative;
            var window = CreateWindow(title, message, null);
            AddButtons(window, settings, false, affirmative => { result = MessageDialogResult.Affirmative; });
            window.ShowDialog();
            return Task.FromResult(result);
        }

        /// <summary>Zeigt den Fortschritt nicht-modal; der Controller ändert und schließt ihn.</summary>
        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var bar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100, Margin = new Thickness(0, 8, 0, 0) };
            var window = CreateWindow(title, message, bar);
            var controller = new ProgressDialogController(window, (TextBlock)((StackPanel)window.Content).Children[0], bar, settings ?? new MetroDialogSettings());
            controller.SetCancelable(isCancelable);
            window.Show();
            return Task.FromResult(controller);
        }

        public Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            var host = dialog == null ? null : Window.GetWindow(dialog);
            host?.Close();
            return Task.CompletedTask;
        }

        private static Window CreateWindow(string title, string message, UIElement extra)
        {
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            if (extra != null)
            {
                panel.Children.Add(extra);
            }
            var owner = Application.Current?.MainWindow;
            return new Window
            {
                Title = title,
                Content = panel,
                Width = 480,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Owner = owner != null && owner.IsVisible ? owner : null
            };
        }

        private static void AddButtons(Window window, MetroDialogSettings settings, bool withNegative, Action<bool> onClose)
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var ok = new Button { Content = settings.AffirmativeButtonText, IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            ok.Click += (s, e) => { onClose(true); window.Close(); };
            buttons.Children.Add(ok);
            if (withNegative)
            {
                var cancel = new Button { Content = settings.NegativeButtonText, IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
                cancel.Click += (s, e) => { onClose(false); window.Close(); };
                buttons.Children.Add(cancel);
            }
            ((StackPanel)window.Content).Children.Add(buttons);
        }
    }

    public class ProgressDialogController
    {
        private readonly Window _window;
        private readonly TextBlock _message;
        private readonly ProgressBar _bar;
        private readonly MetroDialogSettings _settings;
        private Button _cancel;

        internal ProgressDialogController(Window window, TextBlock message, ProgressBar bar, MetroDialogSettings settings)
        {
            _window = window;
            _message = message;
            _bar = bar;
            _settings = settings;
        }

        public bool IsCanceled { get; private set; }

        public void SetIndeterminate() => _window.Dispatcher.Invoke(() => _bar.IsIndeterminate = true);

        public void SetProgress(double value) => _window.Dispatcher.Invoke(() =>
        {
            _bar.IsIndeterminate = false;
            _bar.Value = value;
        });

        public void SetMessage(string message) => _window.Dispatcher.Invoke(() => _message.Text = message);

        /// <summary>Zeigt oder verbirgt den Abbrechen-Knopf (NegativeButtonText).</summary>
        public void SetCancelable(bool value) => _window.Dispatcher.Invoke(() =>
        {
            if (value && _cancel == null)
            {
                _cancel = new Button { Content = _settings.NegativeButtonText, HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 80, Margin = new Thickness(0, 8, 0, 0) };
                _cancel.Click += (s, e) => IsCanceled = true;
                ((StackPanel)_window.Content).Children.Add(_cancel);
            }
            if (_cancel != null)
            {
                _cancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        });

        public Task CloseAsync()
        {
            _window.Dispatcher.Invoke(() => _window.Close());
            return Task.CompletedTask;
        }
    }
}
