/*
 * Prepares the application's network connection at startup. It reads or creates connection.json,
 * and in server mode keeps checking until a PrisaLor process is running, launching one if needed.
 * GetSplashScreenPath then polls the server config for up to about ten seconds to pick a splash
 * image by software edition. It shuts the application down if no config arrives and runs a
 * synchronous database update for old versions. SetupServerConnection must run first, because it
 * fills App.NetworkConfig and the server URL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using CyriLix.HttpUtilities;
using CyriLix.Services;
using CyriLix.Utility;
using IxnoNo;
using Newtonsoft.Json;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Fenviza.Utilities;

public static class StartupHelpers
    {
        /// <summary>
        /// Always leaves App.NetworkConfig non-null. A missing file, or one that fails to
        /// deserialize, is replaced on disk with a default NetworkSetup.
        /// </summary>
        private static void ReadNetworkSetup()
        {
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "connection.json"))
            {
                try
                {
                    App.NetworkConfig =
                        JsonConvert.DeserializeObject<NetworkSetup>(
                            File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "connection.json"));
                }
                catch (Exception ex)
                {
                    App.NetworkConfig = new NetworkSetup();
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "connection.json", JsonConvert.SerializeObject(App.NetworkConfig));
                }
            }
            else
            {
                App.NetworkConfig = new NetworkSetup();
                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "connection.json", JsonConvert.SerializeObject(App.NetworkConfig));
            }

            // Only in client mode is the REST server URL taken from the configured host address.
            // Otherwise RestCommunication keeps its existing URL.
            if (App.NetworkConfig.ClientMode)
            {
                RestCommunication.ServerUrl = App.NetworkConfig.HostAddress;
            }   
        }

        public static string GetSplashScreenPath()
        {
            var result = "data/ressources/images/Soft-FENVIZA-NEU.jpg";
            // If server configuration is not loaded so far, try to load it 10 times                
            var i = 0;
            IxnoNo.Config config = null;
            // Tries up to 10 times with a one-second pause after each try, even a successful one,
            // so startup waits at least one second.
            while (config == null && i < 10)
            {
                config = HttpDataService.GetConfig();
                Thread.Sleep(1000);
                i++;
            }

            // If loading of configuration failed stop application                
            if (config == null)
            {
                // The caller gets null, and Shutdown has been requested on the application.
                MessageBox.Show("Hauptkasse unerreichbar, bitte prüfen Sie ihr Netzwerk");
                result = null;
                Application.Current.Shutdown();
            }
            else
            {
                try
                {
                    
                    // Each edition check is independent. Because the edition names are all
                    // different, at most one matches. An unknown edition keeps the default image.
                    if (config.SoftwareEdition.Equals("GastroL"))
                    {
                        
                        result = "data/ressources/images/FenviZa_LOGO_forSoft_Restaurant'L.jpg";
                    }
                    if (config.SoftwareEdition.Equals("GastroM"))
                    {
                      
                        result = "data/ressources/images/FenviZa_LOGO_forSoft_Restaurant'M.jpg";
                    }
                    if (config.SoftwareEdition.Equals("GastroS")) 
                    {
                     
                        result = "data/ressources/images/FenviZa_LOGO_forSoft_Restaurant'S.jpg";
                    }
                    if (config.SoftwareEdition.Equals("GastroExpress"))
                    {
                        
                        result = "data/ressources/images/EXPRESSLOGOGastroII.jpg";
                    }
                    if (config.SoftwareEdition.Equals("GastroZ")) 
                    {
                       
                        result = "data/ressources/images/FenviZa_LOGO_forPOSZONE.jpg";
                    }
                    if (config.SoftwareEdition.Equals("HandelM"))
                    {
                        
                        result = "data/ressources/images/Handel-Logo.jpg";
                    }
                    if (config.SoftwareEdition.Equals("GastroLe"))
                    {
                        
                        result = "data/ressources/images/FenviZa_LOGO_Restaurant2.png";
                    }
                   

                }
                catch (Exception e)
                {
                    // For example, a null SoftwareEdition makes Equals throw
                    // NullReferenceException, and the default image is used instead.
                    result = "data/ressources/images/Soft-FENVIZA-NEU.jpg";
                }

                // A config with a DatabaseVersion below 1.5, such as 1.4, triggers a blocking
                // database update before the path is returned.
                if (config.DatabaseVersion < 1.5)
                {
                    _ = AsyncHelpers.RunSync(HttpDataService.UpdateDatabaseStatic);
                }
            }

            return result;
        }
        
        /// <summary>
        /// In client mode the loop is skipped entirely. Otherwise it repeats until a process whose
        /// name contains PrisaLor is found, starting one after each scan that finds none.
        /// </summary>
        public static void SetupServerConnection()
        {
            ReadNetworkSetup();

            // Server reachable?           
            var probablyNoServer = false;
            while (!probablyNoServer && !App.NetworkConfig.ClientMode)
            {
                var localprocess = new List<Process>();

                var processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    // The match is a substring check, so any process name containing PrisaLor
                    // counts.
                    if (process.ProcessName.Contains(@"PrisaLor") == false) continue;
                    localprocess.Add(process);
                    probablyNoServer = true;
                    break;
                }

                if (localprocess.Count > 0)
                {
                    if (App.NetworkConfig.ClientMode)
                    {
                        localprocess[0].Kill();
                    }
                }
                else if (!App.NetworkConfig.ClientMode &&!probablyNoServer)
                {
                   StartCommander();
                }
            }
        }

        private static void StartCommander()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = @"PrisaLor.exe",
                WindowStyle = ProcessWindowStyle.Hidden,
                Verb = "runas",
                RedirectStandardInput = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            var commander = new Process { StartInfo = startInfo };
            commander.Start();
            // Blocks until the started process reaches an idle input state, before the next scan
            // looks for it again.
            commander.WaitForInputIdle();
        }
    }
