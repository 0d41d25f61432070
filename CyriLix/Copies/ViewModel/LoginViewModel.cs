/*
 * Runs the login screen: it takes the password from a PasswordBox and submits it, or a magnetic
 * key, through the HTTP data service. On a session id other than blank or "0" it prepares the main
 * view model, loads levels and navigates to the level page. Before that, the constructor reads the
 * active user's UI settings to build the login background, and ForeColor derives a readable text
 * colour from it. Both login paths end by announcing the user and, when configured, a low-stock
 * warning through the messenger.
 */
namespace CyriLix.ViewModel
{
    #region

    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using IxnoNo;
    using IxnoNo.Messages;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using Interfaces;

    using Model;

    using Newtonsoft.Json;

    using Utility;

    #endregion

    /// <summary>
    /// Description: BlitzGastro LoginViewModel.
    /// Version: 1.0.0.1
    /// Date: 17.08.2016
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region Fields

#pragma warning disable 414
        private bool _showPasswordHint;

        private bool _showInfo;
        private object _loginBackColor;
        private UserSettings _uiVals;

        private readonly IFrameNavigationService _navigationService;

        private readonly IHttpDataService _httpDataService;

        private readonly IDeviceService _deviceService;


        #endregion

        #region Properties

        public bool ShowPasswordHint
        {
            get { return _showPasswordHint; }

            set
            {
                _showPasswordHint = value;
                RaisePropertyChanged(nameof(ShowPasswordHint));
            }
        }

        public bool ShowInfo
        {
            get { return _showInfo; }

            set
            {
                _showInfo = value;
                RaisePropertyChanged(nameof(ShowInfo));
            }
        }

        public object LoginBackColor
        {
            get { return _loginBackColor; }

            set
            {
                _loginBackColor = value;
                RaisePropertyChanged(nameof(LoginBackColor));
            }
        }

        /// <summary>
        /// Assumes LoginBackColor is a SolidColorBrush outside image mode, as the constructor
        /// arranges. The integer average of R, G and B decides: the fallback #FF36454F gives
        /// (54+69+79)/3 = 67, which is at most 128, so text is white.
        /// </summary>
        public object ForeColor
        {
            get
            {
                if (!_uiVals.IsLoginBackgroundImage)
                {
                    if ((((SolidColorBrush)LoginBackColor).Color.R + ((SolidColorBrush)LoginBackColor).Color.B + ((SolidColorBrush)LoginBackColor).Color.G) / 3 <= 128)
                    {
                        return (SolidColorBrush)new BrushConverter().ConvertFrom("White");
                    }

                    return (SolidColorBrush)new BrushConverter().ConvertFrom("Black");
                }

                return (SolidColorBrush)new BrushConverter().ConvertFrom("White");
            }

            // The value is discarded; assigning only re-raises the change so bindings re-read the
            // computed brush.
            set
            {
                RaisePropertyChanged(nameof(ForeColor));
            }
        }

        private string _pass = string.Empty;

        /// <summary>
        /// The pass property name.
        /// </summary>
        public const string PassPropertyName = "Pass";

        public string Pass
        {
            get
            {
                return _pass;
            }
            set
            {
                // Skips notification when the text is unchanged.
                if (_pass == value)
                {
                    return;
                }

                _pass = value;
                RaisePropertyChanged(PassPropertyName);
            }
        }

        public RelayCommand DisablePasswordHint => new RelayCommand(
            () =>
            {
                // Acts only while the hint is showing. It turns the hint off and persists that
                // choice to the user's settings XML so it stays hidden on later starts.
                if (ShowPasswordHint)
                {
                    ShowPasswordHint = false;
                    _uiVals.ShowDefaultPasswordHint = false;
                    Serializer.ToXml(_uiVals, Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + _httpDataService.ActiveUser.Id);
                }
            });

        #endregion

        #region Delegates

        private RelayCommand<PasswordBox> _updatePass;

        /// <summary>
        /// Gets the update pass command.
        /// </summary>
        /// <value>
        /// The update pass command.
        /// </value>
        public RelayCommand<PasswordBox> UpdatePass
            =>
                _updatePass ?? (_updatePass = new RelayCommand<PasswordBox>(PasswordPassthrough));

        /// <summary>
        /// The command receives the control itself because PasswordBox.Password is not a bindable
        /// dependency property; the text is copied into Pass for the login methods.
        /// </summary>
        private void PasswordPassthrough(PasswordBox pass)
        {
            Pass = pass.Password;
        }

        private bool LoginBusy { get; set; }

        /// <summary>
        /// Signalisiert den Zustand des LoginBefehls.
        /// (ist für den LoginBefehl erforderlich)
        /// </summary>
        private bool CanExecuteLogin()
        {
            return !LoginBusy;
        }

        #endregion

        #region Command Actions

        RelayCommand _cancelLogin;

        public RelayCommand CancelLogin
            =>
                _cancelLogin ?? (_cancelLogin = new RelayCommand(ExecuteCancelLogin, CanExecuteCancelLogin));

        private static void ExecuteCancelLogin()
        {
        }

        private static bool CanExecuteCancelLogin()
        {
            return true;
        }


        /// <summary>
        /// Built once; its can-execute delegate is CanExecuteCancelLogin, which returns true, so
        /// the command is always enabled.
        /// </summary>
        IAsyncCommand _checkLogin;

        /// <summary>
        /// Ruft den LoginBefehl ab.
        /// </summary>
        public IAsyncCommand CheckLogin
            =>
                _checkLogin
                ?? (_checkLogin = new AsyncCommand(ExecuteCheckLogin, CanExecuteCancelLogin));

        /// <summary>
        /// Prüft ob das Passwort korrekt ist und startet gegebenfalls die
        /// LoginSessionAsync Methode.
        /// </summary>
        public async Task ExecuteCheckLogin()
        {
            // A blank entry never reaches the server; the field is just reset.
            if (string.IsNullOrWhiteSpace(Pass))
            {
                PasswordPassthrough(new PasswordBox() { Password = string.Empty });
                Pass = string.Empty;
                return;
            }

            string sessionId = string.Empty;

            // Only failures whose text mentions mysql show a connection message. Any other
            // exception is swallowed, leaving sessionId empty so the check below ends the attempt.
            try
            {
                sessionId = await _httpDataService.LoginSessionAsync(Pass);
            }
            catch (Exception ex)
            {
                if (ex.ToString().ToLower().Contains("mysql"))
                {
                    System.Windows.MessageBox.Show("Verbindungsaufbau zum Server fehlgeschlagen");
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            // The password is cleared only after a non-empty session id came back; a failed
            // attempt leaves the typed text in place.
            PasswordPassthrough(new PasswordBox() { Password = string.Empty });
            Pass = string.Empty;

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            // A session id of "0" is treated as a rejected login.
            if (sessionId.Equals("0"))
            {
                return;
            }

            // A new locator supplies the main view model. The session id is stored on the shared
            // service before any of the following calls, and levels are loaded and awaited before
            // navigation so the level page opens with its buttons.
            ViewModelLocator locator = new ViewModelLocator();
            var main = locator.Main;
            _httpDataService.SessionId = sessionId;
            await _deviceService.PrintCustomerDisplayGreetingAsync();
            main.ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
            await main.Level.SetLevelList();
            RaisePropertyChanged("PathStatusPanel");
            MessengerInstance.Send(_httpDataService.ActiveUser);

            _navigationService.NavigateTo("LevelGimped");

            main.MenuStripVisible = true;
            main.SalesPage.SetUi();

            // Sends the warning when checking is enabled and any product's ProductConsisted is at
            // or below the configured threshold, such as threshold 5 and a product at 3.
            if ((_httpDataService.CurrentConfig.CheckProductConsisted) &&
                _httpDataService.Products.Any(
                    x =>
                    x.ProductConsisted
                    <= _httpDataService.CurrentConfig.MessageByProductConsistedLittleAs))
            {
                MessengerInstance.Send(new CriticalConsistencyMessage());
            }
        }

        private static async Task<ProductAddition[]> GetAdditionsAsync(HttpClient client)
        {
            ProductAddition[] additions = null;

            // The path is relative to the client's base address; a non-success status returns null
            // instead of throwing.
            HttpResponseMessage response = await client.GetAsync("/GetAdditions");
            if (response.IsSuccessStatusCode)
            {
                additions = JsonConvert.DeserializeObject<ProductAddition[]>(
                    await response.Content.ReadAsStringAsync());
            }

            return additions;
        }

        /// <summary>
        /// Same flow as ExecuteCheckLogin, but Pass is submitted as a magnetic key and cleared in
        /// the finally block on every outcome, including errors. Here SetUi runs before navigation
        /// and the user is announced after the menu strip is shown.
        /// </summary>
        public async Task ExecuteCheckLockLogin()
        {
            string sessionId = string.Empty;

            try
            {
                sessionId = await _httpDataService.LoginSessionByMagneticKeyAsync(Pass);
            }
            catch (Exception ex)
            {
                if (ex.ToString().ToLower().Contains("mysql"))
                {
                    System.Windows.MessageBox.Show("Verbindungsaufbau zum Server fehlgeschlagen");
                    return;
                }
            }
            finally
            {
                Pass = string.Empty;
            }

            // Unlike ExecuteCheckLogin, a blank key is not rejected up front; it is sent, and a
            // returned "0" or blank id ends the attempt.
            if (sessionId.Equals("0"))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            ViewModelLocator locator = new ViewModelLocator();
            var main = locator.Main;
            _httpDataService.SessionId = sessionId;
            await _deviceService.PrintCustomerDisplayGreetingAsync();
            main.ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
            await main.Level.SetLevelList();
            RaisePropertyChanged("PathStatusPanel");
            main.SalesPage.SetUi();
            _navigationService.NavigateTo("LevelGimped");

            main.MenuStripVisible = true;
            MessengerInstance.Send(_httpDataService.ActiveUser);
            if ((_httpDataService.CurrentConfig.CheckProductConsisted) &&
                _httpDataService.Products.Any(
                    x =>
                    x.ProductConsisted
                    <= _httpDataService.CurrentConfig.MessageByProductConsistedLittleAs))
            {
                MessengerInstance.Send(new CriticalConsistencyMessage());
            }
        }


        RelayCommand<KeyEventArgs> _checkInputKey;


        public RelayCommand<KeyEventArgs> CheckInputKey => _checkInputKey ?? (_checkInputKey = new RelayCommand<KeyEventArgs>(ExecuteCheckInputKey, CanExecuteCheckInputKey));

        private void ExecuteCheckInputKey(KeyEventArgs parameter)
        {
            // Only Return triggers a login. The returned task is not awaited, so the key handler
            // finishes while the login continues.
            if (parameter.Key == Key.Return)
            {
                ExecuteCheckLogin();
            }
        }

        private bool CanExecuteCheckInputKey(KeyEventArgs parameter)
        {
            return true;
        }

        public RelayCommand ShowInfoPopup => new RelayCommand(
            () =>
            {
                ShowInfo = !ShowInfo;
            });


        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        /// <param name="dataService">The data service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="httpDataService">The HTTP data data service.</param>
        /// <param name="deviceService">The device service.</param>
        public LoginViewModel(
            IDataService dataService,
            IFrameNavigationService navigationService,
            IHttpDataService httpDataService,
            IDeviceService deviceService)
        {
            // Creates the per-user settings folder that DisablePasswordHint writes into.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\");
            }

            _httpDataService = httpDataService;
            _deviceService = deviceService;
            // The callback fills _uiVals, which the background setup below and ForeColor read.
            dataService.GetUiSetup((uiVals, error) => { _uiVals = uiVals; }, _httpDataService.ActiveUser.Id);

            // In image mode the stored text is a file path loaded into an ImageBrush, otherwise a
            // colour string for a SolidColorBrush. Any failure, such as a missing file or
            // unparseable colour, falls back to the fixed colour below.
            try
            {
                if (_uiVals.IsLoginBackgroundImage)
                {
                    LoginBackColor = new ImageBrush(WpfImageUtility.BitmapToImageSource(new Bitmap(_uiVals.LoginBackground)));
                }
                else
                {
                    LoginBackColor = (SolidColorBrush)new BrushConverter().ConvertFrom(_uiVals.LoginBackground);  
                }
            }
            catch (Exception)
            {
                LoginBackColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF36454F");
            }

            ShowPasswordHint = _uiVals.ShowDefaultPasswordHint;
            _navigationService = navigationService;
        }

        #endregion
    }

    /// <summary>
    /// Same conversion as LevelViewModel.BitmapToImageSource: encode as BMP into memory, rewind,
    /// and decode with OnLoad so the image survives the stream's disposal at the end of the using
    /// block.
    /// </summary>
    public static class WpfImageUtility
    {
        public static BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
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
    }
}
