/*
 * Holds two UserSettings objects, one for the user and one global.
 */
using GalaSoft.MvvmLight;
using IxnoNo;

namespace CyriLix.ViewModel
{
    public class QuickSettingsViewModel : ViewModelBase
    {
        public UserSettings UserSettings { get; set; }
        public UserSettings GlobalSettings { get; set; }
    }
}
