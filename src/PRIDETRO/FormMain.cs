/*
 * Main badge-management window: it pages badges in from a badge service, shows the selected
 * badge's photo, names, enrolled fingers and card serial number, and drives three panels for
 * fingerprint enrolment, card encoding and card printing. Fingerprints are captured either
 * in-process by an enrolment component or by an external program whose output file is picked up
 * through a FileSystemWatcher. Encoding commands go to a USB encoder whose events arrive off the
 * UI thread and are marshalled through the Dispatcher into AfficherTexte, which also forwards them
 * to an open learning or id-change dialog. Handlers on several threads share badgeSelected,
 * badges, badgeEncoder, firstFingerPrint and fingerId. Window_Loaded must run before encoder,
 * disconnection and update events are handled, since it creates the delegates those paths call.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using OPTIMA_EE.Model;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Brushes = System.Windows.Media.Brushes;
using Encodeur = EncodeurUSB.Encodeur;
using Pagination = OPTIMA_EE.Model.Pagination;
using Application = System.Windows.Application;
using CommandeEncodage = EncodeurUSB.CommandeEncodage;
using System.Linq.Expressions;

namespace PRIDETRO
{
    /// <summary>
    /// Interaction logic for FormMain.xaml
    /// </summary>
    public partial class FormMain : Window
    {
        /// <summary>
        /// Delegate types for the callbacks that are posted to the UI thread with
        /// Dispatcher.BeginInvoke: encoder state text, server disconnection, card reads for a child
        /// dialog, and the update-in-progress overlay. Their instances are created in Window_Loaded
        /// and in the dialog menu handlers.
        /// </summary>
        private delegate void AffichageTexteHandler(string control, string texte, int busIndex);
        private delegate void DeconnexionHandler();
        private delegate void LectureCarteHandler(long numeroSerie);
        private delegate void UpdateInProgressHandler(bool isInProgress);

        /// <summary>
        /// USB encoder. Its events are subscribed in Window_Loaded before Demarrer starts it, and
        /// it is stopped with Arreter when the window closes or the user logs out. Its NumeroSerie
        /// is read when an encoding reports Fini.
        /// </summary>
        private Encodeur encodeur = new Encodeur();
        /// <summary>
        /// The print-model and badge services share the OptimaEEContext.Api connection, whose
        /// OnDeconnexionService event the constructor subscribes to. The upload service is built
        /// without that connection.
        /// </summary>
        private readonly OPTIMA_EE.Service.PrintModelService _printModelService = new OPTIMA_EE.Service.PrintModelService(OPTIMA_EE.OptimaEEContext.Api);
        private readonly OPTIMA_EE.Service.BadgeService _badgeService = new OPTIMA_EE.Service.BadgeService(OPTIMA_EE.OptimaEEContext.Api);
        private readonly OPTIMA_EE.Service.UploadService _uploadService = new OPTIMA_EE.Service.UploadService();

        /// <summary>
        /// Concatenation of every badge page fetched so far. It is null between a reset (GetBadges
        /// or the display menu items) and the next Refresh, and the same list object is handed to
        /// FormLearnBadges.
        /// </summary>
        private List<Badge> badges;
        private List<PrintModel> modeles;
        /// <summary>
        /// Set only by Deconnexion, so that FormMain_Closing skips the quit confirmation and goes
        /// straight to stopping the encoder and shutting down.
        /// </summary>
        private bool forceClosing = false;
        // Set once the window is closed; it ends the installation polling loop.
        private bool estFermée = false;
        /// <summary>
        /// Installed printers as SelectItem entries, where Value is the printer's index as text and
        /// Text is its name. Rebuilt by GetPrints on each GetBadges and bound to the printer combo
        /// in AfficherBadge.
        /// </summary>
        private List<SelectItem> imprimantes = new List<SelectItem>();
        private List<ChampInfo> champInfos = new List<ChampInfo>();
        /// <summary>
        /// Paging state sent to the badge service. Page is reset to 1 by reloads and searches and
        /// incremented by the Following button. SortBy is switched between name and badge number by
        /// the display menu items and by the DisplayBy setting.
        /// </summary>
        private Pagination pagination = new Pagination() { SortBy = new string[] { "nom", "prenom" }, RowsPerPage = 50 };
        /// <summary>
        /// Search text and page of the last fetch. They are read only by the early-return check in
        /// Refresh.
        /// </summary>
        private static string term = "";
        private static int page = 0;
        /// <summary>
        /// Held by Refresh from the service call until the list has been rebuilt.
        /// </summary>
        private Mutex mutexBadges = new Mutex();
        /// <summary>
        /// Watches last-write changes to Enrol.sag in the common-data fingerPrint folder.
        /// StartEnrol attaches the Changed handler that matches the capture it launches.
        /// </summary>
        private FileSystemWatcher fileWatcher;
        private Badge badgeSelected;
        /// <summary>
        /// Gate that lets one capture store at most one template. Each capture sets it to true
        /// before starting, and it is set to false once a template is taken, so further Changed
        /// events for the same file write are ignored.
        /// </summary>
        private bool firstFingerPrint = true;
        private int badgeSelectedIndex = 0;
        /// <summary>
        /// Holds up to two templates captured in the encoding panel for the Initialisation command.
        /// AfficherBadge replaces it each time a badge is displayed, so switching badges drops any
        /// captured templates.
        /// </summary>
        private Badge badgeEncoder = new Badge();
        private Utilisateur utilisateurConnecté;
        private FormLearnBadges formLearnBadges = null;
        /// <summary>
        /// Last encoder state as its numeric text, as passed to AfficherTexte with "etat". Given to
        /// the learning and id-change dialogs so they open showing the current state.
        /// </summary>
        private string etatEncodeur = "";
        private FormModifyBadge formModifyBadge = null;
        /// <summary>
        /// Active panel: 1 enrolment, 2 encoding, 3 print. Each panel button acts only when another
        /// panel is active.
        /// </summary>
        private int menu = 1;
        private InstallationInfo _installationModel;
        private System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
        /// <summary>
        /// Card renderer. Print and preview each replace it with a new instance before use.
        /// </summary>
        private PanelModel panelModele = new PanelModel();
        private OPTIMA_EE.FormModifyIdBadge formModifyIdBadge = null;


        /// <summary>
        /// Set to the open learning or id-change dialog's LireCarte while that dialog is shown, and
        /// cleared afterwards. Encodeur_onLectureCarte forwards card reads only while it is set.
        /// </summary>
        private LectureCarteHandler lectureCarteHandler;
        /// <summary>
        /// Finger number (1 to 10) of the capture in progress from the enrolment panel.
        /// fileWatcher_Changed reads it because the watcher event carries no such context.
        /// </summary>
        private int fingerId;
        /// <summary>
        /// Last clicked image in the encoding panel. Its Tag, "finger1" or "finger2", records which
        /// badgeEncoder slot its template went into, so that deleting clears the right slot.
        /// </summary>
        private Image buttonEncoderFinger;
        private AffichageTexteHandler affichageText;
        private DeconnexionHandler deconnexionServer;
        private UpdateInProgressHandler updateInProgress;

        public FormMain(Utilisateur utilisateurConnecté)
        {
            try
            {
                InitializeComponent();

                // Subscribed first, so that a server disconnection reported at any later point
                // reaches Deconnexion through deconnexionServer.
                OPTIMA_EE.OptimaEEContext.Api.OnDeconnexionService += Service_OnDeconnexionService;
                this.utilisateurConnecté = utilisateurConnecté;
                // The Tools menu is shown only to users whose ProfilId is 1.
                menuOutils.Visibility = utilisateurConnecté.ProfilId == 1 ? Visibility.Visible : Visibility.Collapsed;
                this.Closing += FormMain_Closing;
                // Closed sets the flag that the polling task checks once per loop, so the task
                // ends within about one sleep period after the window closes.
                this.Closed += (s, e) => estFermée = true;
                this.listBoxbadges.SelectionChanged += listBoxbadges_Selected;
                this.comboBoxActionEncodeur.SelectionChanged += comboBoxActionEncodeur_SelectedIndexChanged;
                // Read once. Its NombreEmpreinteMax bounds enrolment in finger_MouseUp, and its
                // CodeInstallation goes into every encoding command.
                _installationModel = new OPTIMA_EE.Service.InstallationService(OPTIMA_EE.OptimaEEContext.Api).GetModel();
                #region SurveilleurEmpreinte
                // Events are raised as soon as the path is set, but no Changed handler is attached
                // until StartEnrol launches the external capture program.
                fileWatcher = new FileSystemWatcher();
                fileWatcher.Path = Tools.StrCommonApplicationData + "fingerPrint\\";
                fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                fileWatcher.Filter = "Enrol.sag";
                fileWatcher.EnableRaisingEvents = true;
                #endregion
                // Without a non-empty "renames" setting, the id-change menu item is removed, so
                // menuItemModifierId_Click can only be reached when the setting exists.
                var renames = Tools.GetConfigByKey("renames");
                if (renames == null || renames == String.Empty) contextMenuBadges.Items.Remove(this.menuItemModifierId);

                // Background poll of the installation's update state, run on a thread-pool task.
                new Task(() =>
                {
                    try
                    {
                        // Previous poll's result. It makes the hide happen only on the transition
                        // out of an update. Example: polls true, true, false, false post show,
                        // show, hide, then nothing.
                        bool wasInUpdate = false;
                        while (!estFermée)
                        {
                            // Polls the installation state every 2 seconds on a worker thread until
                            // this window is closed; any exception ends it silently.
                            System.Threading.Thread.Sleep(2000);
                            // A new InstallationService is created on every iteration.
                            var installationInfo = new OPTIMA_EE.Service.InstallationService(OPTIMA_EE.OptimaEEContext.Api).GetModel();
                            if (installationInfo.IsUpdateProcess)
                            {
                                // Montrer la page
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // Posted with BeginInvoke so gridUpdate is touched only on the
                                    // UI thread. The delegate is assigned in Window_Loaded.
                                    updateInProgress(true);
                                }));
                            }
                            else
                            {
                                if (wasInUpdate)
                                {
                                    // Cacher la page
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        updateInProgress(false);
                                    }));
                                }
                            }
                            wasInUpdate = installationInfo.IsUpdateProcess;
                        }

                    }
                    catch { }
                }).Start();
            }
            catch (Exception ex)
            {
                // Constructor errors are only traced, so the window keeps whatever state had been
                // set up before the failure.
                TraceErreur.TracerErreur(ex);
            }
        }
         
        /// <summary>
        /// Shows the update overlay, or hides it while keeping its layout space (Hidden, not
        /// Collapsed). Errors are swallowed.
        /// </summary>
        void UpdateInProgress(bool isInProgress)
        {
            try
            {
               
                this.gridUpdate.Visibility = isInProgress ? Visibility.Visible : Visibility.Hidden;
            }
            catch { }
        }

        /// <summary>
        /// May be raised on any thread. Only a true argument acts, and it posts Deconnexion to the
        /// UI thread.
        /// </summary>
        void Service_OnDeconnexionService(bool isDeconnected)
        {
            try
            {
                if (isDeconnected)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        deconnexionServer();
                    }));
                }
            }
            catch { }
        }

        /// <summary>
        /// Closes child dialogs, drops the API token and sets forceClosing before Close, so
        /// FormMain_Closing stops the encoder and shuts down without asking. It then starts a new
        /// process from the application's own executable and shuts the current application down.
        /// </summary>
        void Deconnexion()
        {
            RefreshComposents();
            OPTIMA_EE.OptimaEEContext.Api.ResetAuthorizationToken();
            forceClosing = true;
            this.Close();
            System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// RefreshComposents
        /// </summary>
        private void RefreshComposents()
        {
            // Closes whichever child dialogs are open. Errors are rethrown unchanged, so a failure
            // stops Deconnexion before the token is reset.
            try
            {
                if (formModifyBadge != null) formModifyBadge.Close();
                if (formLearnBadges != null) formLearnBadges.Close();
                if (formModifyIdBadge != null) formModifyIdBadge.Close();
                formLearnBadges = null;
                formModifyBadge = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Closing the window ends the whole application. Unless forceClosing is set, the user is
        /// asked first: Yes stops the encoder and shuts down, and No cancels the close.
        /// MenuItemLogOut removes this handler first so its Close bypasses all of this.
        /// </summary>
        private void FormMain_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!forceClosing)
                {
                    var result = System.Windows.MessageBox.Show(messageVoulezVousQuitter.Content.ToString(), "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        e.Cancel = false;
                        encodeur.Arreter();
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = false;
                    encodeur.Arreter();
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Appends the executing assembly's version to the window title. Translate then
                // applies the language named in the "langue" setting.
                this.Title = Title + " - " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
                new Translate(this, Tools.GetConfigByKey("langue"));

                // Handlers and delegates are wired before encodeur.Demarrer, so the first encoder
                // events already find them in place.
                encodeur.onChangementEtat += encodeur_onChangementEtat;
                encodeur.onChangementEtatEncodage += encodeur_onChangementEtatEncodage;
                encodeur.onChangementProgressionEncodage += encodeur_onChangementProgressionEncodage;
                encodeur.onEcritureCarte += encodeur_onEcritureCarte;
                encodeur.onLectureCarte += Encodeur_onLectureCarte;
                this.affichageText = new AffichageTexteHandler(this.AfficherTexte);
                this.deconnexionServer = new DeconnexionHandler(this.Deconnexion);
                this.updateInProgress = new UpdateInProgressHandler(this.UpdateInProgress);
                // Shows the encoder state whose value is 0 before the encoder is started.
                this.AfficherTexte("etat", "0", 0);
                encodeur.Demarrer();
                var displayBy = Tools.GetConfigByKey("DisplayBy");
                // Only the exact value "numeroBadge" sorts by badge number. Any other value, or
                // none, sorts by name then first name.
                if (!String.IsNullOrEmpty(displayBy) && displayBy.Equals("numeroBadge")) pagination.SortBy = new string[] { "numeroBadge" }; else pagination.SortBy = new string[] { "nom", "prenom" };
                this.GetBadges();
                AppliquerDroitsUtilisateur();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Raised by the encoder with a card's serial number. It is passed to the open dialog's
        /// reader through BeginInvoke only while a learning or id-change dialog and its handler are
        /// set, and dropped otherwise.
        /// </summary>
        private void Encodeur_onLectureCarte(long numeroSerie)
        {
            if ((formLearnBadges != null || (formModifyIdBadge != null)) && lectureCarteHandler != null)
            {
                this.Dispatcher.BeginInvoke(lectureCarteHandler, numeroSerie);
            }
        }

        /// <summary>
        /// Encoder callback made before a card is written. Its result goes back to the encoder:
        /// false when a serial-number conflict is declined, for unknown command types, or on any
        /// error. Label text is fetched with Dispatcher.Invoke because this runs off the UI thread,
        /// while the message boxes are shown from the calling thread.
        /// </summary>
        private bool encodeur_onEcritureCarte(long numeroSerie, CommandeEncodage.TypeCommande typeCommande)
        {
            try
            {
                switch (typeCommande)
                {
                    case CommandeEncodage.TypeCommande.DesaffecterBadge:
                        // Unassigning is refused when the card's serial number belongs to a loaded
                        // badge other than the selected one. Only pages already fetched into
                        // badges are checked.
                        if (badges.Any(b => b.BadgeNumber != badgeSelected.BadgeNumber && b.SerialNumber == numeroSerie))
                        {
                            string message = "";
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                message = labelEcraser.Content.ToString();
                            }));

                            System.Windows.MessageBox.Show(message, "Error");
                            return false;
                        }
                        else
                        {
                            // The serial number is cleared on the server and on the selected badge
                            // object, and the displayed value is emptied on the UI thread.
                            _badgeService.UpdateNumeroSerieBadge(badgeSelected.BadgeNumber, 0, false);
                            badgeSelected.SerialNumber = 0;
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                labelValeurNumeroSerie.Content = "";
                            }));

                            return true;
                        }
                    case CommandeEncodage.TypeCommande.Encoder:
                    case CommandeEncodage.TypeCommande.Initialisation:
                    case CommandeEncodage.TypeCommande.RafraichirHolodata:
                        // The card's serial number is already on a loaded badge, possibly the
                        // selected one. Yes detaches it from that badge and allows the write, and
                        // No refuses it. A serial found on no loaded badge is allowed without
                        // asking.
                        if (badges.Any(b => b.SerialNumber == numeroSerie))
                        {
                            string message = "";
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                message = labelBadgeDejaAffecte.Content.ToString();
                            }));
                            if (System.Windows.MessageBox.Show(message, "Error", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                // SingleOrDefault throws if two loaded badges share the serial
                                // number. The outer catch then traces the error and refuses the
                                // write.
                                var badge = badges.SingleOrDefault(b => b.SerialNumber == numeroSerie);
                                if (badge != null)
                                {
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                    delegate
                                    {
                                        labelValeurNumeroSerie.Content = "";
                                        // The local object is changed inside the UI dispatch,
                                        // while the server update runs afterwards on the calling
                                        // thread.
                                        badge.SerialNumber = 0;
                                    }));
                                    _badgeService.UpdateNumeroSerieBadge(badge.BadgeNumber, 0, false);

                                }
                                return true;
                            }
                            return false;
                        }
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
                return false;
            }
        }

        /// <summary>
        /// Full reload: wait cursor on, back to page 1, the list emptied so old rows vanish at
        /// once, then print models, printers and field infos are refetched before Refresh(false).
        /// The non-search call means the skip check in Refresh never applies, and the cursor is
        /// restored in finally.
        /// </summary>
        private void GetBadges()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                pagination.Page = 1;
                badges = null;
                listBoxbadges.ItemsSource = badges;
                listBoxbadges.Items.Refresh();
                modeles = _printModelService.GetModeles();
                imprimantes = GetPrints();
                champInfos = _badgeService.GetChampInfos();
                Refresh(false);
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Fetches pagination.Page from the service. Page 1 replaces badges, and later pages are
        /// appended. The previously selected badge is then reselected by BadgeNumber if it is still
        /// loaded; otherwise the first row is selected and displayed. The finally block releases
        /// the mutex, re-enables Following and syncs the two display checkboxes with SortBy[0].
        /// </summary>
        private void Refresh(bool isSearch)
        {
            // Skips a search when the same non-empty search text and the same page were
            // already fetched. Both fields are static, so the check also covers other
            // instances of this window in the process. On the first load (term "" and page 0)
            // the fetch always runs.
            if (isSearch && term != "" && term == this.textBoxSearch.Text && page != 0 && page == pagination.Page) return;
            try
            {
                // A Mutex is owned per thread and can be re-entered by its owner, so it excludes
                // other threads but not re-entry from the UI thread itself.
                this.mutexBadges.WaitOne();
                // The search text and page are recorded before the fetch, so a later identical
                // search is skipped even if this fetch throws.
                term = textBoxSearch.Text;
                page = pagination.Page;
                buttonFollowing.IsEnabled = false;
                var result = _badgeService.GetBadges(pagination);
                // Example with 50 rows per page and PageCount 3: page 2 takes badges from 50 to
                // 100 rows and leaves Following visible, and page 3 hides it.
                if (pagination.Page > 1)
                    badges.AddRange(result.Result.ToList());
                else
                    badges = result.Result.ToList();

                Badge badgeToSelect = null;
                // The service returns new objects, so the old selection is matched by BadgeNumber
                // rather than by reference.
                if (badgeSelected != null && badges != null && badges.Any(x => x.BadgeNumber == badgeSelected.BadgeNumber))
                {
                    badgeToSelect = badges.SingleOrDefault(x => x.BadgeNumber == badgeSelected.BadgeNumber);
                }
                buttonFollowing.Visibility = (pagination.Page < result.PageCount) ? Visibility.Visible : Visibility.Hidden;
                listBoxbadges.ItemsSource = badges;
                listBoxbadges.Items.Refresh();
                if (badgeToSelect != null)
                {
                    listBoxbadges.SelectedItem = badgeToSelect;
                    badgeSelected = badgeToSelect;
                    listBoxbadges.SelectedIndex = badges.IndexOf(badgeToSelect);
                }
                else
                {
                    // AfficherBadge is called directly because setting SelectedIndex to the value
                    // it already has raises no SelectionChanged.
                    listBoxbadges.SelectedIndex = 0;
                    listBoxbadges_Selected(null, null);
                }
                // Focus moves to the list only for non-search refreshes, so typing in the search
                // box keeps its focus.
                if (!isSearch) listBoxbadges.Focus();
                // The list keeps a 20-unit bottom margin while more pages remain, and none on the
                // last page.
                listBoxbadges.Margin = new Thickness(0, 50, 0, pagination.Page < result.PageCount ? 20 : 0);
            }
            finally
            {
                this.mutexBadges.ReleaseMutex();
                this.buttonFollowing.IsEnabled = true;
                // Whichever path ends the refresh, the checkboxes show badge-number order when
                // SortBy starts with "numeroBadge" and name order otherwise.
                if (pagination != null && pagination.SortBy != null && pagination.SortBy[0].Equals("numeroBadge"))
                {
                    DisplayNameChecked.IsChecked = false;
                    DisplayNumberChecked.IsChecked = true;
                }
                else
                {
                    DisplayNameChecked.IsChecked = true;
                    DisplayNumberChecked.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// One entry per installed printer, with Value set to its index as text and Text to its
        /// name. Any error returns the entries gathered so far.
        /// </summary>
        private List<SelectItem> GetPrints()
        {
            var list = new List<SelectItem>();
            try
            {
                for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; i++)
                {
                    list.Add(new SelectItem { Value = i.ToString(), Text = System.Drawing.Printing.PrinterSettings.InstalledPrinters[i] });
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Appliquer les prévilleges à l'utilisateur
        /// </summary>
        private void AppliquerDroitsUtilisateur()
        {
            // The four badge-editing menu items are enabled only when the user has modification
            // rights.
            this.menuItemAddBadges.IsEnabled = this.menuItemModifier.IsEnabled = this.menuItemSupprimer.IsEnabled = this.menuItemLearningBadges.IsEnabled = utilisateurConnecté.ADroitModification;
        }

        /// <summary>
        /// Refresh de badges
        /// </summary>
        /// <param name="badge">badge à refresh</param>
        private void UpdateBadge(Badge badge)
        {
            // Only the passed badge's number is used. The fresh server copy supplies the two
            // fingerprint fields, which are copied into the list's currently selected item (not
            // the passed object) before the display is rebuilt.
            try
            {
                badge = _badgeService.GetBadgeByNumero(badge.BadgeNumber);
                var badgeRefresh = (Badge)listBoxbadges.SelectedItem;
                badgeRefresh.FingerPrint1 = badge.FingerPrint1;
                badgeRefresh.FingerPrint2 = badge.FingerPrint2;
                AfficherBadge();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Every text change runs a search. FiltrerListe resets to page 1 and sets Term, and
        /// Refresh(true) skips the call when the text and page match the last fetch.
        /// </summary>
        private void textBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            FiltrerListe();
        }

        private void FiltrerListe()
        {
            try
            {
                pagination.Page = 1;
                pagination.Term = textBoxSearch.Text;
                Refresh(true);
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Evenement de selection l'item dans la liste des badges
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxbadges_Selected(object sender, RoutedEventArgs e)
        {
            // Also called directly, with null arguments, by Refresh and AfficherTexte to redisplay
            // the selected badge.
            AfficherBadge();
        }

        /// <summary>
        /// Afficher badge
        /// </summary>
        private void AfficherBadge()
        {
            // Takes the list's selection into badgeSelected and returns early when nothing is
            // selected. A photo that fails to load is replaced through imageBadge_ImageFailed.
            try
            {
                badgeSelected = (Badge)listBoxbadges.SelectedItem;
                if (badgeSelected == null && listBoxbadges.Items.Count == 0) return;
                if (listBoxbadges.SelectedIndex != -1)
                {
                    badgeSelectedIndex = listBoxbadges.SelectedIndex;
                    badgeSelected = (Badge)listBoxbadges.SelectedItem;
                }
                if (badgeSelected == null) return;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.Default;
                image.UriSource = new Uri(badgeSelected.Picture);
                image.EndInit();

                this.imageBadge.Source = image;
                this.labelBadgeNumeroBadge.Content = badgeSelected.BadgeNumber;
                this.labelBadgeNom.Content = badgeSelected.Name;
                this.labelBadgePrenom.Content = badgeSelected.Surname;
                // Zero resets all ten finger images, and then each stored fingerprint marks its
                // finger.
                UpdateFinger(0);

                if (badgeSelected.FingerPrint1 != null) UpdateFinger((int)badgeSelected.FingerPrint1.Finger);
                if (badgeSelected.FingerPrint2 != null) UpdateFinger((int)badgeSelected.FingerPrint2.Finger);

                // A serial number of 0 means no card is assigned, so the label is hidden.
                if (badgeSelected.SerialNumber != 0)
                {
                    labelNumeroSerie.Visibility = Visibility.Visible;
                    labelValeurNumeroSerie.Content = badgeSelected.SerialNumber.ToString();
                }
                else
                {
                    labelNumeroSerie.Visibility = Visibility.Hidden;
                    labelValeurNumeroSerie.Content = "";
                }

                // A fresh encoding badge drops templates captured for the previously shown badge
                // and clears the last clicked finger image's slot tag.
                badgeEncoder = new Badge
                {
                    BadgeNumber = badgeSelected.BadgeNumber,
                    Name = badgeSelected.Name,
                    FingerPrint1 = null,
                    FingerPrint2 = null
                };
                if (buttonEncoderFinger != null) buttonEncoderFinger.Tag = "";
                // In Initialisation mode (index 2), starting is disabled until a new template is
                // captured.
                if (comboBoxActionEncodeur.SelectedIndex == 2) buttonDemarrerEncodage.IsEnabled = false;

                // The ten encoding-panel finger images are reset because badgeEncoder now holds no
                // templates.
                this.fingerEncode1.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode2.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode3.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode4.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode5.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode6.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode7.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode8.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode9.Source = (ImageSource)Application.Current.Resources["default"];
                this.fingerEncode10.Source = (ImageSource)Application.Current.Resources["default"];

                // The printer and model combos are rebound on every display, and the model combo
                // is reset to its first entry.
                comboBoxImprimantes.ItemsSource = imprimantes;
                comboBoxImprimantes.DisplayMemberPath = "Text";
                comboBoxImprimantes.SelectedValuePath = "Value";
                var defaultPrint = PanelModel.getDefaultPrint();
                // A saved default printer that is no longer installed leaves no printer selected.
                if (defaultPrint != "")
                    comboBoxImprimantes.SelectedItem = imprimantes.SingleOrDefault(x => x.Text == defaultPrint);
                else
                    comboBoxImprimantes.SelectedIndex = 0;

                // Models are shown by Libelle and identified by ModeleId.
                comboBoxModeles.ItemsSource = modeles;
                comboBoxModeles.DisplayMemberPath = "Libelle";
                comboBoxModeles.SelectedValuePath = "ModeleId";
                comboBoxModeles.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Peermet de supprimer un badge
        /// </summary>
        private void SupprimerBadge()
        {
            //Badge
            var badge = listBoxbadges.SelectedItem as Badge;
            // The badge is deleted on the server by its number as text. On success it is removed
            // from the loaded list and the list is rebound without a refetch, so the pages already
            // loaded stay as they are.
            if (_badgeService.DeleteBadge(badge.BadgeNumber.ToString()))
            {
                badges.Remove(badge);
                listBoxbadges.ItemsSource = badges;
                listBoxbadges.Items.Refresh();
            }
            else
            {
                System.Windows.MessageBox.Show("An error occured while deleting the badge", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Démarrer enrolment 
        /// </summary>
        private void StartEnrol(int fingerId)
        {
            //Démarrer enrolement
            try
            {
                // When the enrolment component reports it is available, the capture runs
                // in-process and the template is read from the component. Otherwise the external
                // capture program is started and the template arrives later through the watched
                // Enrol.sag file.
                if (CBMProx485USB.MSO_Enrolement.GetEtatEnroleur())
                {
                    var enrolment = new CBMProx485USB.MSO_Enrolement();
                    enrolment.initGenericAcquisition();

                    // The component is set up with the configured language and the same
                    // fingerPrint folder the watcher observes.
                    enrolment.CreateObject(Tools.GetConfigByKey("langue"), Tools.StrCommonApplicationData + "fingerPrint");

                    //Enroler empreinte
                    enrolment.Enroll();

                    //Login.Attention ici pas de FileWatcher
                    System.Threading.Thread.Sleep(1000);
                    // A finger number above 0 comes from the enrolment panel: the template is
                    // saved on the server for that finger, and the badge is refreshed on the UI
                    // thread only if the save succeeds.
                    if (firstFingerPrint && enrolment.Template != null && fingerId > 0)
                    {
                        //Enrégistrer
                        FingerPrint fingerRT485 = new FingerPrint
                        {
                            BadgeNumber = badgeSelected.BadgeNumber,
                            Template = enrolment.Template,
                            Finger = (Fingers)fingerId
                        };

                        if (_badgeService.AddFingerPrint(fingerRT485))
                        {
                            firstFingerPrint = false;
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate ()
                            {
                                UpdateBadge((Badge)listBoxbadges.SelectedItem);
                            });

                        }

                    }
                    else if (firstFingerPrint && enrolment.Template != null && fingerId == 0)
                    {
                        // For the encoding panel, the template fills slot 1 when it is empty, else
                        // slot 2. When both slots are full, the template is dropped, and
                        // fingerEncoder_MouseUp already stops a third capture.
                        firstFingerPrint = false;
                        //Enrégistrer
                        FingerPrint fingerRT485 = new FingerPrint
                        {
                            BadgeNumber = badgeSelected.BadgeNumber,
                            Template = enrolment.Template
                        };
                        if (badgeEncoder.FingerPrint1 == null)
                        {
                            badgeEncoder.FingerPrint1 = fingerRT485;
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                buttonEncoderFinger.Tag = "finger1";
                                buttonDemarrerEncodage.IsEnabled = true;
                                buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                            }));
                        }
                        else if (badgeEncoder.FingerPrint2 == null)
                        {
                            badgeEncoder.FingerPrint2 = fingerRT485;
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                            delegate
                            {
                                checkBoxEstEmpreinteAlarme.IsEnabled = true;
                                buttonEncoderFinger.Tag = "finger2";
                                buttonDemarrerEncodage.IsEnabled = true;
                                buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                            }));
                        }
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                       delegate
                       {
                           buttonEncoderFinger.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                       }));
                    }
                    else
                    {
                        // Reached when no template was produced or the gate was already closed.
                        System.Windows.MessageBox.Show(labelErreurEnrollement.Content.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Removing both handlers before adding the one for this capture keeps exactly
                    // one subscription, however many times this branch runs: the encoding panel's
                    // (fingerId 0) or the finger's. The finger's handler also unsubscribes itself
                    // after one event.
                    fileWatcher.Changed -= fileWatcher_Changed;
                    fileWatcher.Changed -= fileEncoderWatcher_Changed;
                    // The external program gets the command-line text "Cancel", "Show" and the
                    // fingerPrint folder, separated by carriage returns.
                    System.Diagnostics.Process.Start(Tools.ApplicationPath + "\\sagem\\CBMProx485USB.exe", "Cancel\rShow\r" + Tools.StrCommonApplicationData + "fingerPrint");
                    if (fingerId == 0) fileWatcher.Changed += fileEncoderWatcher_Changed;
                    else fileWatcher.Changed += fileWatcher_Changed;
                }

            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Runs on a watcher thread after the external program writes Enrol.sag. The file is read
        /// as text and turned back into bytes with the same Encoding.Default. The template is saved
        /// for the finger held in fingerId, and the finally block unsubscribes the handler so one
        /// launch handles one write. Errors are shown in a message box.
        /// </summary>
        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                //Login.Attention : ici nous utilisons un FileWatcher car nous n'utilisons pas directement le component d'enroleur.
                Thread.Sleep(1000);
                //si c'est la première empreinte et que l'utilisateur a validé l'écran de RT485 exe
                if (firstFingerPrint)
                {
                    FingerPrint finger = new FingerPrint
                    {
                        BadgeNumber = badgeSelected.BadgeNumber,
                        Template = Encoding.Default.GetBytes(File.ReadAllText(Tools.StrCommonApplicationData + "fingerPrint\\Enrol.sag", Encoding.Default)),
                        Finger = (Fingers)fingerId
                    };
                    if (_badgeService.AddFingerPrint(finger))
                    {
                        firstFingerPrint = false;
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate ()
                        {
                            UpdateBadge((Badge)listBoxbadges.SelectedItem);
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                fileWatcher.Changed -= fileWatcher_Changed;
            }
        }

        /// <summary>
        /// Afficher l'empreinte sur les 10 doigts
        /// </summary>
        private void UpdateFinger(int fingerPrint)
        {
            // Values 1 to 10 switch that one finger to the enrolled image. Any other value, 0
            // included, resets all ten, so a single finger is never cleared on its own; callers
            // reset with 0 first.
            try
            {
                switch (fingerPrint)
                {
                    case 1:
                        this.finger1.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 2:
                        this.finger2.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 3:
                        this.finger3.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 4:
                        this.finger4.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 5:
                        this.finger5.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 6:
                        this.finger6.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 7:
                        this.finger7.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 8:
                        this.finger8.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 9:
                        this.finger9.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    case 10:
                        this.finger10.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                        break;
                    default:
                        this.finger1.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger2.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger3.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger4.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger5.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger6.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger7.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger8.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger9.Source = (ImageSource)Application.Current.Resources["default"];
                        this.finger10.Source = (ImageSource)Application.Current.Resources["default"];
                        break;
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Evenement de button d'empreinte
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void finger_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Needs modification rights. The image's state is read from which shared resource it
            // shows. Clicking an enrolled finger offers to delete it, with the finger number taken
            // from the control name (for example "finger7" gives 7). Otherwise enrolment is
            // allowed while slot 1 is empty, or while slot 2 is empty and NombreEmpreinteMax is 2.
            // Example: with a maximum of 1 and FingerPrint1 set, the error message is shown.
            try
            {
                if (utilisateurConnecté.ADroitModification)
                {
                    var image = (Image)sender;
                    //Supprimer l'empreinte si on clic sur l'empreinte
                    if (image.Source == (ImageSource)Application.Current.Resources["fingerPrint"])
                    {
                        var result = System.Windows.MessageBox.Show(messageVoulezVousSupprimerEmpreinte.Content.ToString(), labelSupprimer.Content.ToString(), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            //Suppresion de l'empreinte
                            if (_badgeService.DeleteFingerPrint(badgeSelected, int.Parse(image.Name.Replace("finger", ""))))
                                UpdateBadge((Badge)listBoxbadges.SelectedItem);
                        }
                    }

                    //Enroler l'empreinte
                    else if ((badgeSelected.FingerPrint1 == null || (badgeSelected.FingerPrint2 == null && _installationModel.NombreEmpreinteMax == 2)))
                    {
                        var fingerId = int.Parse(image.Name.Replace("finger", ""));
                        // fingerId and the gate are set before StartEnrol because the watcher
                        // handler for an external capture reads both later, on another thread.
                        this.fingerId = fingerId;
                        firstFingerPrint = true;
                        this.StartEnrol(fingerId);
                    }
                    else System.Windows.MessageBox.Show(labelErreurEnrollement.Content.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                else System.Windows.MessageBox.Show(labelDroitsInsuffisants.Content.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Evenement de hover de finger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void finger_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps a non-enrolled finger to the hover image. Enrolled fingers keep their
            // image.
            try
            {
                var image = (Image)sender;
                if (image.Source != (ImageSource)Application.Current.Resources["fingerPrint"]) image.Source = (ImageSource)Application.Current.Resources["fingerPrintHover"];
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Evenement de Leave de finger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void finger_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the default image on any finger that is not enrolled.
            try
            {
                var image = (Image)sender;
                if (image.Source != (ImageSource)Application.Current.Resources["fingerPrint"]) image.Source = (ImageSource)Application.Current.Resources["default"];
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Démarer l'encodage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDemarrerEncodage_Click(object sender, RoutedEventArgs e)
        {
            // Builds one encoder command from the selected badge and the installation code. Combo
            // index 0 unassigns the card (it requires a serial number and sends badge number 0), 1
            // refreshes, 2 initialises with the captured templates and the alarm flag, and 3
            // encodes a badge marked for enrolment.
            try
            {
                if (comboBoxActionEncodeur.SelectedIndex != -1)
                {
                    progressBarAction.Value = 0;
                    CommandeEncodage commande = new CommandeEncodage
                    {
                        NumeroBadge = badgeSelected.BadgeNumber,
                        CodeInstallation = _installationModel.CodeInstallation
                    };
                    var secteurInitial = Tools.GetConfigByKey("droitsSecteur");
                    // A missing or empty "droitsSecteur" value or a value of 0 turns the no-rights
                    // sector option off. A non-numeric value throws here, before the try below, and
                    // the outer catch then cancels the whole command.
                    commande.IsSecteureCarteSansDroits = !string.IsNullOrEmpty(secteurInitial) && int.Parse(secteurInitial) != 0;
                    if (commande.IsSecteureCarteSansDroits)
                    {
                        // The start-sector parse already succeeded in the line above, so this
                        // catch is reached only when the LSB setting is not a number; it then
                        // resets the start sector to 5. Example: droitsSecteur "3" with LSB "x"
                        // gives start sector 5 and IsLSB false. IsLSB is true only when LSB parses
                        // to exactly 1.
                        try
                        {
                            commande.DebutSecteureCarteSansDroits = int.Parse(secteurInitial);
                            var lsb = Tools.GetConfigByKey("LSB");
                            commande.IsLSB = !string.IsNullOrEmpty(lsb) && int.Parse(lsb) == 1;

                        }
                        catch
                        {
                            commande.DebutSecteureCarteSansDroits = 5;
                        }
                    }

                    //Ajouter les combos
                    switch (comboBoxActionEncodeur.SelectedIndex)
                    {
                        case 0:
                            if (badgeSelected.SerialNumber == 0)
                            {
                                System.Windows.MessageBox.Show(labelErreurBadgeEncode.Content.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                // Unassigning a badge that has no serial number shows an error and
                                // sends nothing.
                                return;
                            }
                            commande.Commande = CommandeEncodage.TypeCommande.DesaffecterBadge;
                            commande.NumeroBadge = 0;
                            break;
                        case 1:
                            commande.Commande = CommandeEncodage.TypeCommande.RafraichirHolodata;
                            break;
                        case 2:
                            commande.Commande = CommandeEncodage.TypeCommande.Initialisation;
                            // Initialisation with neither template captured returns without
                            // sending anything.
                            if (badgeEncoder.FingerPrint1 != null || badgeEncoder.FingerPrint2 != null)
                            {
                                if (badgeEncoder.FingerPrint1 != null) commande.Empreinte1 = badgeEncoder.FingerPrint1.Template;
                                if (badgeEncoder.FingerPrint2 != null) commande.Empreinte2 = badgeEncoder.FingerPrint2.Template;
                            }
                            else
                                return;
                            // IsChecked is a nullable bool, and Value reads it directly.
                            commande.EstEmpreinteAlarme = this.checkBoxEstEmpreinteAlarme.IsChecked.Value;
                            break;
                        case 3:
                            commande.Commande = CommandeEncodage.TypeCommande.Encoder;
                            commande.EstBadgeAEnroler = true;
                            break;
                    }
                    // Progress and outcome come back through the encoder events handled below.
                    encodeur.EnvoyerCommande(commande);
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Encoder progress events arrive off the UI thread. Each handler posts its value as text
        /// through affichageText, and AfficherTexte parses it back.
        /// </summary>
        private void encodeur_onChangementProgressionEncodage(int progression)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.affichageText("progressEncodage", progression.ToString(), 0);
                }));

            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// The state is cast to byte and sent as text. The block index rides along in the busIndex
        /// argument and appears in the failure messages.
        /// </summary>
        private void encodeur_onChangementEtatEncodage(Encodeur.EtatEncodage etat, int indexBloc)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.affichageText("etatEncodage", ((byte)etat).ToString(), indexBloc);
                }));
            }
            catch (System.Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Event de changement d'état
        /// </summary>
        /// <param name="etat">état </param>
        private void encodeur_onChangementEtat(Encodeur.Etat etat)
        {
            // Also forwarded as text, and AfficherTexte records it in etatEncodeur.
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.affichageText("etat", ((byte)etat).ToString(), 0);
                }));
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Updates the encoding panel according to control ("progressEncodage", "etatEncodage" or
        /// "etat"). Afterwards the same pair is forwarded to an open learning dialog, or else to an
        /// open id-change dialog.
        /// </summary>
        private void AfficherTexte(string control, string value, int indexBus)
        {
            try
            {
                if (control == "progressEncodage")
                    this.progressBarAction.Value = double.Parse(value);
                else if (control == "etatEncodage")
                {
                    Encodeur.EtatEncodage etat = (Encodeur.EtatEncodage)(byte)int.Parse(value);
                    switch (etat)
                    {
                        case Encodeur.EtatEncodage.Fini: //fini
                            progressBarAction.Visibility = Visibility.Hidden;
                            labelEtatEncodage.Content = encodageReussi.Content;
                            // On Fini, any action other than unassigning (index above 0) stores
                            // the encoder's NumeroSerie with the flag true, while unassigning
                            // stores 0 with false. Example: a refresh (index 1) saves
                            // encodeur.NumeroSerie both locally and on the server, then the badge
                            // is redisplayed.
                            badgeSelected.SerialNumber = comboBoxActionEncodeur.SelectedIndex > 0 ? encodeur.NumeroSerie : 0;
                            _badgeService.UpdateNumeroSerieBadge(badgeSelected.BadgeNumber, comboBoxActionEncodeur.SelectedIndex > 0 ? encodeur.NumeroSerie : 0, (comboBoxActionEncodeur.SelectedIndex > 0));
                            listBoxbadges_Selected(null, null);
                            break;
                        case Encodeur.EtatEncodage.EnCours: //Encodage en cours
                            labelEtatEncodage.Content = encodageEnCours.Content;
                            progressBarAction.Visibility = Visibility.Visible;
                            progressBarAction.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FF46FF00");
                            break;
                        case Encodeur.EtatEncodage.EnCoursEcritureBadge: //Ecriture Bloc en cours
                            labelEtatEncodage.Content = ecritureBadge.Content;
                            break;
                        case Encodeur.EtatEncodage.EchecLectureBloc: //Echec
                            labelEtatEncodage.Content = echecEncodage.Content;
                            progressBarAction.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF0000");
                            break;
                        case Encodeur.EtatEncodage.EchecEcritureBloc:
                            labelEtatEncodage.Content = echecEncodage.Content;
                            progressBarAction.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF0000");
                            System.Windows.MessageBox.Show("Echec d'ecriture bloc => " + indexBus.ToString());
                            break;
                        case Encodeur.EtatEncodage.EchecEcritureSecteur:
                            labelEtatEncodage.Content = echecEncodage.Content;
                            progressBarAction.Foreground = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF0000");
                            System.Windows.MessageBox.Show("Echec d'ecriture Secteur => " + indexBus.ToString());
                            break;

                    }
                }
                else if (control == "etat")
                {
                    Encodeur.Etat etat = (Encodeur.Etat)(byte)int.Parse(value);
                    // The raw text is kept so dialogs opened later start from this state.
                    this.etatEncodeur = value;
                    switch (etat)
                    {
                        case Encodeur.Etat.Connecte: //Connecté
                            progressBarAction.Value = 0;
                            progressBarAction.Visibility = Visibility.Hidden;
                            labelEtat.Content = encodeurConnecte.Content;
                            buttonDemarrerEncodage.IsEnabled = true;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                            groupeBoxEtat.BorderBrush = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FF8DC63F");
                            break;
                        case Encodeur.Etat.Deconnecte: //Déconnecté
                            labelEtat.Content = encodeurDeconnecte.Content;
                            buttonDemarrerEncodage.IsEnabled = false;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                            groupeBoxEtat.BorderBrush = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFEA3737");
                            break;
                        case Encodeur.Etat.ApprentissageBadge:
                            //Apprentissage badge
                            labelEtat.Content = apprentissageBadge.Content;
                            break;
                        case Encodeur.Etat.EnAttenteBadge: //Démarré attent badge
                            buttonDemarrerEncodage.IsEnabled = false;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                            labelEtat.Content = attenteCarte.Content;
                            break;
                        case Encodeur.Etat.EnAttenteEloignementBadge: //Démarré attent éloignement badge
                            buttonDemarrerEncodage.IsEnabled = false;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                            labelEtat.Content = attenteRetrait.Content;
                            break;
                    }
                    // Only Connecte and Deconnecte change the border brush, so in the other states
                    // the label keeps the last colour set.
                    labelEtat.Foreground = this.groupeBoxEtat.BorderBrush;
                }
                if (formLearnBadges != null) formLearnBadges.GérerEtatEncodeur(control, value);
                else if (formModifyIdBadge != null) formModifyIdBadge.GérerEtatEncodeur(control, value);

            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// Remembers the clicked encoding-panel image. If it already holds a template, the user can
        /// delete it, and the slot named in its Tag is cleared. Otherwise a capture starts with
        /// finger number 0, unless both slots are full.
        /// </summary>
        private void fingerEncoder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.buttonEncoderFinger = (Image)sender;
                //Supprimer l'empreinte
                if (this.buttonEncoderFinger.Source == (ImageSource)Application.Current.Resources["fingerPrint"])
                {
                    var result = System.Windows.MessageBox.Show(messageVoulezVousSupprimerEmpreinte.Content.ToString(), "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        if (buttonEncoderFinger.Tag.ToString() == "finger1") badgeEncoder.FingerPrint1 = null;
                        else if (buttonEncoderFinger.Tag.ToString() == "finger2") badgeEncoder.FingerPrint2 = null;
                        buttonEncoderFinger.Source = (ImageSource)Application.Current.Resources["default"];
                    }
                }
                //Ajouter l'empreinte
                else
                {
                    if (badgeEncoder.FingerPrint1 != null && badgeEncoder.FingerPrint2 != null)
                        System.Windows.MessageBox.Show(messageLimite.Content.ToString(), "", System.Windows.MessageBoxButton.OK);
                    else
                    {
                        firstFingerPrint = true;
                        StartEnrol(0);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        /// <summary>
        /// External-program counterpart of the finger-0 branch of StartEnrol. It is not
        /// unsubscribed after running, so firstFingerPrint alone stops later writes from filling a
        /// slot until the next capture reopens the gate.
        /// </summary>
        private void fileEncoderWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {

                //Login.Attention : ici nous utilisons un FileWatcher car nous n'utilisons pas directement le component d'enroleur.
                if (firstFingerPrint)
                {
                    firstFingerPrint = false;
                    FingerPrint finger = new FingerPrint
                    {
                        BadgeNumber = badgeSelected.BadgeNumber,
                        Template = Encoding.Default.GetBytes(File.ReadAllText(Tools.StrCommonApplicationData + "fingerPrint\\Enrol.sag", Encoding.Default))
                    };
                    if (badgeEncoder.FingerPrint1 == null)
                    {
                        badgeEncoder.FingerPrint1 = finger;
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            buttonEncoderFinger.Tag = "finger1";
                            buttonDemarrerEncodage.IsEnabled = true;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                        }));
                    }
                    else if (badgeEncoder.FingerPrint2 == null)
                    {
                        badgeEncoder.FingerPrint2 = finger;
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            checkBoxEstEmpreinteAlarme.IsEnabled = true;
                            buttonEncoderFinger.Tag = "finger2";

                            buttonDemarrerEncodage.IsEnabled = true;
                            buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                        }));
                    }
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        buttonEncoderFinger.Source = (ImageSource)Application.Current.Resources["fingerPrint"];
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }

        }
        /// <summary>
        /// Initialisation (index 2) shows the finger panel and disables starting until a template
        /// is captured. Every other action hides the panel and enables the start button.
        /// </summary>
        private void comboBoxActionEncodeur_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (comboBoxActionEncodeur.SelectedIndex == 2)
                {
                    panelFingerEncoder.Visibility = Visibility.Visible;
                    buttonDemarrerEncodage.IsEnabled = false;
                    buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                }
                else
                {
                    buttonDemarrerEncodage.IsEnabled = true;
                    buttonDemarrerEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                    panelFingerEncoder.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void MenuItemClose_Click(object sender, RoutedEventArgs e)
        {
            // Goes through FormMain_Closing, so the quit prompt appears and Yes shuts the
            // application down.
            Close();
        }

        /// <summary>
        /// Logs out without ending the application. The token is reset and the login window is
        /// shown, then the disconnection subscription and the closing handler are removed so Close
        /// neither prompts nor shuts down. The encoder is stopped before the window closes.
        /// </summary>
        private void MenuItemLogOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OPTIMA_EE.OptimaEEContext.Api.ResetAuthorizationToken();
                FormLogin form = new FormLogin();
                form.Show();
                OPTIMA_EE.OptimaEEContext.Api.OnDeconnexionService -= Service_OnDeconnexionService;
                this.Closing -= FormMain_Closing;
                encodeur.Arreter();
                Close();
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }


        private void menuItemRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetBadges();
        }

        /// <summary>
        /// After a confirmed add, a single new badge is opened for editing at once. In every
        /// confirmed case the list is fully reloaded.
        /// </summary>
        private void menuItemAddBadges_Click(object sender, RoutedEventArgs e)
        {
            FormAddBadges frm = new FormAddBadges();
            frm.ShowDialog();
            if (frm.DialogResult.HasValue && frm.DialogResult.Value)
            {
                if (frm.NombreBadge == 1)
                {
                    Badge badge = _badgeService.GetBadgeByNumero(frm.NumeroBadge);
                    this.formModifyBadge = new FormModifyBadge(badge);
                    this.formModifyBadge.ShowDialog();
                }
                GetBadges();
            }
        }

        /// <summary>
        /// The dialog gets the current encoder state and the shared badges list. While it is open,
        /// card reads reach it through lectureCarteHandler and state text reaches it through
        /// AfficherTexte. Afterwards a confirmed dialog reloads the list, and the first added badge
        /// is selected and, if it was the only one, opened for editing.
        /// </summary>
        private void menuItemLearningBadges_Click(object sender, RoutedEventArgs e)
        {
            this.formLearnBadges = new FormLearnBadges(etatEncodeur);
            this.formLearnBadges.Badges = this.badges;
            this.formLearnBadges.EditBadge += FormLearnBadges_EditBadge;
            this.lectureCarteHandler = new LectureCarteHandler(formLearnBadges.LireCarte);
            this.formLearnBadges.ShowDialog();

            if (formLearnBadges.DialogResult.HasValue && formLearnBadges.DialogResult.Value) GetBadges();
            try
            {
                this.lectureCarteHandler = null;
                if (formLearnBadges.BadgesAAjouter == null) return;
                if (formLearnBadges.BadgesAAjouter.Count() == 1)
                {
                    // Single throws when the added badge is not among the loaded pages, and the
                    // empty catch ignores that.
                    this.listBoxbadges.SelectedItem = this.badges.Single(b => b.BadgeNumber == formLearnBadges.BadgesAAjouter[0].BadgeNumber);
                    this.menuItemModifier_Click(null, null);
                }
                else if (formLearnBadges.BadgesAAjouter.Count() > 1) this.listBoxbadges.SelectedItem = this.badges.Single(b => b.BadgeNumber == formLearnBadges.BadgesAAjouter[0].BadgeNumber);
            }
            catch { }
            finally
            {
                // Cleared in finally so AfficherTexte stops forwarding state to the closed dialog.
                formLearnBadges = null;
            }
        }

        /// <summary>
        /// Raised by FormLearnBadges to edit a badge. After a confirmed edit, a fresh copy is
        /// fetched by searching page 1 for the badge number, falling back to a lookup by number.
        /// The copy replaces the old entry at the same index, or is inserted at the top when that
        /// badge was not loaded. Example: a badge at index 12 is removed and reinserted at 12.
        /// </summary>
        private void FormLearnBadges_EditBadge(Badge badge)
        {
            try
            {
                this.formModifyBadge = new FormModifyBadge(badge);
                this.formModifyBadge.ShowDialog();
                if (formModifyBadge.DialogResult.HasValue && formModifyBadge.DialogResult.Value)
                {
                    var pagination = _badgeService.GetBadges(new Pagination { Page = 1, Term = badge.BadgeNumber.ToString() }); 
                    if (pagination != null && pagination.Result.Any(x => x.BadgeNumber == badge.BadgeNumber))
                        badge = pagination.Result.Single(x => x.BadgeNumber == badge.BadgeNumber);
                    else badge = _badgeService.GetBadgeByNumero(badge.BadgeNumber);
                    int index = 0;
                    if (badges.Any(x => x.BadgeNumber == badge.BadgeNumber))
                    {
                        index = badges.FindIndex(x => x.BadgeNumber == badge.BadgeNumber);
                        // Where().ToList() builds a new list, so FormLearnBadges.Badges keeps
                        // referring to the earlier list object.
                        badges = badges.Where(x => x.BadgeNumber != badge.BadgeNumber).ToList();
                    }
                    badges.Insert(index, badge);
                    listBoxbadges.ItemsSource = badges;
                    listBoxbadges.Items.Refresh();
                    listBoxbadges.SelectedItem = badge;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void menuItemSupprimer_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxbadges.SelectedItem == null) return;
            // Deletion runs only after the user confirms.
            var result = System.Windows.MessageBox.Show(labelConfirmerSuppressionElement.Content.ToString(), labelSupprimer.Content.ToString(), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes) this.SupprimerBadge();
        }

        /// <summary>
        /// Opens the selected list item itself for editing. On confirmation the list is re-rendered
        /// without a refetch.
        /// </summary>
        private void menuItemModifier_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBoxbadges.SelectedItem == null) return;
            var badge = this.listBoxbadges.SelectedItem as Badge;
            this.formModifyBadge = new FormModifyBadge(badge);
            this.formModifyBadge.ShowDialog();
            if (formModifyBadge.DialogResult.HasValue && formModifyBadge.DialogResult.Value)
            {
                this.listBoxbadges.Items.Refresh();
            }
        }

        /// <summary>
        /// The three panel buttons each show their own panel, mark their own button as active,
        /// reset the other two, and record the active panel in menu.
        /// </summary>
        private void buttonEnrolment_Click(object sender, RoutedEventArgs e)
        {
            if (menu == 2 || menu == 3)
            {
                this.panelEncodage.Visibility = Visibility.Hidden;
                this.buttonEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelPrint.Visibility = Visibility.Hidden;
                this.buttonPrint.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelEnrolement.Visibility = Visibility.Visible;
                this.buttonEnrolment.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                menu = 1;
            }
        }

        private void buttonEncodage_Click(object sender, RoutedEventArgs e)
        {
            if (menu == 1 || menu == 3)
            {
                this.panelEnrolement.Visibility = Visibility.Hidden;
                this.buttonEnrolment.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelPrint.Visibility = Visibility.Hidden;
                this.buttonPrint.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelEncodage.Visibility = Visibility.Visible;
                this.buttonEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                menu = 2;
            }
        }

        private void buttonPrint_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (menu == 1 || menu == 2)
            {
                this.panelEnrolement.Visibility = Visibility.Hidden;
                this.buttonEnrolment.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelEncodage.Visibility = Visibility.Hidden;
                this.buttonEncodage.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF6435");
                this.panelPrint.Visibility = Visibility.Visible;
                this.buttonPrint.Background = (System.Windows.Media.Brush)brushConverter.ConvertFrom("#FFFF3C00");
                menu = 3;
            }
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            FormAbout formAbout = new FormAbout();
            formAbout.ShowDialog();
        }

        /// <summary>
        /// Any image that fails to load falls back to the "undefined" resource.
        /// </summary>
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var img = (Image)sender;
            img.Source = (ImageSource)Application.Current.Resources["undefined"];
        }

        private void imageBadge_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var img = (Image)sender;
            img.Source = (ImageSource)Application.Current.Resources["undefined"];
        }

        private void ComboBoxActionEncodeur_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.badgeEncoder.FingerPrint1 = null;
            this.badgeEncoder.FingerPrint2 = null;
        }

        /// <summary>
        /// Opens the selected print model with its card definition, loaded by Fichier, and the
        /// cached field infos. Saves and deletions in the editor refresh the model combo through
        /// the two handlers.
        /// </summary>
        private void buttonUpdateModeleCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var modele = (PrintModel)comboBoxModeles.SelectedItem;
            if (modele == null) return;
            var card = _printModelService.GetModele(modele.Fichier);
            FormModele formModele = new FormModele(modele, card, champInfos);
            formModele.AjouterModele += FrmModele_AjouterModele;
            formModele.SupprimerModele += FrmModele_SupprimerModele;
            formModele.ShowDialog();
        }
        /// <summary>
        /// After a deletion the models are reloaded and the first one is selected.
        /// </summary>
        private void FrmModele_SupprimerModele(object modele)
        {
            modeles = _printModelService.GetModeles();
            comboBoxModeles.ItemsSource = modeles;
            comboBoxModeles.DisplayMemberPath = "Libelle";
            comboBoxModeles.SelectedValuePath = "ModeleId";
            comboBoxModeles.SelectedIndex = 0;
        }

        /// <summary>
        /// After a save the models are reloaded and the saved one is reselected by ModeleId. If it
        /// is not found, the combo is left with no selection.
        /// </summary>
        private void FrmModele_AjouterModele(object modele)
        {
            var m = (PrintModel)modele;
            modeles = _printModelService.GetModeles();
            comboBoxModeles.ItemsSource = modeles;
            comboBoxModeles.DisplayMemberPath = "Libelle";
            comboBoxModeles.SelectedValuePath = "ModeleId";
            comboBoxModeles.SelectedItem = modeles.SingleOrDefault(x => x.ModeleId == m.ModeleId);
        }

        private void buttonAddModeleCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PrintModel modele = new PrintModel();
            FormModele formModele = new FormModele(modele, null, champInfos);
            formModele.AjouterModele += FrmModele_AjouterModele;
            formModele.SupprimerModele += FrmModele_SupprimerModele;
            formModele.ShowDialog();
        }

        /// <summary>
        /// Prints the selected badge on the selected model. A model and a printer must both be
        /// chosen. Field infos are fetched again from the server rather than taken from champInfos,
        /// the printer is passed by name, and the renderer is disposed after printing.
        /// </summary>
        private void buttonPrintCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            panelModele = new PanelModel();
            PrintModel modele = (PrintModel)comboBoxModeles.SelectedItem;
            if (modele == null)
            {
                System.Windows.MessageBox.Show("Sélectionner un modèle", "Erreur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            if (comboBoxImprimantes.SelectedItem == null)
            {
                System.Windows.MessageBox.Show("sélectionner une imprimante", "Erreur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            var badge = badgeSelected;
            if (badge == null || modele == null) return;
            var xCard = _printModelService.GetModele(modele.Fichier);
            panelModele.SetModele(badge, modele, xCard, _badgeService.GetChampInfos());
            var print = "";
            if (comboBoxModeles.SelectedItem != null)
                print = ((SelectItem)comboBoxImprimantes.SelectedItem).Text;
            panelModele.Print(print);
            panelModele.Dispose();
        }

        private void comboBoxModeles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // The print button is enabled only while a model is selected.
                this.buttonPrintCard.IsEnabled = comboBoxModeles.SelectedItem != null;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void comboBoxImprimantes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void menuItemUpdate_Click(object sender, RoutedEventArgs e)
        {
            FormUpdate formUpdate = new FormUpdate();
            formUpdate.ShowDialog();
        }

        private void menuItemSave_Click(object sender, RoutedEventArgs e)
        {
            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The save runs asynchronously, and the continuation runs however it ends.
                    var downloadResult = _uploadService.Save(folderDialog.SelectedPath);
                    // The progress bar appears once the save has started.
                    this.pbStatus.Visibility = Visibility.Visible;
                    // Without a scheduler argument the continuation runs on a thread-pool thread,
                    // so the progress bar is hidden through Dispatcher.Invoke. On failure the
                    // message box is shown from that thread and the progress bar stays visible.
                    downloadResult.ContinueWith((t) =>
                    {
                        // A faulted save or an empty result means the save failed. Otherwise the
                        // progress bar is hidden after 4 seconds and the chosen folder is opened
                        // in Explorer.
                        if (t.Status == TaskStatus.RanToCompletion && downloadResult.Result != "")
                        {
                            string path = downloadResult.Result;
                            System.Threading.Thread.Sleep(4000);
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate
                                {
                                    this.pbStatus.Visibility = Visibility.Hidden;
                                }));

                            var netPath = folderDialog.SelectedPath;
                            System.Diagnostics.Process.Start("explorer.exe", netPath);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Save failed", "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Same preparation as printing, without the printer check, ending in a preview.
        /// </summary>
        private void buttonApercuModeleCard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            panelModele = new PanelModel();
            PrintModel modele = (PrintModel)comboBoxModeles.SelectedItem;
            if (modele == null)
            {
                System.Windows.MessageBox.Show("Sélectionner un modèle", "Erreur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            var badge = badgeSelected;
            if (badge == null || modele == null) return;
            var xCard = _printModelService.GetModele(modele.Fichier);
            panelModele.SetModele(badge, modele, xCard, _badgeService.GetChampInfos());
            panelModele.Apercu();
        }

        /// <summary>
        /// The button is disabled to block repeated clicks, the next page is appended by
        /// Refresh(false), and Refresh's finally block re-enables it.
        /// </summary>
        private void buttonFollowing_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                buttonFollowing.IsEnabled = false;
                pagination.Page = pagination.Page + 1;
                Refresh(false);
            }
            catch (Exception ex)
            {
                TraceErreur.TracerErreur(ex);
            }
        }

        private void textBoxSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter runs the same search. Refresh skips it when the text and page match the last
            // fetch, for example after typing "ab" and then pressing Enter.
            if (e.Key == System.Windows.Input.Key.Enter)
                FiltrerListe();
        }

        private void image50_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FiltrerListe();
        }

        /// <summary>
        /// Id-change counterpart of the learning dialog: card reads and encoder state are routed to
        /// it while it is open, and a confirmed dialog reloads the list. Both routes are cleared
        /// once it closes.
        /// </summary>
        private void menuItemModifierId_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBoxbadges.SelectedItem == null) return;
            var badge = this.listBoxbadges.SelectedItem as Badge;
            this.formModifyIdBadge = new OPTIMA_EE.FormModifyIdBadge(badge, etatEncodeur);
            this.lectureCarteHandler = new LectureCarteHandler(formModifyIdBadge.LireCarte);
            this.formModifyIdBadge.ShowDialog();

            if (formModifyIdBadge.DialogResult.HasValue && formModifyIdBadge.DialogResult.Value) GetBadges();
            try
            {
                this.lectureCarteHandler = null;

            }
            catch { }
            finally
            {
                formModifyIdBadge = null;
            }
        }

        /// <summary>
        /// Switches to name order, refetches from page 1 after emptying the list, and saves "nom"
        /// as DisplayBy. Window_Loaded treats any value other than "numeroBadge" as name order.
        /// </summary>
        private void MenuItemDisplayName_Click(object sender, RoutedEventArgs e)
        {
            pagination.SortBy = new string[] { "nom", "prenom" };
            pagination.Page = 1;
            badges = null;
            listBoxbadges.ItemsSource = badges;
            listBoxbadges.Items.Refresh();
            Refresh(false);
            Tools.UpdateConfigByKey("DisplayBy", "nom");
        }

        /// <summary>
        /// Switches to badge-number order, refetches from page 1, and saves "numeroBadge", the only
        /// DisplayBy value Window_Loaded recognises.
        /// </summary>
        private void MenuItemDisplayNumber_Click(object sender, RoutedEventArgs e)
        {
            pagination.SortBy = new string[] { "numeroBadge" };
            pagination.Page = 1;
            badges = null;
            listBoxbadges.ItemsSource = badges;
            listBoxbadges.Items.Refresh();
            Refresh(false);
            Tools.UpdateConfigByKey("DisplayBy", "numeroBadge");
        }
    }
}
