using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace CyriLix.Model
{
    /// <summary>
    /// Die Bedienelemente der Kopfleiste: Menüknöpfe, Statuszeile (Uhr) und Beschriftungen.
    /// </summary>
    public class DynamicControls
    {
        public ObservableCollection<MenuButton> MenuButtons { get; set; } = new ObservableCollection<MenuButton>();
        public ObservableCollection<StatusText> StatusPanel { get; set; } = new ObservableCollection<StatusText>();
        public ObservableCollection<CaptionText> CaptionsPanel { get; set; } = new ObservableCollection<CaptionText>();
    }

    public class MenuButton : ObservableObject
    {
        private ICommand _command;
        private Visibility _visible;

        public string Caption { get; set; }

        public ICommand Command
        {
            get => _command;
            set
            {
                _command = value;
                RaisePropertyChanged();
            }
        }

        public Visibility Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                RaisePropertyChanged();
            }
        }
    }

    public class StatusText : ObservableObject
    {
        private string _caption;

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                RaisePropertyChanged();
            }
        }
    }

    public class CaptionText : StatusText
    {
    }
}
