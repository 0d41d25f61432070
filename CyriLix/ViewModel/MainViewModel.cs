/*
 * Acts as the main window's shell view model for a point-of-sale client. It builds the toolbar and
 * status panels from dynamically loaded controls, binds toolbar slots 0 to 5 to its own commands,
 * and moves between pages through the frame navigation service. Messenger messages (level-detail
 * lists, a single level detail, logout and login) drive most page changes, and sub view models are
 * registered with SimpleIoc in the constructor and resolved lazily through the service locator. It
 * also runs cash deposit and withdrawal dialogs, reacts to a magnetic key reader by logging users
 * in and out, and shows reconnect progress dialogs after network errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using CyriLix.Interfaces;
using CyriLix.Model;
using CyriLix.Utility;
using IxnoNo;
using IxnoNo.Messages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.ServiceLocation;
using MahApps.Metro.Controls.Dialogs;
using Application = System.Windows.Application;
using ApplicationStartupHelpers = CyriLix.Utility.ApplicationStartupHelpers;
using ParserUtility = LorsaLio.Utility.ParserUtility;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WindowsNative;

namespace CyriLix.ViewModel
{
    /// <summary>
    /// Shared by the whole shell: toolbar slot visibility is changed in several commands and
    /// message handlers, so the slot indices set in the constructor (0 Logout, 1 BackToLevel, 2
    /// BackToLevelDetails, 3 Printers, 4 StartCommander, 5 DisplayFunctionsMenu) must stay in step
    /// everywhere.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private bool _infoStripVisible;
        private bool _menuStripVisible;
        private int _activationDaysLeft;
        private bool _insikaActive;
        private readonly IFrameNavigationService _navigationService;
        private readonly ResourceDictionary _dict = new ResourceDictionary { Source = new Uri("pack://application:,,,/Data/Dictionaries/MainWindowControlStrip.xaml") };
        private readonly ResourceDictionary _buttonsDict = new ResourceDictionary { Source = new Uri("pack://application:,,,/Data/Dictionaries/ButtonCaptionsDict.xaml") };
        private OrderItem _activeInputCash;
        private readonly IDialogCoordinator _dialogCoordinator;
        private Timer _clockTimer;
        private string _timeNow;
        private readonly IDeviceService _deviceService;
        public UserSettings UiVals;
        /// <summary>
        /// Each of these properties asks the service locator on every access instead of caching;
        /// with SimpleIoc's default registration the same instance comes back each time, but the
        /// types must be registered (the constructor does this) before any of them is read.
        /// </summary>
        public LoginViewModel Login => ServiceLocator.Current.GetInstance<LoginViewModel>();
        public LookupReceiptViewModel Lookup => ServiceLocator.Current.GetInstance<LookupReceiptViewModel>();
        public LevelViewModel Level => ServiceLocator.Current.GetInstance<LevelViewModel>();
        public LevelDetailsViewModel LevelDetail => ServiceLocator.Current.GetInstance<LevelDetailsViewModel>();
        public SalesPageViewModel SalesPage => ServiceLocator.Current.GetInstance<SalesPageViewModel>();
        public AddCustomerViewModel AddCustomer => ServiceLocator.Current.GetInstance<AddCustomerViewModel>();
        public CustomerSelectViewModel CustomerSelect => ServiceLocator.Current.GetInstance<CustomerSelectViewModel>();
        public UnpaidDetailsViewModel Unpaid => ServiceLocator.Current.GetInstance<UnpaidDetailsViewModel>();
        public CriticalStockWarningVm CriticalStock => ServiceLocator.Current.GetInstance<CriticalStockWarningVm>();
        public string SessionId { get; set; }
        public BaseMetroDialog FiscalCardDisconnectedDialog { get; set; }
        public bool InfoStripVisible
        {
            get => _infoStripVisible;
            set
            {
                _infoStripVisible = value;
                RaisePropertyChanged(nameof(InfoStripVisible));
            }
        }
        public bool MenuStripVisible
        {
            get => _menuStripVisible;
            set
            {
                _menuStripVisible = value;
                RaisePropertyChanged(nameof(MenuStripVisible));
            }
        }
        public int ActivationDaysLeft
        {
            get => _activationDaysLeft;
            set
            {
                _activationDaysLeft = value;
                RaisePropertyChanged(nameof(ActivationDaysLeft));
            }
        }
        public bool InsikaActive
        {
            get => _insikaActive;
            set
            {
                _insikaActive = value;
                RaisePropertyChanged(nameof(InsikaActive));
            }
        }

        /// <summary>
        /// Lazily created on first read, so callers never see null even before a value has been
        /// assigned.
        /// </summary>
        private OrderItem ActiveInputCash
        {
            get => _activeInputCash ?? (_activeInputCash = new OrderItem());
            set
            {
                _activeInputCash = value;
                RaisePropertyChanged(nameof(ActiveInputCash));
            }
        }

        /// <summary>
        /// Created lazily with a one-second interval; the constructor hooks ClockTimer_Elapsed and
        /// starts it only after the status panels have been filled.
        /// </summary>
        public Timer ClockTimer => _clockTimer ?? (_clockTimer = new Timer { Interval = 1000 });
        public string TimeNow
        {
            get => _timeNow;
            set
            {
                _timeNow = value;
                RaisePropertyChanged(nameof(TimeNow));
            }
        }
        public RksvUtility ActiveRksv { get; set; }

        #region enhandelt
        private bool _showFunctionsMenu;
        private bool _showCustomerMenu;
        private string SoftwareEdition { get; }
        private Visibility _panelVisible;
        private int _categorieMode;
        public bool ShowFunctionsMenu
        {
            get => _showFunctionsMenu;
            set
            {
                _showFunctionsMenu = value;
                RaisePropertyChanged(nameof(ShowFunctionsMenu));
            }
        }
        public bool ShowCustomerMenu
        {
            get => _showCustomerMenu;
            set
            {
                _showCustomerMenu = value;
                RaisePropertyChanged(nameof(ShowCustomerMenu));
            }
        }

        public Visibility PanelVisible
        {
            get => _panelVisible;
            set
            {
                _panelVisible = value;
                RaisePropertyChanged(nameof(PanelVisible));
            }
        }
        public int CategorieMode
        {
            get => _categorieMode;
            set
            {
                _categorieMode = value;
                RaisePropertyChanged(nameof(CategorieMode));
            }
        }

        /// <summary>
        /// Runs once per timer tick and overwrites the caption of the first path status entry with
        /// the current time, so PathStatusPanel must hold at least one element before the timer
        /// starts.
        /// </summary>
        private void ClockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            PathStatusPanel[0].Caption = DateTime.Now.ToLongTimeString();
        }
        #endregion

        #region Button Toolbar
        private ObservableCollection<MenuButton> _buttonsToolbarObjects;

        public ObservableCollection<MenuButton> ButtonsToolbarObjects
        {
            get => _buttonsToolbarObjects;
            set
            {
                _buttonsToolbarObjects = value;
                RaisePropertyChanged(nameof(ButtonsToolbarObjects));
            }
        }
        #endregion

        #region Path Statusbar

        private ObservableCollection<StatusText> _pathStatusPanel;
        /// <summary>
        /// The getter never returns null because it creates an empty collection on first read; the
        /// setter skips the change notification when the same collection instance is assigned
        /// again.
        /// </summary>
        public ObservableCollection<StatusText> PathStatusPanel
        {
            get => _pathStatusPanel ?? (_pathStatusPanel = new ObservableCollection<StatusText>());
            set
            {
                if (_pathStatusPanel == value)
                {
                    return;
                }

                _pathStatusPanel = value;
                RaisePropertyChanged(nameof(PathStatusPanel));
            }
        }
        #endregion

        #region Captions Statusbar
        private ObservableCollection<CaptionText> _statusPanel;

        /// <summary>
        /// Lazily created like PathStatusPanel; filled from the dynamic controls' captions panel in
        /// the constructor.
        /// </summary>
        public ObservableCollection<CaptionText> StatusPanel
        {
            get => _statusPanel ?? (_statusPanel = new ObservableCollection<CaptionText>());
            set
            {
                _statusPanel = value;
                RaisePropertyChanged(nameof(StatusPanel));
            }
        }

        #endregion

        #region control command buttons
        private RelayCommand _toggleOsk;
        private RelayCommand _backToLevel;
        private RelayCommand _backToLevelDetails;
        private RelayCommand _logout;
        private RelayCommand _lookupReceipt;
        private RelayCommand _displayFunctionsMenu;
        private RelayCommand _showOsk;
        private RelayCommand _startCommander;
        private RelayCommand _drawerPull;
        private RelayCommand _printLastReceipt;
        private RelayCommand _printLastReceiptWithBusiness;
        /// <summary>
        /// Cached commands: each backing field is filled on first read, so bindings and toolbar
        /// slots share one command instance.
        /// </summary>
        public RelayCommand ToggleOsk => _toggleOsk ?? (_toggleOsk = new RelayCommand(WinApiHelpers.ToggleOnScreenKeyboard));
        public RelayCommand BackToLevel => _backToLevel ?? (_backToLevel = new RelayCommand(ExecuteBackToLevel));
        /// <summary>
        /// Returns to level selection. Orders are reloaded synchronously first, so the sales page
        /// totals shown afterwards match the server.
        /// </summary>
        public void ExecuteBackToLevel()
        {
            // AsyncHelpers.RunSync blocks the calling thread until the order list arrives, then
            // the result replaces the shared Orders collection.
            HttpDataService.Orders =
                new ObservableCollection<CompositeOrderItem>(AsyncHelpers.RunSync(() => HttpDataService.GetCompositeOrderItems()));
            SalesPage.UpdateOrders();

            // CalcSum must run before DelayedSum is copied, otherwise DelayedSum would take the
            // previous total.
            SalesPage.CalcSum();
            SalesPage.DelayedSum = SalesPage.Sum;
            // The configuration picks which level page is shown; only the newer combined page
            // needs its detail status refreshed before navigation.
            if (HttpDataService.CurrentConfig.UseOldLevelSelector)
            {
                _navigationService.NavigateTo("LevelGimped");
            }
            else
            {
                Level.UpdateDetailStatus();
                _navigationService.NavigateTo("LevelsAndDetails");
            }
        }
        /// <summary>
        /// Reloads orders and totals like ExecuteBackToLevel, then builds the list of level details
        /// that belong to the active level and sends it on the messenger instead of navigating
        /// directly.
        /// </summary>
        public RelayCommand BackToLevelDetails => _backToLevelDetails
            ?? (_backToLevelDetails = new RelayCommand(() =>
            {
                HttpDataService.Orders = new ObservableCollection<CompositeOrderItem>(AsyncHelpers.RunSync(() => HttpDataService.GetCompositeOrderItems()));

                SalesPage.UpdateOrders();
                SalesPage.CalcSum();
                SalesPage.DelayedSum = SalesPage.Sum;
                var selectLevel =
                    HttpDataService.LevelDetails.Where(x => x.LevelId == HttpDataService.ActiveLevel.Id)
                        .ToList();
                // The payload is a List<LevelDetail>, which matches the List<LevelDetail>
                // registration in the constructor, so ReceiveLevelSelectMessage performs the
                // actual navigation.
                MessengerInstance.Send(selectLevel);
            }));

        public RelayCommand Logout => _logout ?? (_logout = new RelayCommand(ExecuteLogout));
        /// <summary>
        /// Logs the current user out by resetting the shared active user to a fresh User and
        /// broadcasting the change to listeners.
        /// </summary>
        public void ExecuteLogout()
        {
            HttpDataService.ActiveUser = new User();
            // ReceiveLogoutMessage in this class listens for this message; the following User
            // message notifies any other subscriber that the user changed.
            MessengerInstance.Send(new LogoutMessage());
            MessengerInstance.Send(new User());
            // The customer display is only told that the register is closed when its configured
            // handle does not contain the marker text; the call blocks until the device service
            // finishes.
            if (!HttpDataService.CurrentConfig.CustomerDisplayHandle.Contains("VORHANDEN"))
            {
                AsyncHelpers.RunSync(() => _deviceService.PrintToCustomerDisplayClosedAsync());

            }
        }

        public RelayCommand Printers => new RelayCommand(() =>
        {
        });
        /// <summary>
        /// Unlike the cached commands above, these properties create a new RelayCommand on every
        /// read.
        /// </summary>
        public RelayCommand ShowNewCustomer => new RelayCommand(() =>
        {
            ShowCustomerMenu = false;
            ShowFunctionsMenu = false;
            _navigationService.NavigateTo("AddCustomerDialog");
        });

        /// <summary>
        /// Closes both popup menus before opening the customer selection dialog.
        /// </summary>
        public RelayCommand ShowCustomerSelect => new RelayCommand(() =>
        {
            ShowCustomerMenu = false;
            ShowFunctionsMenu = false;
            // The customer list is reloaded with an empty search string only when a list already
            // exists.
            if (HttpDataService.Customers != null)
            {
                HttpDataService.Customers = new ObservableCollection<Customer>(HttpDataService.GetCustomers(string.Empty));
            }
            _navigationService.NavigateTo("CustomerSelectDialog");

        });

        /// <summary>
        /// Awaits the receipt refresh before navigating, so the lookup page opens with current
        /// data; the functions menu is closed first.
        /// </summary>
        public RelayCommand LookupReceipt => _lookupReceipt ?? (_lookupReceipt = new RelayCommand(async () =>
                                                     {
                                                         ShowFunctionsMenu = false;
                                                         await Lookup.RefreshReceipts();
                                                         _navigationService.NavigateTo("LookupReceipt");
                                                     }));

        /// <summary>
        /// Toolbar slot 5 uses this to open and close the functions menu popup.
        /// </summary>
        public RelayCommand DisplayFunctionsMenu => _displayFunctionsMenu ?? (_displayFunctionsMenu = new RelayCommand(() =>
                                                                                {
                                                                                    ShowFunctionsMenu = !ShowFunctionsMenu;
                                                                                }));

        /// <summary>
        /// Starts the Windows touch keyboard process; any failure to launch it is swallowed so the
        /// command never throws into the UI.
        /// </summary>
        public RelayCommand ShowOsk => _showOsk ?? (_showOsk = new RelayCommand(() =>
                                    {
                                        try
                                        {
                                            System.Diagnostics.Process.Start("tabtip.exe");
                                        }
                                        catch (Exception exception)
                                        {
                                            // ignored
                                        }
                                    }));

        /// <summary>
        /// Toggles between the office browser and normal operation. Access depends on index 8 of
        /// the active user's Settings; without it only a message box appears.
        /// </summary>
        public RelayCommand StartCommander => _startCommander ?? (_startCommander = new RelayCommand(() =>
                                           {
                                                if (HttpDataService.ActiveUser.Settings[8])
                                                {
                                                    // Being on either the office browser or the single
                                                    // drawer pull page counts as office mode, so this
                                                    // branch leaves office mode in both cases.
                                                    if (_navigationService.CurrentPageKey.Equals("OfficeBrowser") || _navigationService.CurrentPageKey.Equals("DrawerPullSingle"))
                                                    {
                                                        try
                                                        {
                                                            // The magnetic key listener is restarted on leaving
                                                            // office mode; the wrapper is null when magnetic
                                                            // keys are disabled in the configuration, and errors
                                                            // from the reader are swallowed.
                                                            if (MagneticWrapper != null)
                                                            {
                                                                MagneticWrapper.StartListener();
                                                            }

                                                        }
                                                        catch (Exception e)
                                                        {
                                                            
                                                        }
                                                        if (HttpDataService.CurrentConfig.UseOldLevelSelector)
                                                        {
                                                            _navigationService.NavigateTo("LevelGimped");
                                                        }
                                                        else
                                                        {
                                                            Level.UpdateDetailStatus();
                                                            _navigationService.NavigateTo("LevelsAndDetails");
                                                        }

                                                        // Back in normal mode: slot 0 (Logout) and slot 5
                                                        // (functions menu) reappear and slot 4 (this
                                                        // command) is hidden again.
                                                        ButtonsToolbarObjects[0].Visible = Visibility.Visible;
                                                        ButtonsToolbarObjects[5].Visible = Visibility.Visible;
                                                        ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;

                                                    }
                                                    else
                                                    {
                                                        // Entering office mode stops the key listener so a
                                                        // key event cannot log the user in or out while
                                                        // office pages are open.
                                                        try
                                                        {
                                                            if (MagneticWrapper != null)
                                                                MagneticWrapper.StopListener();
                                                        }
                                                        catch (Exception e)
                                                        {

                                                        }
                                                        _navigationService.NavigateTo("OfficeBrowser");
                                                        // Every toolbar slot is hidden, then slot 4 alone is
                                                        // shown again so this same command is the only way
                                                        // back.
                                                        foreach (var buttonsToolbarObject in ButtonsToolbarObjects)
                                                        {
                                                            buttonsToolbarObject.Visible = Visibility.Collapsed;
                                                        }

                                                        ButtonsToolbarObjects[4].Visible = Visibility.Visible;
                                                    }
                                                }
                                                else
                                                {
                                                    MessageBox.Show("Dieser Nutzer hat keine Berechtigungen um Office- Optionen zu nutzen");
                                                }
                                                // Runs in every branch, including the denied case,
                                                // so the functions menu always closes.
                                                ShowFunctionsMenu = false;
                                            }));

        /// <summary>
        /// Opens the single drawer pull page with the same permission check and toolbar layout as
        /// office mode; because that page key is checked in StartCommander, slot 4 then returns the
        /// user to normal operation.
        /// </summary>
        public RelayCommand DrawerPull => _drawerPull ?? (_drawerPull = new RelayCommand(() =>
                                      {
                                          ShowFunctionsMenu = false;
                                          if (HttpDataService.ActiveUser.Settings[8])
                                          {
                                              _navigationService.NavigateTo("DrawerPullSingle");
                                              foreach (var buttonsToolbarObject in ButtonsToolbarObjects)
                                              {
                                                  buttonsToolbarObject.Visible = Visibility.Collapsed;
                                              }

                                              ButtonsToolbarObjects[4].Visible = Visibility.Visible;
                                          }
                                          else
                                          {
                                              MessageBox.Show("Dieser Nutzer hat keine Berechtigungen um Office- Optionen zu nutzen");
                                          }
                                      }));

        /// <summary>
        /// The functions menu is closed only after the reprint call completes; if the device call
        /// throws, the menu stays open.
        /// </summary>
        public RelayCommand PrintLastReceipt => _printLastReceipt ?? (_printLastReceipt = new RelayCommand(async () =>
                                                {
                                                    await _deviceService.ReprintLastReceiptAsync();
                                                    ShowFunctionsMenu = false;
                                                }));
        public RelayCommand PrintLastReceiptWithBussiness => _printLastReceiptWithBusiness ?? (_printLastReceiptWithBusiness = new RelayCommand(async () =>
                                                {
                                                    await _deviceService.ReprintLastBusinessReceiptAsync();
                                                    ShowFunctionsMenu = false;
                                                }));

        public RelayCommand ShowUnpaidTables => new RelayCommand(() =>
        {
        });

        public RelayCommand OpenCashDrawer => new RelayCommand(async () =>
        {
            await _deviceService.OpenCashDrawerAsync();
        });

        /// <summary>
        /// Toggles the quick settings panel of whichever view model matches the page shown in the
        /// passed frame. The page is recognised by searching the text of Frame.Content.ToString();
        /// the three checks are independent ifs, so any page whose text matches none of them
        /// changes nothing.
        /// </summary>
        public RelayCommand<Frame> ShowUiSettings => new RelayCommand<Frame>(param =>
                                                                            {
                                                                                // Both level page variants map to the same
                                                                                // LevelViewModel, so either key toggles its quick
                                                                                // settings.
                                                                                if (param.Content.ToString().Contains("LevelGimped") || param.Content.ToString().Contains("LevelsAndDetails"))
                                                                                {
                                                                                    Level.QuickSettingsVisiblity = Level.QuickSettingsVisiblity == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                                                                                }

                                                                                if (param.Content.ToString().Contains("LevelDetailsSelect"))
                                                                                {
                                                                                    LevelDetail.QuickSettingsVisiblity = LevelDetail.QuickSettingsVisiblity == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                                                                                }

                                                                                if (param.Content.ToString().Contains("SalesMask"))
                                                                                {
                                                                                    SalesPage.QuickSettingsVisiblity = SalesPage.QuickSettingsVisiblity == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                                                                                }
                                                                            });

        /// <summary>
        /// Records a cash deposit in two dialog steps, an amount and then a comment; cancelling
        /// either dialog ends the command without saving. Users without CanManageCash get no
        /// feedback at all.
        /// </summary>
        public RelayCommand InputCash => new RelayCommand(async () =>
        {

            float enteredValue;

            if (!HttpDataService.ActiveUser.CanManageCash)
            {
                return;
            }
            ShowFunctionsMenu = false;
            // Repeats until the input parses as a non-negative float or the dialog is cancelled.
            // For example, a negative amount parses but then throws, which drops into the same
            // catch as a parse failure, shows the error dialog and asks again.
            while (true)
            {
                try
                {
                    // The on-screen keyboard is toggled before each prompt so the amount can be
                    // typed on a touch screen; failures here are ignored.
                    WinApiHelpers.ToggleOnScreenKeyboard();
                }
                catch (Exception e)
                {
                    
                }
                var price = await _dialogCoordinator.ShowInputAsync(this, "Einlage", "Betrag eingeben:", new MetroDialogSettings
                {
                    ColorScheme = MetroDialogColorScheme.Inverted,
                    NegativeButtonText = "Abbrechen"
                });
                try
                {
                    // ShowInputAsync returns null when the negative (cancel) button is pressed,
                    // which ends the command before anything is saved.
                    if (price == null)
                    {
                        return;
                    }
                    enteredValue = ParserUtility.GetFloatFromString(price);
                    if (enteredValue < 0)
                    {
                        throw new Exception();
                    }
                    break;
                }
                catch (Exception)
                {
                    await _dialogCoordinator.ShowMessageAsync(this, "Eingabe ungültig", "Bitte geben sie einen gültigen Wert größer 0 ein", MessageDialogStyle.Affirmative, new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
                }
            }
            string captionText;
            // A comment made only of whitespace is rejected and asked for again; null again means
            // cancel.
            while (true)
            {
                captionText = await _dialogCoordinator.ShowInputAsync(this, "Einlage", "Verwendunszweck/Kommenter eingeben:", new MetroDialogSettings
                {
                    ColorScheme = MetroDialogColorScheme.Inverted,
                    NegativeButtonText = "Abbrechen"
                });
                if (captionText == null)
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(captionText))
                {
                    break;
                }
                await _dialogCoordinator.ShowMessageAsync(this, "Eingabe ungültig", "Bitte geben sie einen gültigen Verwendungszweck/Kommentar ein", MessageDialogStyle.Affirmative, new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
            }

            // The amount is stored as entered (positive) with a deposit text prefix and the flag
            // pair true, false; OutputCash uses the reverse pair. A false result only produces a
            // message and nothing is retried.
            if (!await HttpDataService.InsertInputOutputAsync(enteredValue, "Einlage: " + captionText, true, false))
            {
                await _dialogCoordinator.ShowMessageAsync(
                    this,
                    "Fehlgeschlagen",
                    "Verbindungsaufbau zur Datenbank gescheitert, bitte starten Sie die Anwendung neu und versuchen Sie es erneut",
                    MessageDialogStyle.Affirmative,
                    new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
            }
        });

        /// <summary>
        /// Mirror of InputCash for a cash withdrawal: same permission check, amount loop, comment
        /// loop and cancel handling, but with different dialog titles and storage call.
        /// </summary>
        public RelayCommand OutputCash => new RelayCommand(async () =>
        {
            float enteredValue;

            if (!HttpDataService.ActiveUser.CanManageCash)
            {
                return;
            }
            ShowFunctionsMenu = false;
            while (true)
            {
                try
                {
                    WinApiHelpers.ToggleOnScreenKeyboard();
                }
                catch (Exception e)
                {
                    
                }
                var price = await _dialogCoordinator.ShowInputAsync(this, "Entname", "Betrag eingeben:", new MetroDialogSettings
                {
                    ColorScheme = MetroDialogColorScheme.Inverted,
                    NegativeButtonText = "Abbrechen"
                });
                try
                {
                    if (price == null)
                    {
                        return;
                    }
                    // Parse failures and negative values both land in the catch below and repeat
                    // the prompt, so enteredValue is at least zero once the loop ends.
                    enteredValue = ParserUtility.GetFloatFromString(price);
                    if(enteredValue < 0)
                    {
                        throw new Exception();
                    }
                    break;
                }
                catch (Exception)
                {
                    await _dialogCoordinator.ShowMessageAsync(this, "Eingabe ungültig", "Bitte geben sie einen gültigen Wert größer 0 ein", MessageDialogStyle.Affirmative, new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
                }
            }
            string captionText;
            while (true)
            {
                 captionText = await _dialogCoordinator.ShowInputAsync(this, "Entname", "Verwendunszweck/Kommenter eingeben:", new MetroDialogSettings
                {
                    ColorScheme = MetroDialogColorScheme.Inverted,
                    NegativeButtonText = "Abbrechen"
                });
                if (captionText == null)
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(captionText))
                {
                    break;
                }
                await _dialogCoordinator.ShowMessageAsync(this, "Eingabe ungültig", "Bitte geben sie einen gültigen Verwendungszweck/Kommentar ein", MessageDialogStyle.Affirmative, new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
            }

            // The withdrawal is saved as a negated amount: entering 20 stores -20, with the
            // withdrawal text prefix and the flags false, true.
            if (!await HttpDataService.InsertInputOutputAsync(0-enteredValue, "Entname: " + captionText, false, true))
            {
                await _dialogCoordinator.ShowMessageAsync(
                    this,
                    "Fehlgeschlagen",
                    "Verbindungsaufbau zur Datenbank gescheitert, bitte starten Sie die Anwendung neu und versuchen Sie es erneut",
                    MessageDialogStyle.Affirmative,
                    new MetroDialogSettings { ColorScheme = MetroDialogColorScheme.Inverted });
            }
        });
        

        /// <summary>
        /// Prints the report for the session id held by the data service, not the SessionId
        /// property of this class.
        /// </summary>
        public RelayCommand PrintXpart => new RelayCommand(async () =>
        {
            await _deviceService.PrintUserReportAsync(HttpDataService.SessionId);
        });
        #endregion
        
        public IHttpDataService HttpDataService { get; set; }

        /// <summary>
        /// Sets up the shell in a fixed order: ensures the settings folder exists, starts the local
        /// server, stores services, loads dynamic controls, registers message handlers and sub view
        /// models, prepares magnetic keys and finally opens the login page.
        /// </summary>
        public MainViewModel(IDataService dataService, IFrameNavigationService navigationService, IDialogCoordinator dialogCoordinator, IHttpDataService httpDataService, IDeviceService deviceService)
        {
            // The settings folder lives under the user's documents folder and is created if
            // missing; CreateDirectory does nothing when the folder already exists.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\");
            }
            ApplicationStartupHelpers.StartServer();

            HttpDataService = httpDataService;

            _deviceService = deviceService;

            _navigationService = navigationService;

            var tempConfig = HttpDataService.CurrentConfig;
            SoftwareEdition = tempConfig.SoftwareEdition;
            // The callback receives the dynamic controls for the current software edition and
            // fills the toolbar and both status panels; the error argument is not checked.
            dataService.GetDynamicControls(new Action<DynamicControls, Exception>((controls, error) =>
            {
                // The menu button collection is expected to have at least six entries, because
                // slots 0 through 5 are each given a command below.
                ButtonsToolbarObjects = controls.MenuButtons;
                ButtonsToolbarObjects[0].Command = Logout;
                ButtonsToolbarObjects[1].Command = BackToLevel;
                ButtonsToolbarObjects[2].Command = tempConfig.SoftwareEdition.Equals("Hand01") ? null : BackToLevelDetails;
                ButtonsToolbarObjects[2].Command = BackToLevelDetails;
                ButtonsToolbarObjects[3].Command = Printers;
                ButtonsToolbarObjects[4].Command = StartCommander;
                ButtonsToolbarObjects[5].Command = DisplayFunctionsMenu;
                // The status panels are assigned before the timer starts, so the first tick
                // already finds element 0 of PathStatusPanel.
                PathStatusPanel = controls.StatusPanel;
                StatusPanel = controls.CaptionsPanel;
                // Slot 3 (Printers) is hidden from the start.
                ButtonsToolbarObjects[3].Visible = Visibility.Collapsed;
                ClockTimer.Elapsed += ClockTimer_Elapsed;
                ClockTimer.Start();
            }), SoftwareEdition);

            _dialogCoordinator = dialogCoordinator;
            // Handlers are registered on the default messenger, which is also what
            // MessengerInstance uses unless another messenger is supplied, so the sends in this
            // class reach these handlers. Registration is by exact type, which is why
            // BackToLevelDetails sends a List<LevelDetail>.
            Messenger.Default.Register<List<LevelDetail>>(this, ReceiveLevelSelectMessage);
            Messenger.Default.Register<LevelDetail>(this, NavigateToSalesPage);
            Messenger.Default.Register<LogoutMessage>(this, action => ReceiveLogoutMessage(action));
            Messenger.Default.Register<LoginMessage>(this, ReceiveLoginMessage);

            // These registrations must happen before any lazy view model property such as Level or
            // SalesPage is read.
            SimpleIoc.Default.Register<LevelViewModel>();
            SimpleIoc.Default.Register<LevelDetailsViewModel>();
            SimpleIoc.Default.Register<SalesPageViewModel>();
            SimpleIoc.Default.Register<AddCustomerViewModel>();
            SimpleIoc.Default.Register<CustomerSelectViewModel>();
            SimpleIoc.Default.Register<LookupReceiptViewModel>();
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<UnpaidDetailsViewModel>();
            SimpleIoc.Default.Register<CriticalStockWarningVm>();

            // Hooked so the customer display is switched to its closed state when the application
            // exits.
            Application.Current.Exit += Current_Exit;

            // Must run on the UI thread before the magnetic key handlers call
            // CheckBeginInvokeOnUI, because it captures the dispatcher they marshal onto.
            DispatcherHelper.Initialize();

            // The key reader is only created when the configuration enables it; if construction
            // throws, MagneticWrapper stays null and the null checks in StartCommander skip the
            // listener calls.
            if (tempConfig.UseMagneticKey)
            {
                try
                {
                    MagneticWrapper = new MageneticKeyWrapper();
                    MagneticWrapper.Connected += MagneticWrapper_Connected;
                    MagneticWrapper.Disconneted += MagneticWrapper_Disconnected;
                }
                catch (Exception e)
                {

                }
            }
            // Navigation to the login page is the last step, after commands, handlers and view
            // models are ready.
            _navigationService.NavigateTo("LoginPage");
        }

        /// <summary>
        /// Static, so the key reader is shared by every instance of this class rather than owned by
        /// one.
        /// </summary>
        static MageneticKeyWrapper MagneticWrapper { get; set; }
        /// <summary>
        /// Removing the key logs the user out. The work is marshalled onto the UI thread because
        /// the reader raises its events from its own context.
        /// </summary>
        void MagneticWrapper_Disconnected(object sender, EventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // An Id of 0 marks the empty User set by ExecuteLogout, so a key removal with
                // nobody logged in does nothing.
                if (HttpDataService.ActiveUser.Id != 0)
                {
                    // Open billing is accepted first and the saldo is sent only on a sales page,
                    // so pending work is completed before the user is reset.
                    if (SalesPage.ShowBilling)
                    {
                        SalesPage.Billing.ExecuteAcceptExternal();
                    }
                    if (_navigationService.CurrentPageKey.Contains("Sales"))
                    {
                        SalesPage.ExecuteSendSaldo();
                    }


                    ExecuteLogout();
                }
            });
        }

        /// <summary>
        /// Inserting a key logs in with its key code: the code becomes the login password and the
        /// lock login check runs on the UI thread. The event arguments are expected to be
        /// MagneticLockEventArgs.
        /// </summary>
        void MagneticWrapper_Connected(object sender, EventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {

                var newValue = (e as MagneticLockEventArgs).KeyCode;
                Login.Pass = newValue;

                Login.ExecuteCheckLockLogin();
            });
        }


        /// <summary>
        /// Sends the closed state to the customer display while the application exits; any
        /// exception is swallowed so shutdown is not interrupted.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                AsyncHelpers.RunSync(() => _deviceService.PrintToCustomerDisplayClosedAsync());

            }
            catch (Exception exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Shows a non-cancelable progress dialog after a background network error. Each pass of
        /// the loop updates the message and tries to close the dialog; the first close that
        /// succeeds returns and the user stays logged in.
        /// </summary>
        public async void OnNetworkDisconnect(Exception networkException)
        {
            // Display some message when asynchronous network error was caught.
            var settings = new MetroDialogSettings()
            {
                NegativeButtonText = "Close now",
                AnimateShow = false,
                AnimateHide = false
            };

            var controller = await _dialogCoordinator.ShowProgressAsync(this,
            "Netzwerkverbidnung getrennt",
                "Die Netzwerkverbindung wurde unterbrochen, bitte pruefen Sie gegebenenfalls ihr WLAN-Netzwerk, das Programm versucht sich neu zu verbinden " + ":", false,
                settings);
            controller.SetIndeterminate();
            controller.SetCancelable(false);
            for (var i = 0; i < 5; i++)
            {
                var progressPercent = i / 100 * 20;
                controller.SetProgress(progressPercent);
                try
                {
                    controller.SetMessage(
                                    "Die Netzwerkverbindung wurde unterbrochen, bitte pruefen Sie gegebenenfalls ihr WLAN-Netzwerk, das Programm versucht sich neu zu verbinden" +
                                       ": " + i + "/5");

                    // When closing throws, the loop waits one second without blocking the thread
                    // and tries again, up to five passes.
                    await controller.CloseAsync();
                }
                catch (Exception connectionException)
                {
                    await Task.Delay(1000);
                    continue;
                }

                return;

            }
            // Reached only if all five close attempts threw; the dialog is closed once more and
            // the user is logged out.
            await controller.CloseAsync();

            ExecuteLogout();


        }
        /// <summary>
        /// Awaitable variant that reports the outcome: true as soon as one close succeeds, false
        /// after five failed passes.
        /// </summary>
        public async Task<bool> Network_Disconnected(Exception networkEx)
        {
            var controller = await _dialogCoordinator.ShowProgressAsync(this, "Netzwerkverbidnung getrennt", "Die Netzwerkverbindung wurde unterbrochen, bitte pruefen Sie gegebenenfalls ihr WLAN-Netzwerk, das Programm versucht sich neu zu verbinden", false);
            controller.SetIndeterminate();
            for (var i = 0; i < 5; i++)
            {
                // Progress is set to 0, 20, 40, 60 and 80 on the five passes.
                controller.SetProgress(i * 20);
                try
                {
                    await controller.CloseAsync();
                    return true;
                }
                catch (Exception connectException)
                {
                    // Unlike OnNetworkDisconnect, this wait blocks the current thread for one
                    // second between attempts.
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
            }
            await controller.CloseAsync();
            return false;
        }
        #region Messanger Receive Methods

        /// <summary>
        /// Handles the level-detail list sent by BackToLevelDetails. It fills the details page with
        /// only the entries the active user may use, in SortId order, and switches the toolbar to
        /// show BackToLevel and hide the office command.
        /// </summary>
        private void ReceiveLevelSelectMessage(IReadOnlyList<LevelDetail> selectLevel)
        {
            if (selectLevel == null)
            {
                _navigationService.NavigateTo("Level");

            }
            if (selectLevel != null)
            {

                // Sorting happens before filtering, so the remaining entries keep SortId order; an
                // empty result still navigates to the details page.
                LevelDetail.SetDetailsList(new ObservableCollection<LevelDetail>(selectLevel.OrderBy(x => x.SortId)
                    .Where(x => x.IsUserLevelDetail(HttpDataService.ActiveUser.Id))));
            }

            _navigationService.NavigateTo("LevelDetails");
            ButtonsToolbarObjects[1].Visible = Visibility.Visible;
            ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
        }
        /// <summary>
        /// Runs when a single LevelDetail is sent on the messenger. RefreshOrderItemsAsync is
        /// started but not awaited, so navigation goes ahead while items load.
        /// </summary>
        private void NavigateToSalesPage(LevelDetail selectLevelDetail)
        {
            SalesPage.RefreshOrderItemsAsync();
            // Layout 0 selects the standard sales page; any other value selects the alternate
            // page.
            if (HttpDataService.CurrentConfig.SalesPageLayout == 0)
            {
                _navigationService.NavigateTo("SalesPage");
            }
            else
            {
                _navigationService.NavigateTo("SalesPageAlternate");
            }
            ButtonsToolbarObjects[4].Visible = Visibility.Collapsed;
            ButtonsToolbarObjects[1].Visible = Visibility.Visible;
            // Slot 2 (BackToLevelDetails) is hidden when the edition name contains the given text
            // in any letter case, because ToLower is applied first.
            ButtonsToolbarObjects[2].Visible = SoftwareEdition.ToLower().Contains("handel") ? Visibility.Collapsed : Visibility.Visible;
            LevelDetail.EnableInput = true;

            // The customer selection dialog opens automatically only if the active level asks for
            // it and the same edition check does not match.
            if (HttpDataService.ActiveLevel.RunCustomerSelect)
            {
                if (!SoftwareEdition.ToLower().Contains("handel"))
                {
                    _navigationService.NavigateTo("CustomerSelectDialog");
                }
            }

        }

        /// <summary>
        /// Only the first handler to see a message acts on it, because Handled is set on the shared
        /// message object. A payload Id of 0 returns to the login page and hides the menu strip.
        /// </summary>
        private object ReceiveLogoutMessage(LogoutMessage message)
        {
            if (message.Handled)
            {
                return null;
            }

            if (message.Payload.Id == 0)
            {
                _navigationService.NavigateTo("LoginPage");
                MenuStripVisible = false;
            }
            message.Handled = true;
            return null;
        }
        /// <summary>
        /// A null message throws; otherwise the message is only marked as handled so later
        /// receivers skip it.
        /// </summary>
        private void ReceiveLoginMessage(LoginMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (message.Handled)
            {
                return;
            }

            var id = message.Payload.Id;
            message.Handled = true;
        }

        /// <summary>
        /// Hides the dialog kept in FiscalCardDisconnectedDialog through the dialog coordinator for
        /// this view model.
        /// </summary>
        private async Task ReceiveInsikaConnected()
        {
            await _dialogCoordinator.HideMetroDialogAsync(this, FiscalCardDisconnectedDialog);
        }

        #endregion
    }
}
