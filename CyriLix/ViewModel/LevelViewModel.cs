/*
 * Drives a WPF level-selection screen for a point-of-sale client and lets each user adjust and
 * persist how it looks. SetLevelList loads levels and their details from the HTTP data service
 * into ButtonList. The selection commands then select a level and a detail on that service and
 * pass the result on through the MVVM Light messenger. The constructor reads per-user layout and
 * background values into the bindable properties. The quick-settings commands change those
 * properties, and SaveUiSettings copies them back into the same UserSettings instance and writes
 * it as XML to a per-user file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyriLix.Interfaces;
using CyriLix.Model;
using CyriLix.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using IxnoNo;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// View model behind the level screen; every bindable setter raises PropertyChanged so the view
    /// redraws after each change.
    /// </summary>
    public class LevelViewModel : ViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Holds either a brush string for a solid color or an ImageBrush for a picture, depending
        /// on the branch taken in the LevelBackground setter.
        /// </summary>
        private object _levelBackground;

        /// <summary>
        /// Decides which branch the LevelBackground setter takes, so it must be set before
        /// LevelBackground is assigned.
        /// </summary>
        private bool _isBackgroundImage;

        /// <summary>
        /// Combination sizes are stored as floats here but saved as whole numbers by
        /// SaveUiSettings.
        /// </summary>
        private float _combinationLevelHeight;
        private float _combinationLevelWidth;

        /// <summary>
        /// A zero here means "not set"; the public getters then substitute fixed defaults.
        /// </summary>
        private float _buttonHeight;
        private float _buttonWidth;
        private int _buttonFontSize;

        /// <summary>
        /// The HTTP data service supplies the active user, the configuration, the orders and the
        /// level data, and receives the selection calls.
        /// </summary>
        private readonly IFrameNavigationService _navigationService;
        private readonly IHttpDataService _httpDataService;

        /// <summary>
        /// Set once in the constructor from GenerateRate.CashRegisterKey and appended to the user
        /// id to name the synthetic detail.
        /// </summary>
        private string GeneratedRate { get; set; }

        /// <summary>
        /// dont touch it.
        /// </summary>
        public string BackgroundCache { get; private set; }

        /// <summary>
        /// Fallback settings, used until the constructor replaces them with the loaded ones. Level
        /// buttons default to half the primary screen height and a quarter of its width, so a 1920
        /// by 1080 screen gives 540 by 480.
        /// </summary>
        private UserSettings _uiValues = new UserSettings
        {
            DefaultLevelButtonHeight =
                float.Parse((SystemParameters.PrimaryScreenHeight / 2).ToString()),
            DefaultLevelButtonWidth =
                float.Parse((SystemParameters.PrimaryScreenWidth / 4).ToString()),
        };

        /// <summary>
        /// The quick-settings panel starts hidden; ShowUiSettings toggles it, and saving or
        /// cancelling collapses it again.
        /// </summary>
        private Visibility _quickSettingsVisibility = Visibility.Collapsed;

        #endregion Member Variables


        #region Properties

        /// <summary>
        /// Replaced in the constructor by the configured edition. Any edition whose lower-cased
        /// name contains "handel" switches on the synthetic-detail and all-levels behaviour.
        /// </summary>
        private string SoftwareEdition { get; set; } = "GastroL";

        /// <summary>
        /// Picks a German greeting from the local time of day and recomputes it on every read;
        /// nothing raises a change notification for it.
        /// </summary>
        public string GreetingMessage
        {
            get
            {
                // Only times strictly between 06:00 and 12:00 count as morning, so exactly 06:00
                // falls through.
                if (DateTime.Now.TimeOfDay < new TimeSpan(12, 0, 0))
                {
                    if (DateTime.Now.TimeOfDay > new TimeSpan(6, 0, 0))
                        return "Guten Morgen";
                }

                // Times after 18:00 give the evening greeting, and everything else gives "Guten
                // Tag", including the early hours; for example, 05:00 fails both checks.
                if (DateTime.Now.TimeOfDay > new TimeSpan(18, 0, 0))
                    return "Guten Abend";

                return "Guten Tag";
            }
        }

        /// <summary>
        /// Controls whether the quick-settings panel is shown.
        /// </summary>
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

        /// <summary>
        /// A combination of background color and background image. It determines which to use.
        /// A color is converted to the string of a brush. Any other value is taken as the path
        /// of an image and converted into an image brush.
        /// </summary>
        public Object LevelBackground
        {
            get
            {
                return _levelBackground;
            }
            set
            {
                // A Color goes through the color branch only while IsBackgroundImage is false. A
                // Color passed while it is true goes to the image branch, where its text fails to
                // load as a file and is silently ignored.
                if (value is Color && !IsBackgroundImage)
                {
                    // Round-trips the color through BrushConverter, so the stored value is the
                    // brush's string form rather than the Color itself.
                    var convertedColor =
                        (SolidColorBrush)new BrushConverter().ConvertFrom((((Color)value).ToString()));

                    // BackgroundCache keeps the raw color text so SaveUiSettings can persist it
                    // and ColorConverter can read it back later.
                    BackgroundCache = value.ToString();

                    if (convertedColor != null) _levelBackground = convertedColor.ToString();
                }
                else
                {
                    try
                    {
                        // Treats the value's text as an image file path: it loads it as a GDI
                        // bitmap, converts that to a WPF image, and wraps it in a brush.
                        _levelBackground = (new ImageBrush(BitmapToImageSource(new System.Drawing.Bitmap(value.ToString()))));
                        BackgroundCache = value.ToString();
                    }
                    catch (Exception)
                    {
                        // On a missing or unreadable file, the old background and cache stay in
                        // place and no change notification is raised.
                        return;
                    }
                }
                RaisePropertyChanged(nameof(LevelBackground));
            }
        }

        /// <summary>
        /// Changing this alone does not rebuild the background; LevelBackground must be assigned
        /// again afterwards.
        /// </summary>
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

        /// <summary>
        /// These combination sizes are changed by the quick-settings commands and restored from the
        /// user's settings in the constructor.
        /// </summary>
        public float CombinationLevelHeight
        {
            get
            {
                return _combinationLevelHeight;
            }
            set
            {
                _combinationLevelHeight = value;
                RaisePropertyChanged(nameof(CombinationLevelHeight));
            }
        }

        public float CombinationLevelWidth
        {
            get
            {
                return _combinationLevelWidth;
            }
            set
            {
                _combinationLevelWidth = value;
                RaisePropertyChanged(nameof(CombinationLevelWidth));
            }
        }

        /// <summary>
        /// Font size for the combination level buttons, persisted as-is (not rounded) by
        /// SaveUiSettings.
        /// </summary>
        private float _combinationLevelFontSize;

        public float CombinationLevelFontSize
        {
            get
            {
                return _combinationLevelFontSize;
            }
            set
            {
                _combinationLevelFontSize = value;
                RaisePropertyChanged(nameof(CombinationLevelFontSize));
            }
        }
        /// <summary>
        /// The combination detail sizes are loaded and saved, but no command in this class changes
        /// them.
        /// </summary>
        private float _combinationDetailHeight;

        public float CombinationDetailHeight
        {
            get
            {
                return _combinationDetailHeight;
            }
            set
            {
                _combinationDetailHeight = value;
                RaisePropertyChanged(nameof(CombinationDetailHeight));
            }
        }
        private float _combinationDetailWidth;

        public float CombinationDetailWidth
        {
            get
            {
                return _combinationDetailWidth;
            }
            set
            {
                _combinationDetailWidth = value;
                RaisePropertyChanged(nameof(CombinationDetailWidth));
            }
        }
        private float _combinationDetailFontSize;

        public float CombinationDetailFontSize
        {
            get
            {
                return _combinationDetailFontSize;
            }
            set
            {
                _combinationDetailFontSize = value;
                RaisePropertyChanged(nameof(CombinationDetailFontSize));
            }
        }

        /// <summary>
        /// Reads as 100 while the stored value is 0. Decrementing from an unset 0 therefore yields
        /// 99, because the getter supplies 100 before the subtraction.
        /// </summary>
        public float ButtonHeight
        {
            get
            {
                return _buttonHeight != 0 ? _buttonHeight : 100;
            }
            set
            {
                _buttonHeight = value;
                RaisePropertyChanged(nameof(ButtonHeight));
            }
        }

        /// <summary>
        /// Same zero-means-default rule as ButtonHeight, with a default width of 100.
        /// </summary>
        public float ButtonWidth
        {
            get
            {
                return _buttonWidth != 0 ? _buttonWidth : 100;
            }
            set
            {
                _buttonWidth = value;
                RaisePropertyChanged(nameof(ButtonWidth));
            }
        }

        /// <summary>
        /// Reads as 20 while unset, so the first increment from 0 stores 21.
        /// </summary>
        public int ButtonFontSize
        {
            get
            {
                return _buttonFontSize != 0 ? _buttonFontSize : 20;
            }
            set
            {
                _buttonFontSize = value;
                RaisePropertyChanged(nameof(ButtonFontSize));
            }
        }

        /// <summary>
        /// Will convert a <see cref="System.Drawing.Bitmap"/> down to a ImageSource that can be used in WPF.
        /// </summary>
        /// <param name="bitmap">The System.Drawing.Bitmap to convert.</param>
        /// <returns>A ImageSource from a stream of the bitmap in bmp format.</returns>
        public static System.Windows.Media.Imaging.BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            // The bitmap is written as BMP into memory and decoded from there. OnLoad caching
            // makes EndInit read the whole stream, so the image stays usable after the using block
            // disposes the stream.
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Bmp);
                // Rewinds the stream after writing; otherwise the decoder would start at the end
                // and find no data.
                memory.Position = 0;
                System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Levels shown as buttons; filled by SetLevelList and searched by id when a level's
        /// details are selected.
        /// </summary>
        private ObservableCollection<Level> _buttonList;
        public const string ButtonListPropertyName = "ButtonList";
        public ObservableCollection<Level> ButtonList
        {
            get
            {
                // Created lazily, so bindings never see null even before SetLevelList has run.
                return _buttonList ??
                       (_buttonList =
                           new ObservableCollection<Level>());
            }
            set
            {
                // Assigning the same instance again is ignored. A new instance raises the change
                // and also broadcasts it through the messenger with old and new values.
                if (_buttonList == value) return;

                var oldValue = _buttonList;
                _buttonList = value;

                // Update bindings and broadcast
                RaisePropertyChanged(ButtonListPropertyName, oldValue, value, true);
            }
        }

        /// <summary>
        /// Details shown in the quick selection; rebuilt by ExecuteMarkLevelDetail and re-flagged
        /// by UpdateDetailStatus.
        /// </summary>
        private ObservableCollection<LevelDetail> _quickSelectDetail;
        public ObservableCollection<LevelDetail> QuickSelectDetails
        {
            get
            {
                return _quickSelectDetail ??
                       (_quickSelectDetail = new ObservableCollection<LevelDetail>());
            }
            set
            {
                if (_quickSelectDetail == value) return;

                var oldValue = _quickSelectDetail;
                _quickSelectDetail = value;

                // Update bindings and broadcast
                RaisePropertyChanged("QuickSelectDetails", oldValue, value, true);
            }
        }

        private Level _activeLevel;

        public Level ActiveLevel
        {
            get
            {
                // Never returns null: an empty Level is created when nothing is active, including
                // after a failed lookup has assigned null.
                return _activeLevel ?? (_activeLevel = new Level());
            }
            set
            {
                if (_activeLevel == value) return;

                var oldValue = _activeLevel;
                _activeLevel = value;

                // Update bindings and broadcast
                RaisePropertyChanged(nameof(ActiveLevel), oldValue, value, true);
            }
        }

        /// <summary>
        /// Read straight from the current configuration on every access.
        /// </summary>
        public String CompanyName => _httpDataService.CurrentConfig.CompanyName;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read, and each command moves its
        /// property by one unit per execution.
        /// </summary>
        public RelayCommand CombinationLevelButtonHeightPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelHeight += 1;
                    });
            }
        }
        public RelayCommand CombinationLevelButtonHeightMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelHeight -= 1;
                    });
            }
        }
        public RelayCommand CombinationLevelButtonWidthPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelWidth += 1;
                    });
            }
        }
        public RelayCommand CombinationLevelButtonWidthMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelWidth -= 1;
                    });
            }
        }
        public RelayCommand CombinationLevelButtonFontSizePlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelFontSize += 1;
                    });
            }
        }
        public RelayCommand CombinationLevelButtonFontSizeMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        CombinationLevelFontSize -= 1;
                    });
            }
        }

        /// <summary>
        /// These CombinationDetail commands change ButtonHeight, ButtonWidth and ButtonFontSize,
        /// the same three properties the LevelButton commands below change.
        /// </summary>
        public RelayCommand CombinationDetailButtonHeightPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonHeight += 1;
                    });
            }
        }
        public RelayCommand CombinationDetailButtonHeightMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonHeight -= 1;
                    });
            }
        }
        public RelayCommand CombinationDetailButtonWidthPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonWidth += 1;
                    });
            }
        }
        public RelayCommand CombinationDetailButtonWidthMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonWidth -= 1;
                    });
            }
        }
        public RelayCommand CombinationDetailButtonFontSizePlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonFontSize += 1;
                    });
            }
        }
        public RelayCommand CombinationDetailButtonFontSizeMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonFontSize -= 1;
                    });
            }
        }

        /// <summary>
        /// Level button commands; their effect goes through the zero-means-default getters, so the
        /// first step from an unset value starts at 100 or 20.
        /// </summary>
        public RelayCommand LevelButtonHeightPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonHeight += 1;
                    });
            }
        }
        public RelayCommand LevelButtonHeightMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonHeight -= 1;
                    });
            }
        }
        public RelayCommand LevelButtonWidthPlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonWidth += 1;
                    });
            }
        }
        public RelayCommand LevelButtonWidthMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonWidth -= 1;
                    });
            }
        }
        public RelayCommand LevelButtonFontSizePlus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonFontSize += 1;
                    });
            }
        }
        public RelayCommand LevelButtonFontSizeMinus
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonFontSize -= 1;
                    });
            }
        }
        /// <summary>
        /// Copies the current appearance into the shared UserSettings instance, so a later
        /// CancelSettings restores these values instead of the loaded ones.
        /// </summary>
        public RelayCommand SaveUiSettings
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Button sizes come from the getters, so unset values are saved as the
                        // defaults of 100 and 20 rather than 0.
                        _uiValues.DefaultLevelButtonHeight = ButtonHeight;
                        _uiValues.DefaultLevelButtonWidth = ButtonWidth;
                        _uiValues.DefaultLevelButtonFontSize = ButtonFontSize;
                        _uiValues.IsLevelBackgroundImage = IsBackgroundImage;
                        _uiValues.LevelBackground = BackgroundCache;
                        // Convert.ToInt32 rounds halves to even, so 10.5 is saved as 10 and 11.5
                        // as 12.
                        _uiValues.CombinationDetailHeight = Convert.ToInt32( CombinationDetailHeight );
                        _uiValues.CombinationDetailWidth = Convert.ToInt32( CombinationDetailWidth );
                        _uiValues.CombinationDetailFontSize = CombinationDetailFontSize;
                        _uiValues.CombinationLevelHeight = Convert.ToInt32( CombinationLevelHeight );
                        _uiValues.CombinationLevelWidth = Convert.ToInt32( CombinationLevelWidth );
                        _uiValues.CombinationLevelFontSize = CombinationLevelFontSize;
                        

                        // Writes to a file named after the active user's id inside a settings
                        // folder under the Personal folder, which the constructor creates.
                        Serializer.ToXml(_uiValues,
                            Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" +
                        _httpDataService.ActiveUser.Id.ToString());

                        // The panel is hidden only after the write call returns.
                        QuickSettingsVisiblity = Visibility.Collapsed;
                    }
                    );
            }
        }

        /// <summary>
        /// Restores only the level button sizes and the background; the combination values keep any
        /// unsaved changes.
        /// </summary>
        public RelayCommand CancelSettings
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ButtonFontSize = _uiValues.DefaultLevelButtonFontSize;
                        ButtonHeight = _uiValues.DefaultLevelButtonHeight;
                        ButtonWidth = _uiValues.DefaultLevelButtonWidth;
                        // Set before LevelBackground so the setter picks the image or color branch
                        // that matches the stored setting.
                        IsBackgroundImage = _uiValues.IsLevelBackgroundImage;
                        // A stored image path is passed on as text. A stored color is parsed into
                        // a Color first, because the setter's color branch only accepts a Color
                        // value.
                        LevelBackground = _uiValues.IsLevelBackgroundImage
                            ? _uiValues.LevelBackground
                            : ColorConverter.ConvertFromString(_uiValues.LevelBackground);

                        QuickSettingsVisiblity = Visibility.Collapsed;
                    }
                    );
            }
        }

        /// <summary>
        /// Toggles the quick-settings panel between visible and collapsed.
        /// </summary>
        public RelayCommand ShowUiSettings
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        QuickSettingsVisiblity = QuickSettingsVisiblity == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                    }
                    );
            }
        }

        /// <summary>
        /// Lets the user pick an image file for the background; it has no effect unless image mode
        /// is switched on.
        /// </summary>
        public RelayCommand SelectBackgroundImage
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if (!IsBackgroundImage) return;

                        // Starts in the user's Personal folder and offers JPEG, PNG, JPG and GIF
                        // files, one type per filter entry.
                        var openFileDialog = new OpenFileDialog()
                        {
                            DefaultExt = ".jpeg",
                            Filter = "JPEG Files (*.jpeg)|*.jpeg|PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg|GIF Files (*.gif)|*.gif",
                            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                        };

                        // ShowDialog returns a nullable bool, so only an explicit confirmation
                        // assigns the path; cancelling leaves the background untouched.
                        if(openFileDialog.ShowDialog()==true)
                        LevelBackground = openFileDialog.FileName;
                    }
                    );
            }
        }

        /// <summary>
        /// Read by the shared CanExecute check below.
        /// </summary>
        private bool SelectionBusy { get; set; }

        /// <summary>
        /// Shared CanExecute for all three async selection commands: each can run only while
        /// SelectionBusy is false.
        /// </summary>
        private bool CanExecuteSelectLevelDetail(
object parameter)
        {
            return (!SelectionBusy);
        }


        /// <summary>
        /// Created once on first access and cached, unlike the RelayCommands above, which are
        /// rebuilt on each read.
        /// </summary>
        private IAsyncCommand<Object> _selectDetail;
        public IAsyncCommand<Object> SelectDetail
        {
            get
            {
                return _selectDetail
                    ?? (_selectDetail = new AsyncCommand<object>(
                                                ExecuteSelectDetail,
                        CanExecuteSelectLevelDetail));
            }
        }

        private IAsyncCommand<Object> _selectLevelDetail;
        public IAsyncCommand<Object> SelectLevelDetail
        {
            get
            {
                return _selectLevelDetail
                    ?? (_selectLevelDetail = new AsyncCommand<object>(
                                                ExecuteSelectLevelDetail,
                        CanExecuteSelectLevelDetail));
            }
        }

        /// <summary>
        /// Selects the given detail at the data service and, on success,
        /// sends it through the messenger.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public async Task ExecuteSelectDetail(object parameter)
        {
            // When the first-user-only option is on and the active user is not user 1, a table
            // that already has an order from another user is refused silently. The parameter must
            // be a LevelDetail, or the cast throws.
            if (_httpDataService.ActiveUser.Id != 1 && _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe)
            {
                if (_httpDataService.Orders.Any(x => x.TableId == ((LevelDetail)parameter).Id &&
                    x.UserId != _httpDataService.ActiveUser.Id)) return;
            }

            // The active level is selected on the service before the detail, so the detail is
            // chosen within that level.
            await _httpDataService.SelectLevelAsync(ActiveLevel);

            bool success = await _httpDataService.SelectLevelDetailAsync((LevelDetail) parameter);

            if (success)
            {
                var detailToLoad = (LevelDetail) parameter;

                // Only a detail the service accepted is sent, so its listeners receive it only
                // after a successful selection.
                MessengerInstance.Send(detailToLoad);
            }
        }


        /// <summary>
        /// Cached async command that fills the quick selection instead of opening a detail.
        /// </summary>
        private IAsyncCommand<Object> _markLevelDetail;
        public IAsyncCommand<Object> MarkLevelDetail
        {
            get
            {
                return _markLevelDetail
                    ?? (_markLevelDetail = new AsyncCommand<object>(
                                                ExecuteMarkLevelDetail,
                        CanExecuteSelectLevelDetail));
            }
        }


        /// <summary>
        /// Activates the level of the given details and fills the quick selection
        /// with them, marking each detail that has an order.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public async Task ExecuteMarkLevelDetail(object parameter)
        {
            // Expects a non-empty list whose details all belong to one level; the first detail's
            // LevelId picks the level.
            var levelDetails = (List<LevelDetail>) parameter;

            // The ownership guard applies only to a single detail; lists of two or more skip it.
            if (levelDetails.Count < 2 && _httpDataService.ActiveUser.Id != 1 && _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe)
            {
                if (_httpDataService.Orders.Any(x => x.TableId == levelDetails[0].Id &&
                    x.UserId != _httpDataService.ActiveUser.Id)) return;
            }


            // If no button has that level id, ActiveLevel becomes null internally and its getter
            // then returns a fresh empty Level.
            ActiveLevel = ButtonList.FirstOrDefault(x => x.Id == levelDetails[0].LevelId);

            // Selects the same level on the service by looking it up in ButtonList again.
            await _httpDataService.SelectLevelAsync(ButtonList.FirstOrDefault(x => x.Id == levelDetails[0].LevelId));

            // In a "handel" edition a single detail is replaced by one synthetic detail. Its name
            // is the user id followed by GeneratedRate, and id -125 keeps it from matching a real
            // table id.
            if (levelDetails.Count < 2 && SoftwareEdition.ToLower().Contains("handel"))
            {
                var fakeDetail = new LevelDetail()
                {
                    Name = _httpDataService.ActiveUser.Id.ToString() + GeneratedRate,
                    Description = "Sofortverkauf",
                    Id = -125,
                    LevelId = levelDetails[0].LevelId
                };
                // A new collection is assigned rather than the old one cleared, so the setter's
                // change notification and broadcast fire.
                QuickSelectDetails =new ObservableCollection<LevelDetail>();
                QuickSelectDetails.Add(fakeDetail);
                foreach (var table in QuickSelectDetails)
                {
                    // A detail is flagged when any order matches either its id or its name; the
                    // name match is what lets the synthetic detail find its orders.
                    if (_httpDataService.Orders.Any(x => x.TableId == table.Id || x.TableName == table.Name))
                    {
                        table.AlertMessage = "Bestellung!";
                        table.ShowAlert = Visibility.Visible;
                        // nameof yields "ShowAlert", so this raises a change for that name on the
                        // view model itself, not on the detail.
                        RaisePropertyChanged(nameof(table.ShowAlert));
                    }
                    else
                    {
                        table.AlertMessage = "";
                        table.ShowAlert = Visibility.Collapsed;
                        RaisePropertyChanged(nameof(table.ShowAlert));
                    }
                }


                return;
            }

            // Details are shown in ascending SortId order, independent of the order they arrived
            // in.
            QuickSelectDetails = new ObservableCollection<LevelDetail>(levelDetails.OrderBy(x=>x.SortId).ToList());

            // Same order-flagging pass as UpdateDetailStatus, run on the freshly built collection.
            foreach (var table in QuickSelectDetails)
            {
                if (_httpDataService.Orders.Any(x => x.TableId == table.Id || x.TableName == table.Name))
                {
                    table.AlertMessage = "Bestellung!";
                    table.ShowAlert = Visibility.Visible;
                    RaisePropertyChanged(nameof(table.ShowAlert));
                }
                else
                {
                    table.AlertMessage = "";
                    table.ShowAlert = Visibility.Collapsed;
                    RaisePropertyChanged(nameof(table.ShowAlert));
                }
            }
        }
        /// <summary>
        /// Opens a level's details for work: a single detail is selected on the service directly,
        /// and two or more are forwarded as a list.
        /// </summary>
        public async Task ExecuteSelectLevelDetail(object parameter)
        {

            // Same preconditions as ExecuteMarkLevelDetail: a non-empty List of LevelDetail
            // belonging to one level.
            var levelDetails = (List<LevelDetail>)parameter;

            // Same ownership guard as the other selection commands, limited to a single detail.
            if (levelDetails.Count < 2 && _httpDataService.ActiveUser.Id != 1 && _httpDataService.CurrentConfig.OnlyFirsrtUserCanServe)
            {
                if (_httpDataService.Orders.Any(x => x.TableId == levelDetails[0].Id &&
                    x.UserId != _httpDataService.ActiveUser.Id)) return;
            }

            // The level is selected first in every path, including when the list is only
            // forwarded.
            await _httpDataService.SelectLevelAsync(ButtonList.FirstOrDefault(x => x.Id == levelDetails[0].LevelId));

            if (levelDetails.Count < 2)
            {
                // In a "handel" edition the synthetic detail is tried first; if the service
                // rejects it, control falls through to the real detail.
                if (SoftwareEdition.ToLower().Contains("handel"))
                {
                    var fakeDetail = new LevelDetail()
                    {
                        Name = _httpDataService.ActiveUser.Id.ToString() + GeneratedRate,
                        Description = "Sofortverkauf",
                        Id = -125,
                        LevelId = levelDetails[0].LevelId
                    };

                    // On success the synthetic detail, not the real one, is the detail sent to
                    // listeners.
                    bool success = await _httpDataService.SelectLevelDetailAsync(fakeDetail);
                    if (success)
                    {
                        MessengerInstance.Send(fakeDetail);
                        return;
                    }
                }

                // Reached when the edition is not "handel" or the synthetic selection failed; the
                // detail is sent only if the service accepts it.
                bool selected = await _httpDataService.SelectLevelDetailAsync(levelDetails[0]);

                if (selected)
                    MessengerInstance.Send(levelDetails[0]);

                return;
            }

            // With two or more details no detail is selected on the service; listeners get the
            // whole list.
            MessengerInstance.Send(levelDetails);
        }

        /// <summary>
        /// Re-runs the order flagging on the current quick selection without rebuilding it, so
        /// callers can refresh the alerts after the orders change.
        /// </summary>
        public void UpdateDetailStatus()
        {
            foreach (var table in QuickSelectDetails)
            {
                if (_httpDataService.Orders.Any(x => x.TableId == table.Id || x.TableName == table.Name))
                {
                    table.AlertMessage = "Bestellung!";
                    table.ShowAlert = Visibility.Visible;
                    RaisePropertyChanged(nameof(table.ShowAlert));
                }
                else
                {
                    table.AlertMessage = "";
                    table.ShowAlert = Visibility.Collapsed;
                    RaisePropertyChanged(nameof(table.ShowAlert));
                }
            }
        }

        /// <summary>
        /// Loads all levels and their details and decides which of them become buttons.
        /// </summary>
        public async Task SetLevelList()
        {
            var levels = await _httpDataService.GetLevelsAndDetailsAsync();

            // A single level is shown alone, and its details are passed straight to the selection
            // logic.
            if (levels.Count == 1)
            {
                ButtonList = new ObservableCollection<Level>(levels);
                // The returned task is not awaited, so SetLevelList returns before that selection
                // finishes.
                ExecuteSelectLevelDetail(levels[0].LevelDetails);
                return;
            }

            // "handel" editions show every level; other editions show only levels assigned to the
            // active user.
            if (SoftwareEdition.ToLower().Contains("handel"))
            {
                ButtonList = new ObservableCollection<Level>(levels);
            }
            else
            {
                // Keeps levels whose Users list contains the active user's id; for user 3, levels
                // listing users 1 and 3 are kept and a level listing only user 2 is dropped.
                ButtonList = new ObservableCollection<Level>(levels.Where(level => level.Users.Any(userId => userId == _httpDataService.ActiveUser.Id)).ToList());
            }


        }

        #endregion Commands

        /// <summary>
        /// Needs the HTTP data service's active user and configuration to be available already,
        /// since they are read immediately.
        /// </summary>
        public LevelViewModel(IDataService dataService, IFrameNavigationService navigationService, IHttpDataService httpDataService)
        {
            _httpDataService = httpDataService;

            // The edition from the configuration replaces the default before any edition check can
            // run.
            SoftwareEdition = httpDataService.CurrentConfig.SoftwareEdition;


            _navigationService = navigationService;

            GeneratedRate = GenerateRate.CashRegisterKey();

            // ReSharper disable once AssignNullToNotNullAttribute
            if(!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\"))
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\");

            // The settings folder is created just before this call. The lines that follow read
            // _uiValues, so they get the loaded settings only if this callback has already run;
            // otherwise the screen-based defaults from the field initializer remain.
            dataService.GetUiSetup((uiVals, error) =>
            {
                _uiValues = uiVals;
            }, _httpDataService.ActiveUser.Id
            );

            // BackgroundCache is seeded directly because the LevelBackground setter below only
            // updates it when conversion or loading succeeds.
            BackgroundCache = _uiValues.LevelBackground;
            ButtonHeight = _uiValues.DefaultLevelButtonHeight;
            ButtonWidth = _uiValues.DefaultLevelButtonWidth;
            ButtonFontSize = _uiValues.DefaultLevelButtonFontSize;
            IsBackgroundImage = _uiValues.IsLevelBackgroundImage;

            // The float properties take the loaded whole-number sizes unchanged.
            CombinationDetailHeight = _uiValues.CombinationDetailHeight;

            CombinationDetailWidth = _uiValues.CombinationDetailWidth;

            CombinationDetailFontSize = _uiValues.CombinationDetailFontSize;

            CombinationLevelHeight = _uiValues.CombinationLevelHeight;

            CombinationLevelWidth = _uiValues.CombinationLevelWidth;

            CombinationLevelFontSize = _uiValues.CombinationLevelFontSize;


            // Sets the background last, after IsBackgroundImage, so the setter branches correctly.
            try
            {
                LevelBackground = _uiValues.IsLevelBackgroundImage
                    ? _uiValues.LevelBackground
                    : ColorConverter.ConvertFromString((_uiValues.LevelBackground));
            }
            catch (Exception)
            {
                // A stored color that ColorConverter cannot parse falls back to white. A bad image
                // path does not reach here, because the setter itself swallows that failure.
                LevelBackground = Colors.White;
            }
            // Writes the effective settings back to the user's file right away, so the file exists
            // and reflects what was loaded or defaulted.
            Serializer.ToXml(_uiValues,
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" +
                _httpDataService.ActiveUser.Id.ToString());
        }
    }
}
