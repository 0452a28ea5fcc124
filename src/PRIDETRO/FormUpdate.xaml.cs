/*
 * A window that lets the user pick an .update file and passes its path and name to
 * UploadService.UpdateMAJ. Browsing stores both in fields and enables the update button. The
 * update handler disables the buttons and starts the task, and a continuation sends the outcome
 * back to the UI thread through the Dispatcher. SafeMessageBoxAction wraps both handlers so that
 * synchronous exceptions are shown in a message box instead of escaping.
 */
using Microsoft.Win32;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PRIDETRO
{
    public partial class FormUpdate : Window
    {
        private readonly OPTIMA_EE.Service.UploadService _uploadService = new OPTIMA_EE.Service.UploadService();

        /// <summary>
        /// Both stay empty until a file is chosen, and are passed unchanged to UpdateMAJ.
        /// </summary>
        string fileName = "";
        string filePath = "";

        public FormUpdate()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            new Translate(this, Tools.GetConfigByKey("langue"));
        }

        private void btUpload_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar is shown before the work starts, and each outcome of the
            // continuation hides it again.
            pbStatus.Visibility = System.Windows.Visibility.Visible;
            SafeMessageBoxAction(() =>
            {
                // Both buttons are disabled to prevent a second start. Only Browse is enabled
                // again afterwards, so another update needs a new file selection.
                btBrowse.IsEnabled = btUpdate.IsEnabled = false;

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                Task<bool> task = _uploadService.UpdateMAJ(filePath, fileName);

                // Runs however UpdateMAJ ends; a fault or a cancellation is reported as a failed
                // update.
                task.ContinueWith(t =>
                {
                    // The status is checked first, so that Result is read only after a successful
                    // completion; reading it on a faulted task would throw.
                    if (t.Status == TaskStatus.RanToCompletion && task.Result == true)
                    {
                        // The continuation does not run on the UI thread, so every control change
                        // is made through Dispatcher.Invoke.
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            pbStatus.Visibility = System.Windows.Visibility.Hidden;
                            btBrowse.IsEnabled = true;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            MessageBox.Show("Success", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // This sleep runs on the UI thread after the message box is dismissed,
                            // which delays Close by one second.
                            Thread.Sleep(1000);
                            this.Close();
                        }
                        ));
                    }
                    else
                    {
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            pbStatus.Visibility = System.Windows.Visibility.Hidden;
                            btBrowse.IsEnabled = true;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            MessageBox.Show("Update failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                            ));
                    }
                    // Invoke is synchronous, so this sleep starts only after the user has
                    // dismissed the message box.
                    Thread.Sleep(1000);
                });
            });
        }

        /// <summary>
        /// Catches only exceptions raised while DoAction runs. Faults inside the update task are
        /// reported by the continuation instead.
        /// </summary>
        private void SafeMessageBoxAction(Action DoAction)
        {
            try
            {
                DoAction();
            }
            catch (Exception exx)
            {
                MessageBox.Show(exx.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btBrowse_Click(object sender, RoutedEventArgs e)
        {
            SafeMessageBoxAction(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();
                // Only files with the .update extension are offered.
                ofd.Filter = "Update files (*.update) | *.update";
                var result = ofd.ShowDialog();
                if (result == true)
                {
                    // SafeFileName is the bare file name, shown in the text box. FileName is the
                    // full path.
                    fileName = ofd.SafeFileName;
                    filePath = ofd.FileName;
                    tbFileName.Text = ofd.SafeFileName;
                    // The update button becomes available only after a file is chosen.
                    btUpdate.IsEnabled = true;
                }
            });
        }
    }
}
