// Stand-in für MahApps.Metro (MahApps.Metro.Controls): MetroWindow, Tile und Flyout, wie Fenviza sie in XAML
// und Code-behind nutzt, samt dem XAML-Namespace http://metro.mahapps.com/winfx/xaml/controls. Schlichte WPF-Controls
// ohne das Metro-Aussehen.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    /// <summary>Eine Kachel: ein Knopf mit Titel.</summary>
    public class Tile : Button
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(Tile), new PropertyMetadata(null, (d, e) => ((Tile)d).UpdateContent()));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private void UpdateContent()
        {
            if (Content == null || Content is string)
            {
                Content = Title;
            }
        }
    }

    /// <summary>Ein ausklappbares Feld: sichtbar, solange IsOpen; meldet das Öffnen/Schließen mit IsOpenChanged.</summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Flyout)d).OnIsOpenChanged()));

        public static readonly RoutedEvent IsOpenChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(IsOpenChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Flyout));

        public static readonly RoutedEvent ClosingFinishedEvent =
            EventManager.RegisterRoutedEvent(nameof(ClosingFinished), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Flyout));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public event RoutedEventHandler IsOpenChanged
        {
            add => AddHandler(IsOpenChangedEvent, value);
            remove => RemoveHandler(IsOpenChangedEvent, value);
        }

        public event RoutedEventHandler ClosingFinished
        {
            add => AddHandler(ClosingFinishedEvent, value);
            remove => RemoveHandler(ClosingFinishedEvent, value);
        }

        private void OnIsOpenChanged()
        {
            Visibility = IsOpen ? Visibility.Visible : Visibility.Collapsed;
            RaiseEvent(new RoutedEventArgs(IsOpenChangedEvent, this));
            if (!IsOpen)
            {
                RaiseEvent(new RoutedEventArgs(ClosingFinishedEvent, this));
            }
        }
    }
}
