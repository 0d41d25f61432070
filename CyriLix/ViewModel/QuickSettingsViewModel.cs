/*
 * Holds two UserSettings objects, one per user and one global, as plain auto-properties.
 */
using IxnoNo;
using GalaSoft.MvvmLight;

namespace CyriLix.ViewModel
{
    public class QuickSettingsViewModel :ViewModelBase
    {
        public UserSettings UserSettings { get; set; }

        public UserSettings GlobalSettings { get; set; }
    }
}
