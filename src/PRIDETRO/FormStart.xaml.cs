/*
 * Start-up splash screen. Once loaded, it runs VérifierConfig on a separate thread, which reads
 * config.ini, sets the host details in OptimaEEContext, checks folders and paces status messages
 * with sleeps. Each UI step goes through Dispatcher.BeginInvoke to LancerApplication, which runs
 * on the UI thread and either writes a status line, opens the login form, opens the host editor
 * with a message, or closes the window. Errors while reading the file or checking the host open
 * the host editor. A missing file or a missing host key closes the window after a two-second
 * message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.IO;
using System.Net;
using OPTIMA_EE;

namespace PRIDETRO
{
    /// <summary>
    /// Logique d'interaction pour FormStart.xaml
    /// </summary>
    public partial class FormStart : Window
    {
        /// <summary>
        /// The action is one of "formMain", "formEditHost", "close" or "write", and any other
        /// string is ignored.
        /// </summary>
        private delegate void LancerApplicationHandler(String action, String message);
        private LancerApplicationHandler lancerApplicationHandler;
        /// <summary>
        /// Filled and read only by the worker thread.
        /// </summary>
        Dictionary<string, string> Config;

        public FormStart()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler must exist before the thread starts, because every step the worker
                // posts goes through it.
                lancerApplicationHandler = new LancerApplicationHandler(LancerApplication);
                // A new Thread is a foreground thread by default, so the process stays alive until
                // VérifierConfig returns.
                Thread thread = new Thread(new ThreadStart(VérifierConfig));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Reached only through the dispatcher, so it runs on the UI thread that owns the window
        /// and its labels.
        /// </summary>
        private void LancerApplication(String action, String message)
        {
            try
            {
                switch (action)
                {
                    // Despite the action name, this opens FormLogin.
                    case "formMain":
                        FormLogin form = new FormLogin();
                        form.Show();
                        this.Close();
                        break;
                    case "formEditHost":
                        FormEditHost carte = new FormEditHost(message);
                        carte.Show();
                        this.Close();
                        break;
                    case "close":
                        this.Close();
                        break;
                    case "write":
                        labelLoading.Content = message;
                        break;
                }
            }
            catch (Exception ex)
            {
                // If opening a form or closing fails, the error text is shown and the host editor
                // is queued with that message.
                labelLoading.Content = ex.Message;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lancerApplicationHandler("formEditHost", ex.Message);
                }));
            }
        }

        private void VérifierConfig()
        {
            try
            {
                // The path is plain string concatenation, so StrCommonApplicationData must end
                // with a separator.
                if (File.Exists(Tools.StrCommonApplicationData + "config.ini"))
                {
                    // The sleeps block only this worker thread and pace the status lines; a full
                    // run waits about 3.5 to 4 seconds on top of the host check.
                    Thread.Sleep(1000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lancerApplicationHandler("write", "Loading configuration file...");
                    }));
                    Thread.Sleep(500);
                    //Lecture du fichier config.ini
                    try
                    {
                        // Lines starting with "[" are section headers and are skipped, and so are
                        // lines without "=". A key seen twice makes Add throw, and the host editor
                        // opens.
                        string[] configValue = File.ReadAllLines(Tools.StrCommonApplicationData + "config.ini");
                        // Keys are neither trimmed nor case-folded. A line "host = srv" stores the
                        // key "host ", so the host check below fails.
                        Config = new Dictionary<String, String>();
                        foreach (String value in configValue)
                        {
                            if (!value.StartsWith("[") && value.Contains("="))
                            {
                                // Split at the first "=" only, so in "k=a=b" the value is "a=b".
                                String[] configs = value.Split(new[] { '=' }, 2);
                                Config.Add(configs[0], configs[1]);
                            }
                        }
                        if (Config.ContainsKey("host"))
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lancerApplicationHandler("write", "Check host...");
                            }));
                            // InitializeHost runs before any context field is set, so if it
                            // throws, Host, HostName and Scheme are left as they were.
                            String scheme = OptimaEEContext.Api.InitializeHost(Config["host"]);
                            OptimaEEContext.Host = Config["host"];
                            // HostName is the text before the first colon; for example "srv:8080"
                            // gives "srv".
                            OptimaEEContext.HostName = Config["host"].Split(':')[0];
                            OptimaEEContext.Scheme = scheme;
                            Thread.Sleep(500);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lancerApplicationHandler("write", "Check folders...");
                            }));
                            Thread.Sleep(500);
                            // A missing folder from either check leads to creating only the
                            // fingerPrint folder. CreateDirectory does nothing for a folder that
                            // already exists.
                            if (!Directory.Exists(Tools.StrCommonApplicationData + "fingerPrint") ||
                                !Directory.Exists(Tools.ApplicationPath + "\\sagem"))
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    lancerApplicationHandler("write", "Creating missing directories...");
                                }));
                                Directory.CreateDirectory(Tools.StrCommonApplicationData + "fingerPrint");
                                Thread.Sleep(500);
                            }
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lancerApplicationHandler("write", "Launching application...");
                            }));
                            Thread.Sleep(1000);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Posted last, so it runs after every status line queued before
                                // it.
                                lancerApplicationHandler("formMain", "");
                            }));
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lancerApplicationHandler("write", "Configuration file contains error.");
                            }));
                            Thread.Sleep(2000);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lancerApplicationHandler("close", "");
                            }));
                        }

                    }
                    catch (WebException webEx)
                    {
                        // Each failure shows its message for a second, then opens the host editor
                        // with it. Read errors and a duplicate key come through the general catch
                        // below.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("write", webEx.Message + ".");
                        }));
                        Thread.Sleep(1000);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("formEditHost", webEx.Message + ".");
                        }));
                    }
                    catch (UriFormatException uriFormatException)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("write", uriFormatException.Message + ".");
                        }));
                        Thread.Sleep(1000);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("formEditHost", uriFormatException.Message + ".");
                        }));
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("write", ex.Message + ".");
                        }));
                        Thread.Sleep(1000);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lancerApplicationHandler("formEditHost", ex.Message + ".");
                        }));
                    }
                }
                else
                {
                    // Without config.ini the window shows the message for two seconds and closes.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lancerApplicationHandler("write", "Configuration file does not exist.");
                    }));
                    Thread.Sleep(2000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lancerApplicationHandler("close", "");
                    }));
                }

            }
            catch (Exception ex)
            {
                // Only errors outside the inner try reach this; they are logged, and the splash
                // stays open at its last status line.
                TraceErreur.TracerErreur(ex);
            }
        }
    }
}
