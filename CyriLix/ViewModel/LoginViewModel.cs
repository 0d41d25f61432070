/*
 * Drives the login screen: it loads per-user UI settings, styles the login background, and turns a
 * typed password or a magnetic key into a server session before opening the main screens. The
 * constructor fills _uiVals through the data service callback, and the background, text colour and
 * password hint all read from it. Password text reaches Pass through the UpdatePass command,
 * because PasswordBox cannot bind its Password. Both login paths store the session id on the HTTP
 * data service, prepare the main view model, navigate to a level screen, and may send a low-stock
 * message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Media;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyriLix.Interfaces;
using CyriLix.Model;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using User = IxnoNo.User;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModelBase.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// See http://www.galasoft.ch/mvvm
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {

        private bool _showPasswordHint;
        private bool _showInfo;
        private object _loginBackColor;

        /// <summary>
        /// Per-user UI settings filled by the GetUiSetup callback in the constructor; ForeColor,
        /// the background setup and DisablePasswordHint all read it without a null check.
        /// </summary>
        private UserSettings _uiVals;

        /// <summary>
        /// Show hint of default password
        /// </summary>
        public bool ShowPasswordHint
        {
            get => _showPasswordHint;
            set
            {
                _showPasswordHint = value;
                RaisePropertyChanged("ShowPasswordHint");
            }
        }

        public bool ShowInfo
        {
            get => _showInfo;
            set
            {
                _showInfo = value;
                RaisePropertyChanged("ShowInfo");
            }
        }

        public object LoginBackColor
        {
            get => _loginBackColor;
            set
            {
                _loginBackColor = value;
                RaisePropertyChanged("LoginBackColor");
            }
        }

        /// <summary>
        /// Picks white or black text from the background's brightness. For a colour it averages R,
        /// G and B with integer division: R=200, G=200, B=200 gives 200, above 128, so black; 128,
        /// 128, 128 gives 128, so white. An image background always gets white.
        /// </summary>
        public object ForeColor
        {
            get
            {
                if (!_uiVals.IsLoginBackgroundImage)
                {
                    return ((((SolidColorBrush) LoginBackColor).Color.R +
                             ((SolidColorBrush) LoginBackColor).Color.B +
                             ((SolidColorBrush) LoginBackColor).Color.G)/3 <= 128)
                               ? (SolidColorBrush) new BrushConverter().ConvertFrom("White")
                               : (SolidColorBrush) new BrushConverter().ConvertFrom("Black");
                }
                else
                    return (SolidColorBrush) new BrushConverter().ConvertFrom("White");
            }
            // The value is ignored; setting it only raises the change notification so bindings
            // read the computed getter again.
            set { RaisePropertyChanged("ForeColor"); }
        }

        private string _pass = string.Empty;

        /// <summary>
        /// The <see cref="Pass" /> property's name.
        /// </summary>
        public const string PassPropertyName = "Pass";

        public LoginViewModel(IDataService dataService, IFrameNavigationService navigationService, IHttpDataService httpDataService, IDeviceService deviceService)
        {
            // Makes sure the settings folder under the Personal folder exists, so
            // DisablePasswordHint can later write the user's settings file there.
            if (
                !Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\");
            }

            _httpDataService = httpDataService;
            _deviceService = deviceService;

            // The code below reads _uiVals right away, so it depends on this callback having run
            // before GetUiSetup returns.
            dataService.GetUiSetup((uiVals, error) =>
            {
                _uiVals = uiVals;

            },_httpDataService.ActiveUser.Id);

            // LoginBackground holds an image file path when IsLoginBackgroundImage is set, and a
            // colour string otherwise.
            try
            {
                if (_uiVals.IsLoginBackgroundImage)
                    LoginBackColor = new ImageBrush(new System.Drawing.Bitmap(_uiVals.LoginBackground).BitmapToImageSource());
                else
                    LoginBackColor = (SolidColorBrush) new BrushConverter().ConvertFrom(_uiVals.LoginBackground);
            }
            catch (Exception)
            {
                // Any failure, such as a missing image file or a colour string BrushConverter
                // cannot parse, falls back to this fixed colour.
                LoginBackColor = (SolidColorBrush) new BrushConverter().ConvertFrom("#FF36454F");
            }
            ShowPasswordHint = _uiVals.ShowDefaultPasswordHint;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Setting the same value again raises no notification.
        /// </summary>
        public string Pass
        {
            get => _pass;
            set
            {
                if (_pass == value)
                {
                    return;
                }

                _pass = value;
                RaisePropertyChanged(PassPropertyName);
            }
        }

        /// <summary>
        /// Builds a new command on every read. It acts only while the hint is shown: it hides it
        /// and saves the setting so the hint stays off later.
        /// </summary>
        public RelayCommand DisablePasswordHint
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (ShowPasswordHint)
                    {
                        ShowPasswordHint = false;
                        _uiVals.ShowDefaultPasswordHint = false;
                        // The settings are written to a file named after the active user's Id
                        // inside the settings folder.
                        _uiVals.ToXml(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\BlitzKasseSettings\" + _httpDataService.ActiveUser.Id);
                    }
                });
            }
        }

        private RelayCommand<PasswordBox> _updatePass;

        /// <summary>
        /// Object-To-Command converter
        /// </summary>
        public RelayCommand<PasswordBox> UpdatePass
        {
            // Created once on first read and reused afterwards.
            get { return _updatePass ?? (_updatePass = new RelayCommand<PasswordBox>(PasswordPassthrough)); }
        }

        /// <summary>
        /// Copies the password out of the PasswordBox passed by the view, since Password cannot be
        /// data-bound.
        /// </summary>
        private void PasswordPassthrough(PasswordBox pass)
        {
            Pass = pass.Password;
        }


        private RelayCommand _cancelLogin;

        /// <summary>
        /// Button to cancel near password box
        /// </summary>
        public RelayCommand CancelLogin
        {
            // Its execute handler is empty and its can-execute check always returns true.
            get { return _cancelLogin ?? (_cancelLogin = new RelayCommand(ExecuteCancelLogin, CanExecuteCancelLogin)); }
        }

        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
        private static void ExecuteCancelLogin()
        {
        }

        private static bool CanExecuteCancelLogin()
        {
            return true;
        }

        private bool LoginBusy { get; set; }

        private bool CanExecuteLogin()
        {
            return !LoginBusy;
        }

        private IAsyncCommand _checkLogin;
        private readonly IFrameNavigationService _navigationService;
        private readonly IHttpDataService _httpDataService;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// User Login, after user enter password, hit button
        /// </summary>
        public IAsyncCommand CheckLogin
        {
            // Its can-execute delegate always returns true, so the command stays enabled while a
            // login is being awaited.
            get { return _checkLogin ?? (_checkLogin = new AsyncCommand(ExecuteCheckLogin, CanExecuteCancelLogin)); }
        }

        /// <summary>
        /// Password login. A blank password is cleared and ignored. A failed or empty login keeps
        /// Pass as typed; only a non-empty session id clears it.
        /// </summary>
        public async Task ExecuteCheckLogin()
        {
            var password = Pass;

            if (string.IsNullOrWhiteSpace(password))
            {
                PasswordPassthrough(new PasswordBox() {Password = string.Empty});
                Pass = string.Empty;
                return;
            }

            var sessionId = string.Empty;

            // Exceptions whose text mentions mysql show a message and stop the login. Other
            // exceptions are swallowed and leave sessionId empty, so the check below returns
            // without any message.
            try
            {
                sessionId = await _httpDataService.LoginSessionAsync(password);

            }
            catch (Exception exception)
            {
                if (exception.ToString().ToLower().Contains("mysql"))
                {
                    MessageBox.Show("Net Order ist nicht erreichbar, bitte starten die Software noch einmal.");
                    return;
                }

 
            }
          
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            // The password is cleared only here, after the server has returned a non-empty session
            // id.
            PasswordPassthrough(new PasswordBox() {Password = string.Empty});
            Pass = string.Empty;
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }

            // A session id of "0" stops the login without navigating.
            if (sessionId.Equals("0"))
            {
                return;
            }

            // The session id must be stored before the greeting and level loading below, which go
            // through the same HTTP data service.
            var main = new ViewModelLocator().Main;
            _httpDataService.SessionId = sessionId;
            await _deviceService.PrintCustomerDisplayGreetingAsync();
            // Hides the fifth toolbar button (index 4) once logged in.
            main.ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
            await main.Level.SetLevelList();
            RaisePropertyChanged("PathStatusPanel");

            MessengerInstance.Send(_httpDataService.ActiveUser);
            // The config chooses the older level screen or the combined levels-and-details screen;
            // only the latter refreshes its detail status first.
            if (_httpDataService.CurrentConfig.UseOldLevelSelector)
            {
                _navigationService.NavigateTo("LevelGimped");
            }
            else
            {
                main.Level.UpdateDetailStatus();
                _navigationService.NavigateTo("LevelsAndDetails");
            }
            main.MenuStripVisible = true;

            main.SalesPage.SetUi();

            // Sends a low-stock message when the check is enabled and any product is at or below
            // the threshold. With a threshold of 5, a product at 3 triggers it and one at 6 does
            // not.
            if (_httpDataService.CurrentConfig.CheckProductConsisted &&
                _httpDataService.Products.Any(
                    x => x.ProductConsisted <= _httpDataService.CurrentConfig.MessageByProductConsistedLittleAs))
            {
                MessengerInstance.Send(new CriticalConsistencyMessage());
            }
        }


        /// <summary>
        /// Fetches additions from the relative /GetAdditions path, so the client needs a base
        /// address. It returns null on a non-success status.
        /// </summary>
        private static async Task<ProductAddition[]> GetAdditionsAsync(HttpClient client)
        {
            ProductAddition[] additions = null;
            var response = await client.GetAsync("/GetAdditions");
            if (response.IsSuccessStatusCode)
            {
                additions = JsonConvert.DeserializeObject<ProductAddition[]>(await response.Content.ReadAsStringAsync());
            }
            return additions;
        }

        /// <summary>
        /// Magnetic-key login. Pass holds the key read from the card instead of a typed password.
        /// Steps run in a slightly different order than ExecuteCheckLogin: the sales page is set up
        /// before navigation, and the active user is sent afterwards.
        /// </summary>
        public async Task ExecuteCheckLockLogin()
        {
            var sessionId = string.Empty;

            try
            {
                 sessionId =  await _httpDataService.LoginSessionByMagneticKeyAsync(Pass);

            }
            catch (Exception exception)
            {
                if (exception.ToString().ToLower().Contains("mysql"))
                {
                    MessageBox.Show("Net Order ist nicht erreichbar, bitte starten die Software noch einmal.");
                    return;
                }


            }
            finally
            {
                // The key is cleared however the login ends, including when an exception is
                // swallowed.
                Pass = string.Empty;

            }

          
           

            // A session id of "0" or a blank one ends the login without navigating.
            if (sessionId.Equals("0"))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return;
            }
            var main = new ViewModelLocator().Main;
            _httpDataService.SessionId = sessionId;
            await _deviceService.PrintCustomerDisplayGreetingAsync();
            main.ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
            await main.Level.SetLevelList();
            RaisePropertyChanged("PathStatusPanel");
            main.SalesPage.SetUi();

            if (_httpDataService.CurrentConfig.UseOldLevelSelector)
            {
                _navigationService.NavigateTo("LevelGimped");
            }
            else
            {
                main.Level.UpdateDetailStatus();
                _navigationService.NavigateTo("LevelsAndDetails");
            }
            main.MenuStripVisible = true;
            MessengerInstance.Send(_httpDataService.ActiveUser);


            if (_httpDataService.CurrentConfig.CheckProductConsisted &&
                _httpDataService.Products.Any(
                    x => x.ProductConsisted <= _httpDataService.CurrentConfig.MessageByProductConsistedLittleAs))
            {
                MessengerInstance.Send(new CriticalConsistencyMessage());
            }
        }

        /// <summary>
        /// Provides command for enter login
        /// </summary>
        private RelayCommand<System.Windows.Input.KeyEventArgs> _checkInputKey;
        public RelayCommand<System.Windows.Input.KeyEventArgs> CheckInputKey
        {
            get { return _checkInputKey ?? (_checkInputKey = new  RelayCommand<KeyEventArgs>(ExecuteCheckInputKey, CanExecuteCheckInputKey)); }
        }

        /// <summary>
        /// Only the Return key starts a login. ExecuteCheckLogin is started without awaiting it, so
        /// this handler returns before the login finishes.
        /// </summary>
        private void ExecuteCheckInputKey(System.Windows.Input.KeyEventArgs parameter)
        {
            if (parameter.Key == Key.Return)
                ExecuteCheckLogin();

        }

        private bool CanExecuteCheckInputKey(System.Windows.Input.KeyEventArgs parameter)
        {
            return true;
        }

        /// <summary>
        /// Each read returns a new command that toggles the info popup.
        /// </summary>
        public RelayCommand ShowInfoPopup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowInfo = !ShowInfo;
                });
            }
        }

    }
    public static class WpfImageUtility
    {
        /// <summary>
        /// Turns a System.Drawing bitmap into a WPF BitmapImage by saving it as BMP into a memory
        /// stream and decoding that stream.
        /// </summary>
        public static BitmapImage BitmapToImageSource(this System.Drawing.Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewinds to the start so the decoder reads the data just written.
                memory.Position = 0;

                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole stream during EndInit, so the image remains usable
                // after the using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }
    }
}
