/*
 * Backs a view of the level details of one level, marks those that have open orders and lets the
 * user select one. It also offers a quick-settings panel for sizing the detail buttons.
 * SetDetailsList sorts the supplied details and sets alerts from the service's Orders, matched by
 * table id or name. SelectDetail asks the HTTP service to select a detail, and on success disables
 * input and broadcasts the LevelDetail through the messenger. Button height, width and font size
 * start from per-user settings loaded in the constructor, can be changed one step at a time, and
 * are either saved back to XML or reset from _uiVals.
 */
namespace CyriLix.ViewModel
{
    using IxnoNo;
    using Interfaces;
    using Utility;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Model;

    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class LevelDetailsViewModel : ViewModelBase
    {
        
        /// <summary>
        /// Default sized from the primary screen, at half its height and a quarter of its width,
        /// with each double converted to float through its text form. The constructor replaces this
        /// object if GetUiSetup's callback runs.
        /// </summary>
        private UserSettings _uiVals = new UserSettings {DefaultLevelButtonHeight = float.Parse((SystemParameters.PrimaryScreenHeight/2).ToString()), DefaultLevelButtonWidth = float.Parse((SystemParameters.PrimaryScreenWidth / 4).ToString()) };
        private bool _checkedForDrawerPull;
        private bool _enableInput = true;
        private object _levelDetailBackground;
        private float _buttonHeight;
        private float _buttonWidth;
        private int _buttonFontSize;
        private Visibility _quickSettingsVisibility = Visibility.Collapsed;
        private string _levelBackground;

        public bool EnableInput
        {
            get { return _enableInput; }

            set
            {
                _enableInput = value;
                RaisePropertyChanged("EnableInput");
            }
        }

        public bool CheckedForDrawerPull
        {
            get { return _checkedForDrawerPull; }

            set
            {
                _checkedForDrawerPull = value;
                RaisePropertyChanged("CheckedForDrawerPull");
            }
        }

        public object LevelDetailBackground
        {
            get { return _levelDetailBackground; }

            set
            {
                _levelDetailBackground = value;
                RaisePropertyChanged("LevelDetailBackground");
            }
        }

        public float ButtonHeight
        {
            get
            {
                // A stored 0 means unset and reads back as 100, so decrementing from 1 shows 100
                // again; width behaves the same, and font size falls back to 20.
                return _buttonHeight == 0 ? 100 : _buttonHeight;
            }
            set
            {
                _buttonHeight = value;
                RaisePropertyChanged("ButtonHeight");
            }
        }

        public float ButtonWidth
        {
            get
            {
                return _buttonWidth == 0 ? 100 : _buttonWidth;
            }
            set
            {
                _buttonWidth = value;
                RaisePropertyChanged("ButtonWidth");
            }
        }

        public int ButtonFontSize
        {
            get
            {
                return _buttonFontSize == 0 ? 20 : _buttonFontSize;
            }
            set
            {
                _buttonFontSize = value;
                RaisePropertyChanged("ButtonFontSize");
            }
        }

        public Visibility QuickSettingsVisiblity
        {
            get
            {
                return _quickSettingsVisibility;
            }
            set
            {
                _quickSettingsVisibility = value;
                RaisePropertyChanged("QuickSettingsVisiblity");
            }
        }

        public string LevelBackground
        {
            get { return _levelBackground ?? (_levelBackground = string.Empty); }
            set
            {
                _levelBackground = value;
                RaisePropertyChanged("LevelBackground");
            }
        }

        #region Details
        /// <summary>
        /// The <see cref="DetailsList" /> property's name.
        /// </summary>
        public const string DetailsListPropertyName = "DetailsList";

        private ObservableCollection<LevelDetail> _detailsList;

        /// <summary>
        /// Sets and gets the DetailsList property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// This property's value is broadcasted by the Messenger's default instance when it changes.
        /// </summary>
        /// <value>All LevelDetail objects for a Level</value>
        public ObservableCollection<LevelDetail> DetailsList
        {
            get
            {
                return _detailsList ?? (_detailsList = new ObservableCollection<LevelDetail>());
            }
            set
            {
                // Assigning the same instance does nothing. Otherwise MVVM Light's broadcast
                // overload also sends a PropertyChangedMessage with the old and new lists through
                // the messenger.
                if (_detailsList == value)
                {
                    return;
                }

                var oldValue = _detailsList;
                _detailsList = value;

                RaisePropertyChanged(DetailsListPropertyName, oldValue, value, true);
            }
        }
        #endregion

        private IAsyncCommand<object> _selectDetail;

        public IAsyncCommand<object> SelectDetail
        {
            get
            {
                // CanExecuteSelectDetail returns true for every argument, so this check never
                // disables the command.
                return _selectDetail ?? (_selectDetail = new AsyncCommand<object>(ExecuteSelectDetail, CanExecuteSelectDetail));
            }
        }

        private readonly IHttpDataService _httpDataService;
        private readonly IFrameNavigationService _navigationService;


        private async Task ExecuteSelectDetail(object parameter)
        {
            // The ownership check runs only when the active user's Id is not 1 and
            // OnlyFirsrtUserCanServe is set. In that case, any order on this detail's id by a
            // different user cancels the selection before any request is made.
            if (_httpDataService.ActiveUser.Id != 1 && _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe)
            {
                // The cast throws when the parameter is not a LevelDetail.
                if (_httpDataService.Orders.Any(x => x.TableId == ((LevelDetail)parameter).Id && !(x.UserId == _httpDataService.ActiveUser.Id)))
                {

                    // another user took this level, hence cancel it
                    return;
                }
            }
            {
                // Every case not cancelled above reaches this request. Input is disabled and the
                // detail is broadcast only when the service reports success, so a failure leaves
                // input enabled and sends nothing.
                bool success = await _httpDataService.SelectLevelDetailAsync((LevelDetail)parameter);

                if (success)
                {
                    EnableInput = false;
                    MessengerInstance.Send((LevelDetail)parameter);
                }
            }
        }

        private static bool CanExecuteSelectDetail(object parameter)
        {
            return true;
        }

        public void SetDetailsList(ObservableCollection<LevelDetail> details)
        {
            // Sorted by SortId into a new collection, so the caller's collection is not reordered.
            DetailsList = new ObservableCollection<LevelDetail>(details.OrderBy(x => x.SortId).ToList());

            //enable availability indication
            foreach (var table in DetailsList)
            {
                // A detail matches when any order has its id or its name. Matching details get the
                // alert text and Visible, and all others are cleared, so alerts left from an
                // earlier call are removed each time.
                if (_httpDataService.Orders.Any(x => x.TableId == table.Id || x.TableName == table.Name))
                {
                    table.AlertMessage = "Bestellung!";
                    table.ShowAlert = Visibility.Visible;
                    // The notification names "ShowAlert" on this view model, not on the
                    // LevelDetail whose property changed.
                    RaisePropertyChanged("ShowAlert");
                }
                else
                {
                    /*** next user is logged in and must not see the alarm
                     * ***/
                    table.AlertMessage = "";
                    table.ShowAlert = Visibility.Collapsed;
                    RaisePropertyChanged("ShowAlert");
                }
            }
        }

        #region UI Configuration

        public RelayCommand LevelDetailButtonHeightPlus
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Each of these six commands changes its value by one with no bounds, and
                        // each getter builds a new command on every read.
                        ButtonHeight += 1;
                    });
            }
        }

        public RelayCommand LevelDetailButtonHeightMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ButtonHeight -= 1;
                });
            }
        }

        public RelayCommand LevelDetailButtonWidthPlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ButtonWidth += 1;
                });
            }
        }

        public RelayCommand LevelDetailButtonWidthMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ButtonWidth -= 1;
                });
            }
        }

        public RelayCommand LevelDetailButtonFontSizePlus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ButtonFontSize += 1;
                });
            }
        }

        public RelayCommand LevelDetailButtonFontSizeMinus
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ButtonFontSize -= 1;
                });
            }
        }

        public RelayCommand SaveUiSettings
        {
            get
            {
                return new RelayCommand(()=>
                {
                    _uiVals.LevelDetailDefaultButtonHeight = ButtonHeight;
                    _uiVals.LevelDetailDefaultButtonWidth = ButtonWidth;
                    _uiVals.LevelDetailDefaultButtonFontSize = ButtonFontSize;
                    // Copies the three current values into _uiVals and writes them as XML to a
                    // file under the Personal folder named by the active user's Id, then hides the
                    // panel.
                    Serializer.ToXml(_uiVals, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id);
                    QuickSettingsVisiblity = Visibility.Collapsed;
                });
            }
        }

        public RelayCommand CancelSettings
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Restores the values last loaded or saved in _uiVals, discarding any unsaved
                    // changes, and hides the panel.
                    ButtonFontSize = _uiVals.LevelDetailDefaultButtonFontSize;
                    ButtonHeight = _uiVals.LevelDetailDefaultButtonHeight;
                    ButtonWidth = _uiVals.LevelDetailDefaultButtonWidth;
                    QuickSettingsVisiblity = Visibility.Collapsed;
                });
            }
        }

        public RelayCommand ShowUiSettings
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Collapsed becomes Visible, and any other state becomes Collapsed.
                    QuickSettingsVisiblity = QuickSettingsVisiblity == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;

                });
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the LevelDetailsViewModel class.
        /// </summary>
        public LevelDetailsViewModel(IDataService dataService, IHttpDataService httpDataService, IFrameNavigationService navigationService)
        {
            _httpDataService = httpDataService;
            _navigationService = navigationService;

            // The callback ignores its error argument. The values below are read from _uiVals
            // right after GetUiSetup returns, so they reflect the loaded settings only if the
            // callback has run by then; otherwise they come from the field initializer.
            dataService.GetUiSetup((uiVals, error) =>
            {
                _uiVals = uiVals;
            }, _httpDataService.ActiveUser.Id);

            // Setting through the properties means a loaded 0 still reads back as the getter's
            // default.
            ButtonHeight = _uiVals.LevelDetailDefaultButtonHeight;
            ButtonWidth = _uiVals.LevelDetailDefaultButtonWidth;
            ButtonFontSize = _uiVals.LevelDetailDefaultButtonFontSize;

            // Writes _uiVals to the same per-user path that SaveUiSettings uses, every time the
            // view model is constructed.
            Serializer.ToXml(_uiVals, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id);
        }
    }
}
