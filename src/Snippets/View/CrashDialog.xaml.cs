/*
 * Shows the path of the log file, lets the user add a comment, and uploads the log with that
 * comment on a background worker when asked. Clicking send saves the suppress-dialog checkbox,
 * shows a spinner and disables the send button before starting the worker. The worker's completion
 * handler hides the spinner, shows an error dialog if the upload threw, and closes the window.
 * Closing the window, by button or otherwise, first sets a cancelled flag so that a late
 * completion neither reports an error nor closes again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Snippets.View;

namespace Snippets.View
{
    /// <summary>Interaction logic for CrashDialog.xaml</summary>
    public sealed partial class CrashDialog : Window
    {
        private BackgroundWorker _bw;
        /// <summary>
        /// Set by CancelSendingReport while the worker is busy, and checked in
        /// OnSendReportCompleted to skip the error dialog and Close.
        /// </summary>
        private bool _workCancelled;
        /// <summary>
        /// Read once on load and reused by the upload, so the path shown and the file sent are the
        /// same.
        /// </summary>
        private string _logFilePath;

        /// <summary>Initializes a new instance of the <see cref="CrashDialog"/> class.</summary>
        public CrashDialog()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _logFilePath = Logger.GetLogFilePath();
            reportBox.Text = _logFilePath;
        }

        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            StoreOptions();
            CancelSendingReport();
            Close();
        }

        private void StoreOptions()
        {
            // Any failure reading the checkbox or saving the setting is ignored, so closing or
            // sending still goes ahead.
            try
            {
                AppServices.GetStorage().Settings.App_SuppressCrashDialog = suppressDialogCheck.IsChecked.GetValueOrDefault();
            }
            catch {}
        }

        private void OnClickCommenceReporting(object sender, RoutedEventArgs e)
        {
            StoreOptions();
            var uri = Application.GetResourceStream(new Uri("Resources/Images/LoadingAnimation.gif", UriKind.Relative));
            if (uri != null)
            {
                var img = System.Drawing.Image.FromStream(uri.Stream);
                spinnerPicture.Image = img;
            }

            sendButton.IsEnabled = false;
            sendButton.Content   = StringResources.Object_Sending;
            _workCancelled = false;

            _bw = new BackgroundWorker();
            _bw.DoWork += OnSendingCrashReport;
            _bw.RunWorkerCompleted += OnSendReportCompleted;
            // The comment text is read here on the UI thread and passed as the argument, because
            // DoWork runs on another thread.
            _bw.RunWorkerAsync(commentBox.Text);
        }

        private void OnSendingCrashReport(object sender, DoWorkEventArgs e)
        {
            StorageRepository.SendCrashReport(_logFilePath, e.Argument as string);
        }

        private void OnSendReportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            spinnerPicture.Visible = false;
            if (_workCancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                Logger.Log(StringResources.Object_ErrorUploadingLog, e.Error);
                var dialog = new CustomDialogWindow();
                dialog.SetIconResource("App_32_32");
                dialog.Title = StringResources.Report_UploadingError;
                dialog.Message = string.Format(StringResources.Report_TroubleAccessingTheSite2, e.Error.Message);
                dialog.ShowDialog();
            }

            Close();
        }

        private void CancelSendingReport()
        {
            if (_bw != null && _bw.IsBusy)
            {
                _workCancelled = true;
                _bw.Dispose();
            }
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            CancelSendingReport();
        }
    }
}
