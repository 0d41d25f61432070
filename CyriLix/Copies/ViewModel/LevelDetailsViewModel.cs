/*
 * Drives a grid of table buttons for one level. SetDetailsList supplies the tables and flags those
 * with open orders. SelectDetail asks the data service to select a table and, on success,
 * broadcasts it through the messenger. A quick-settings panel adjusts button height, width and
 * font size; button sizes come from per-user UI settings requested in the constructor. These
 * settings are written as XML under the user's Personal folder both at construction and in
 * SaveUiSettings, and CancelSettings restores the values last held in _uiVals.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CyriLix.Interfaces;
using CyriLix.Model;
using CyriLix.Utility;
using IxnoNo;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


namespace CyriLix.ViewModel
{
    public class LevelDetailsViewModel : ViewModelBase 
    {
        /// <summary>
        /// Initial settings derived from screen size, half the height and a quarter of the width.
        /// They are used until GetUiSetup's callback replaces them, and they fill the
        /// DefaultLevelButton sizes, not the LevelDetail sizes read in the constructor.
        /// </summary>
        private UserSettings _uiVals = new UserSettings
        {
            DefaultLevelButtonHeight = float.Parse((SystemParameters.PrimaryScreenHeight / 2).ToString()),
            DefaultLevelButtonWidth = float.Parse((SystemParameters.PrimaryScreenWidth / 4).ToString()),
        };
        private bool _checkedForDrawerPull;
        private bool _enableInput= true;
        private Visibility _quickSettingsVisibility = Visibility.Collapsed;
        private object _levelDetailBackground;
        public bool EnableInput
        {
            get => _enableInput;
            set
            {
                _enableInput = value;
                RaisePropertyChanged("EnableInput");
            }
        }
        public bool CheckedForDrawerPull
        {
            get => _checkedForDrawerPull;
            set
            {
                _checkedForDrawerPull = value;
                RaisePropertyChanged(nameof(CheckedForDrawerPull));
            }
        }
        public object LevelDetailBackground
        {
            get => _levelDetailBackground;
            set
            {
                _levelDetailBackground = value;
                RaisePropertyChanged(nameof(LevelDetailBackground));
            }
        }
        public float ButtonHeight
        {
            // A stored 0 reads as 100, and ButtonWidth follows the same rule. For example,
            // pressing minus at height 1 stores 0, which is then shown as 100.
            get => _buttonHeight != 0 ? _buttonHeight : 100;
            
            set
            {
                _buttonHeight = value;
                RaisePropertyChanged("ButtonHeight");
            }
        }

        public float ButtonWidth
        {
            get => _buttonWidth != 0 ? _buttonWidth : 100;
            set
            {
                _buttonWidth = value;
                RaisePropertyChanged("ButtonWidth");
            }
        }

        public int ButtonFontSize
        {
            // Like the sizes, a stored 0 font size falls back to a visible default, here 20.
            get => _buttonFontSize != 0 ? _buttonFontSize : 20;
            set
            {
                _buttonFontSize = value;
                RaisePropertyChanged("ButtonFontSize");
            }
        }
        public Visibility QuickSettingsVisiblity
        {
            get => _quickSettingsVisibility;
            set
            {
                _quickSettingsVisibility = value;
                RaisePropertyChanged("QuickSettingsVisiblity");
            }
        }
        private float _buttonHeight;
        private float _buttonWidth;
        private int _buttonFontSize;
        private string _levelBackground;
        public string LevelBackground
        {
            get => _levelBackground ?? (_levelBackground = string.Empty);
            set
            {
                _levelBackground = value;
                RaisePropertyChanged(nameof(LevelBackground));
            }
        }

        public const string DetailsListPropertyName = "DetailsList";
        private ObservableCollection<LevelDetail> _detailsList;

        public ObservableCollection<LevelDetail> DetailsList
        {
            // Lazily created, so the bound list is never null before SetDetailsList runs.
            get => _detailsList ?? (_detailsList = new ObservableCollection<LevelDetail>());
            set
            {
                // Assigning the same instance does nothing. Otherwise the final true argument also
                // broadcasts the old and new list through the MVVM Light messenger.
                if (_detailsList == value)
                {
                    return;
                }

                var oldValue = _detailsList;
                _detailsList = value;
                RaisePropertyChanged(DetailsListPropertyName, oldValue, value, true);
            }
        }
        private IAsyncCommand<object> _selectDetail;
        private readonly IHttpDataService _httpDataService;
        public IAsyncCommand<object> SelectDetail => _selectDetail ?? (_selectDetail = new AsyncCommand<object>(ExecuteSelectDetail, CanExecuteSelectDetail));

        private async Task ExecuteSelectDetail(object parameter)
        {
            // When the config restricts serving, any user other than Id 1 is blocked from a table
            // that already holds an order by another user. For example, user 3 tapping a table
            // with user 2's order does nothing.
            if (_httpDataService.ActiveUser.Id != 1 &&
                _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe &&
                _httpDataService.Orders.Any(x => x.TableId == ((LevelDetail)parameter).Id&&
                x.UserId!=_httpDataService.ActiveUser.Id))
            {
                return;
            }
            // Starts the selection request. Input is disabled and the table is broadcast only if
            // the service reports success.
            var levelDetailSelected = _httpDataService.SelectLevelDetailAsync((LevelDetail)parameter);

            if (await levelDetailSelected)
            {
                EnableInput = false;
                MessengerInstance.Send((LevelDetail)parameter);

            }
        }

        /// <summary>
        /// Always returns true, so this check never disables the command.
        /// </summary>
        private static bool CanExecuteSelectDetail(object parameter)
        {

            return true;
        }

        private readonly IFrameNavigationService _navigationService;

        public LevelDetailsViewModel(IDataService dataService, IHttpDataService httpDataService, IFrameNavigationService navigationService)
        {
            _httpDataService = httpDataService;
            _navigationService = navigationService;
            // GetUiSetup reports through a callback. The three sizes below read _uiVals right
            // after the call, so they hold the loaded values only if the callback has already run.
            dataService.GetUiSetup((uiVals, error) => { _uiVals = uiVals; }, _httpDataService.ActiveUser.Id);
            ButtonHeight = _uiVals.LevelDetailDefaultButtonHeight;
            ButtonWidth = _uiVals.LevelDetailDefaultButtonWidth;
            ButtonFontSize = _uiVals.LevelDetailDefaultButtonFontSize;
            // Writes the current settings to a file named after the user Id in a settings
            // subfolder of the Personal folder.
            CyriLix.Utility.Serializer.ToXml(_uiVals,
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" +
                _httpDataService.ActiveUser.Id);
        }

        public void SetDetailsList(ObservableCollection<LevelDetail> details)
        {
            DetailsList = details;
            foreach (var table in DetailsList)
            {
                // A table counts as busy when any order matches either its Id or its Name.
                if (_httpDataService.Orders.Any(x => x.TableId == table.Id || x.TableName == table.Name))
                {
                    table.AlertMessage = "Bestellung!";
                    table.ShowAlert = Visibility.Visible;
                    RaisePropertyChanged("ShowAlert");
                }
                else
                {
                    table.AlertMessage = "";
                    table.ShowAlert = Visibility.Collapsed;
                    RaisePropertyChanged("ShowAlert");
                }

            }
        }

        
        /// <summary>
        /// Each press changes the live value by one only. Nothing is stored until SaveUiSettings
        /// runs, and CancelSettings reverts to _uiVals.
        /// </summary>
        public RelayCommand LevelDetailButtonHeightPlus => new RelayCommand(() =>
        {
            ButtonHeight += 1;
        });
        public RelayCommand LevelDetailButtonHeightMinus => new RelayCommand(() =>
        {
            ButtonHeight -=1;
        });
        public RelayCommand LevelDetailButtonWidthPlus => new RelayCommand(() =>
        {
            ButtonWidth +=1;
        });
        public RelayCommand LevelDetailButtonWidthMinus => new RelayCommand(() =>
        {
            ButtonWidth -=1;
        });
        public RelayCommand LevelDetailButtonFontSizePlus => new RelayCommand(() =>
        {
            ButtonFontSize +=1;
        }); 
        public RelayCommand LevelDetailButtonFontSizeMinus => new RelayCommand(() =>
        {
            ButtonFontSize -=1;
        });
        public RelayCommand SaveUiSettings => new RelayCommand(() =>
        {
            // The current sizes are copied into _uiVals before serializing, so a later
            // CancelSettings restores these saved values and not older ones.
            _uiVals.LevelDetailDefaultButtonHeight = ButtonHeight;
            _uiVals.LevelDetailDefaultButtonWidth = ButtonWidth;
            _uiVals.LevelDetailDefaultButtonFontSize = ButtonFontSize;
            Utility.Serializer.ToXml(_uiVals, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id);
            QuickSettingsVisiblity = Visibility.Collapsed;
        });
        public RelayCommand CancelSettings => new RelayCommand(() => {
            ButtonFontSize = _uiVals.LevelDetailDefaultButtonFontSize;
            ButtonHeight = _uiVals.LevelDetailDefaultButtonHeight;
            ButtonWidth = _uiVals.LevelDetailDefaultButtonWidth;
            QuickSettingsVisiblity = Visibility.Collapsed;
        });
        public RelayCommand ShowUiSettings => new RelayCommand(() =>
        {
            // Toggles the quick-settings panel between collapsed and visible on each press.
            QuickSettingsVisiblity = QuickSettingsVisiblity == Visibility.Collapsed
                ? Visibility.Visible
                : Visibility.Collapsed;
        });


    }
}
