// Stand-in für Xceed.Wpf.Toolkit.MessageBox: zeigt die Meldung im Meldungsfenster von WPF.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }
}
