/*
 * Drives the level selection screen: it loads the levels the active user may see into ButtonList,
 * lets a level detail be picked, and passes the choice to other view models through the messenger
 * once the HTTP data service accepts it. It also holds per-user appearance settings for the level
 * buttons and background. The constructor reads these through the data service, the quick-settings
 * commands adjust them, SaveUiSettings writes them as XML under the user's Personal folder keyed
 * by user id, and CancelSettings restores them. The _uiValues object is the snapshot shared by
 * loading, saving and cancelling.
 */
namespace CyriLix.ViewModel
{
    #region

    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using IxnoNo;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using Interfaces;

    using Model;

    using Utility;

    using Bitmap = System.Drawing.Bitmap;

    #endregion

    /// <summary>
    /// Description: LevelViewModel.
    /// Version: 1.0.0.1
    /// Date: 17.08.2016
    /// </summary>
    public class LevelViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Starts with defaults taken from the primary screen size: half its height and a quarter
        /// of its width, so 1080 by 1920 gives 540 by 480. The constructor replaces this whole
        /// object when the data service callback delivers stored settings.
        /// </summary>
        private UserSettings _uiValues = new UserSettings
                                             {
                                                 DefaultLevelButtonHeight = float.Parse((SystemParameters.PrimaryScreenHeight / 2).ToString()), 
                                                 DefaultLevelButtonWidth = float.Parse((SystemParameters.PrimaryScreenWidth / 4).ToString()) 
                                             };

        /// <summary>
        /// Holds either a brush string for a colour or an ImageBrush for a picture, which is why it
        /// is typed as object; the view binds to whatever the LevelBackground setter produced.
        /// </summary>
        private object _levelBackground;

        private bool _isBackgroundImage;

        private float _buttonHeight;

        private float _buttonWidth;

        private int _buttonFontSize;

        private Visibility _quickSettingsVisibility = Visibility.Collapsed;

        private readonly IFrameNavigationService _navigationService;

        private readonly IHttpDataService _httpDataService;

        #endregion

        #region Properties

        /// <summary>
        /// Raw text of the last background applied or loaded, either a colour string or an image
        /// file path. SaveUiSettings persists this text rather than the brush, so a reload can
        /// rebuild either kind.
        /// </summary>
        public string BackgroundCache { get; private set; }


        /// <summary>
        /// Gets the greeting message.
        /// </summary>
        /// <value>
        /// The greeting message.
        /// </value>
        public string GreetingMessage
        {
            // Compares the local time of day against fixed bounds: strictly between 06:00 and
            // 12:00 gives the morning text, and after 18:00 the evening text. Anything else gives
            // the daytime text; for example 05:30 passes the first test, fails the second and is
            // not after 18:00, so it falls through.
            get
            {
                if (DateTime.Now.TimeOfDay < new TimeSpan(12, 0, 0))
                {
                    if (DateTime.Now.TimeOfDay > new TimeSpan(6, 0, 0))
                    {
                        return "Guten Morgen";
                    }
                }

                if (DateTime.Now.TimeOfDay > new TimeSpan(18, 0, 0))
                {
                    return "Guten Abend";
                }

                return "Guten Tag";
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
                RaisePropertyChanged(nameof(QuickSettingsVisiblity));
            }
        }

        public object LevelBackground
        {
            get
            {
                return _levelBackground;
            }

            // The branch taken depends on IsBackgroundImage at the moment of assignment, so
            // callers set that flag first. A Color assigned while in image mode falls into the
            // image branch, fails to load as a file and is ignored.
            set
            {
                if (value is Color && !IsBackgroundImage)
                {
                    // Round-trips the colour through its string form into a SolidColorBrush; the
                    // field then stores the brush's own string form, not the brush object.
                    Brush tmpWpfBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(value.ToString());
                    BackgroundCache = value.ToString();
                    if (tmpWpfBrush != null)
                    {
                        _levelBackground = tmpWpfBrush.ToString();
                    }
                }
                else
                {
                    // Any other value is taken as an image file path. If loading fails for any
                    // reason the setter returns early, leaving the previous background, the cache
                    // and listeners unchanged.
                    try
                    {
                        _levelBackground = new ImageBrush(BitmapToImageSource(new Bitmap(value.ToString())));
                        BackgroundCache = value.ToString();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }

                RaisePropertyChanged(nameof(LevelBackground));
            }
        }

        public bool IsBackgroundImage
        {
            get
            {
                return _isBackgroundImage;
            }

            set
            {
                _isBackgroundImage = value;
                RaisePropertyChanged(nameof(IsBackgroundImage));
            }
        }

        public float ButtonHeight
        {
            get
            {
                // Zero means unset and reads as 100, so decreasing a stored 1 to 0 makes the
                // property report 100 again.
                if (_buttonHeight != 0)
                {
                    return _buttonHeight;
                }

                return 100;
            }

            set
            {
                _buttonHeight = value;
                RaisePropertyChanged(nameof(ButtonHeight));
            }
        }

        public float ButtonWidth
        {
            get
            {
                // Same zero-as-unset rule as ButtonHeight, with 100 as the fallback width.
                if (_buttonWidth != 0)
                {
                    return _buttonWidth;
                }

                return 100;
            }

            set
            {
                _buttonWidth = value;
                RaisePropertyChanged(nameof(ButtonWidth));
            }
        }

        public int ButtonFontSize
        {
            get
            {
                // Zero reads as the default size 20, so stepping down to 0 shows 20 again.
                if (_buttonFontSize != 0)
                {
                    return _buttonFontSize;
                }

                return 20;
            }

            set
            {
                _buttonFontSize = value;
                RaisePropertyChanged(nameof(ButtonFontSize));
            }
        }

        /// <summary>
        /// Converts a bitmap to an image source.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>Bytes to image source</returns>
        public static BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            // Encodes the GDI+ bitmap as BMP into memory and rewinds the stream so WPF decodes it
            // from the start. OnLoad makes decoding finish inside EndInit, which lets the stream
            // be disposed when the using block ends while the returned image stays usable.
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// The level list property name.
        /// </summary>
        public const string ButtonListPropertyName = "ButtonList";

        private ObservableCollection<Level> _buttonList;

        /// <summary>
        /// Gets or sets the level list.
        /// </summary>
        /// <value>
        /// The level list.
        /// </value>
        public ObservableCollection<Level> ButtonList
        {
            get
            {
                // Created on first read, so bindings and SetLevelList never see null.
                return _buttonList ?? (_buttonList = new ObservableCollection<Level>());
            }
            set
            {
                // Assigning the same instance does nothing. A new one raises the change with old
                // and new values and, through the broadcast flag, also sends a property-changed
                // message on the MvvmLight messenger.
                if (_buttonList == value)
                {
                    return;
                }

                var oldValue = _buttonList;
                _buttonList = value;
                RaisePropertyChanged(ButtonListPropertyName, oldValue, value, true);
            }
        }

        /// <summary>
        /// Read from the HTTP data service's current configuration on every access; no change
        /// notification is raised for it.
        /// </summary>
        public string CompanyName => _httpDataService.CurrentConfig.CompanyName;

        /// <summary>
        /// Each read of these command properties builds a fresh RelayCommand that moves its value
        /// by one, and the property setters notify so the view updates live.
        /// </summary>
        public RelayCommand LevelButtonHeightPlus => new RelayCommand(
            () =>
                {
                    ButtonHeight += 1;
                });

        public RelayCommand LevelButtonHeightMinus => new RelayCommand(
            () =>
            {
                ButtonHeight -= 1;
            });

        public RelayCommand LevelButtonWidthPlus => new RelayCommand(
            () =>
            {
                ButtonWidth += 1;
            });

        public RelayCommand LevelButtonWidthMinus => new RelayCommand(
            () =>
            {
                ButtonWidth -= 1;
            });

        public RelayCommand LevelButtonFontSizePlus => new RelayCommand(
            () =>
            {
                ButtonFontSize += 1;
            });

        public RelayCommand LevelButtonFontSizeMinus => new RelayCommand(
            () =>
            {
                ButtonFontSize -= 1;
            });

        /// <summary>
        /// Copies the live values into _uiValues and writes them to the per-user XML file, so this
        /// snapshot becomes what CancelSettings falls back to.
        /// </summary>
        public RelayCommand SaveUiSettings => new RelayCommand(
            () =>
            {
                _uiValues.DefaultLevelButtonHeight = ButtonHeight;
                _uiValues.DefaultLevelButtonWidth = ButtonWidth;
                _uiValues.DefaultLevelButtonFontSize = ButtonFontSize;
                _uiValues.IsLevelBackgroundImage = IsBackgroundImage;
                _uiValues.LevelBackground = BackgroundCache;
                Serializer.ToXml(
                    _uiValues,
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\"
                    + _httpDataService.ActiveUser.Id);
                QuickSettingsVisiblity = Visibility.Collapsed;
            });

        /// <summary>
        /// Restores the snapshot. IsBackgroundImage is assigned before LevelBackground so the
        /// setter picks the matching branch, and a stored colour string is turned into a Color
        /// object so it reaches the colour branch.
        /// </summary>
        public RelayCommand CancelSettings => new RelayCommand(
            () =>
            {
                ButtonFontSize = _uiValues.DefaultLevelButtonFontSize;
                ButtonHeight = _uiValues.DefaultLevelButtonHeight;
                ButtonWidth = _uiValues.DefaultLevelButtonWidth;
                IsBackgroundImage = _uiValues.IsLevelBackgroundImage;
                LevelBackground = _uiValues.IsLevelBackgroundImage
                                      ? _uiValues.LevelBackground
                                      : ColorConverter.ConvertFromString(_uiValues.LevelBackground);
                QuickSettingsVisiblity = Visibility.Collapsed;
            });

        public RelayCommand ShowUiSettings => new RelayCommand(
            () =>
            {
                QuickSettingsVisiblity = QuickSettingsVisiblity == Visibility.Collapsed
                                             ? Visibility.Visible
                                             : Visibility.Collapsed;
            });

        public RelayCommand SelectBackgroundImage => new RelayCommand(
            () =>
            {
                // Choosing a file only applies in image mode; in colour mode the command does
                // nothing.
                if (!IsBackgroundImage)
                {
                    return;
                }

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
                                                         {
                                                             DefaultExt = ".jpeg", 
                                                             Filter =
                                                                 "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif", 
                                                             InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                                         };

                if (dlg.ShowDialog() == true)
                {
                    // The path goes through the LevelBackground setter, which loads it as an image
                    // and updates BackgroundCache only if loading succeeds.
                    LevelBackground = dlg.FileName;
                }
            });

        #endregion

        #region Delegates

        private bool SelectionBusy { get; set; }
        private string SoftwareEdition { get; set; } = "GastroL";

        /// <summary>
        /// Check for busy state.
        /// (is used for command enabling check)
        /// </summary>
        /// <param name="parameter">The parameter. (obsolote)</param>
        /// <returns>True if not busy otherwise false.</returns>
        private bool CanExecuteSelectLevelDetail(object parameter)
        {
            // The command is enabled whenever SelectionBusy is false.
            return !SelectionBusy;
        }

        #endregion

        #region Commands. Actions

        IAsyncCommand<object> _selectLevelDetail;

        /// <summary>
        /// Gets the select level detail command.
        /// </summary>
        /// <value>
        /// The select level detail command.
        /// </value>
        public IAsyncCommand<object> SelectLevelDetail
            =>
                _selectLevelDetail ?? (_selectLevelDetail = new AsyncCommand<object>(ExecuteSelectLevelDetail, CanExecuteSelectLevelDetail));

        /// <summary>
        /// Executes the select level detail.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public async Task ExecuteSelectLevelDetail(object parameter)
        {
            // Expects a non-empty List<LevelDetail>; every path below reads its first element.
            var levelDetails = (System.Collections.Generic.List<LevelDetail>)parameter;

            // Refuses silently when all of these hold: a single detail is chosen, the user's id is
            // not 1, the configuration restricts serving to the first user, and an order on that
            // table (matched by the detail's Id) belongs to a different user. User 1 and
            // multi-detail selections skip this check.
            if ((levelDetails.Count < 2) &&
                (_httpDataService.ActiveUser.Id != 1) &&
                _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe && _httpDataService.Orders.Any(x => x.TableId == levelDetails[0].Id && (!(x.UserId == _httpDataService.ActiveUser.Id))))
            {
                return;
            }

            // Selects the level in ButtonList whose Id equals the detail's LevelId before any
            // detail is selected; FirstOrDefault passes null if no such level is loaded.
            await _httpDataService.SelectLevelAsync(ButtonList.FirstOrDefault(x => x.Id == levelDetails[0].LevelId));
            if (levelDetails.Count < 2)
            {
                // For editions whose name contains this substring, a single selection first tries
                // a synthetic detail with Id -125. Its name joins the user id and GeneratedRate,
                // so user 7 gives "7" followed by that key. Only if the service rejects it is the
                // real detail selected.
                if (SoftwareEdition.ToLower().Contains("handel"))
                {
                    LevelDetail fakeDetail = new LevelDetail { Name = _httpDataService.ActiveUser.Id + GeneratedRate, Description = "Sofortverkauf", Id = -125, LevelId = levelDetails[0].LevelId };
                    if (await _httpDataService.SelectLevelDetailAsync(fakeDetail))
                    {
                        MessengerInstance.Send(fakeDetail);
                        return;
                    }
                }

                // The detail is sent to messenger listeners only when the service reports the
                // selection as accepted.
                if (await _httpDataService.SelectLevelDetailAsync(levelDetails[0]))
                    MessengerInstance.Send(levelDetails[0]);
            }
            else
            {
                // Two or more details are not selected here; the whole list is sent so a receiver
                // can offer the choice.
                MessengerInstance.Send(levelDetails);
            }
        }

        /// <summary>
        /// Loads the levels and sets the button list.
        /// </summary>
        public async Task SetLevelList()
        {
            var list = await _httpDataService.GetLevelsAndDetailsAsync();
            // With exactly one level, its details are selected straight away. That call's task is
            // not awaited, so this method returns while the selection runs.
            if (list.Count == 1)
            {
                ButtonList = new ObservableCollection<Level>(list);
                ExecuteSelectLevelDetail(list[0].LevelDetails);
                return;
            }
            // Editions matching the same substring as in ExecuteSelectLevelDetail show every level
            // regardless of user.
            if (SoftwareEdition.ToLower().Contains("handel"))
            {
                ButtonList = new ObservableCollection<Level>(list);
            }
            else
            {
                // Other editions show only levels whose Users list contains the active user's id;
                // levels with users {1,2} and {3} leave just the first for user 2.
                ButtonList = new ObservableCollection<Level>(list.Where(level => level.Users.Any(userId => userId == _httpDataService.ActiveUser.Id)).ToList());
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Set once in the constructor from GenerateRate.CashRegisterKey and used only to name the
        /// synthetic detail.
        /// </summary>
        private string GeneratedRate { get; set; }

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelViewModel"/> class.
        /// </summary>
        /// <param name="dataService">The data service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="httpDataService">The HTTP data service.</param>
        public LevelViewModel(IDataService dataService, IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;
            // The edition from the current configuration replaces the property's default, so every
            // later edition check uses the configured value.
            SoftwareEdition = httpDataService.CurrentConfig.SoftwareEdition;
            _navigationService = navigationService;

            GeneratedRate = GenerateRate.CashRegisterKey();

            // Ensures the per-user settings folder exists before the XML write at the end of the
            // constructor.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\");
            }

            // The callback replaces _uiValues and the lines after it read from that field. They
            // see the stored settings once the callback has run, and the screen-size defaults
            // otherwise.
            dataService.GetUiSetup((uiVals, error) => { _uiValues = uiVals; }, _httpDataService.ActiveUser.Id);
            // Set directly because the LevelBackground setter below may fail and return without
            // updating the cache, and a later save should still keep the stored text.
            BackgroundCache = _uiValues.LevelBackground;

            ButtonHeight = _uiValues.DefaultLevelButtonHeight;
            ButtonWidth = _uiValues.DefaultLevelButtonWidth;
            ButtonFontSize = _uiValues.DefaultLevelButtonFontSize;
            // Set before LevelBackground so its setter chooses the right branch.
            IsBackgroundImage = _uiValues.IsLevelBackgroundImage;

            try
            {
                LevelBackground = _uiValues.IsLevelBackgroundImage
                                      ? _uiValues.LevelBackground
                                      : ColorConverter.ConvertFromString(_uiValues.LevelBackground);
            }
            catch (Exception)
            {
                // Used when converting the stored colour text throws. That conversion runs only
                // with image mode off, so White goes through the colour branch.
                LevelBackground = Colors.White;
            }

            // Writes the settings back immediately, so the per-user XML file exists and matches
            // what was loaded or defaulted.
            Serializer.ToXml(
                _uiValues,
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id);

            bool removeRksv = httpDataService.CurrentConfig.UseRksvModule;
        }

        #endregion
    }
}
