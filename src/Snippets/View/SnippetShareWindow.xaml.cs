/*
 * Shares a snippet's code in the background and shows the returned link. Loading shows a loader
 * image and starts a BackgroundWorker whose DoWork calls StorageRepository.ShareSnippetCode off
 * the UI thread. The completion handler then reports an error, an empty reply or the link. Cancel,
 * Close or closing the window sets _wasCanceled through CancelWorker, so the completion handler
 * stops after resetting the loader and button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using Snippets.ViewModels;

namespace Snippets.View
{
    /// <summary>
    /// Interaction logic for SnippetShareWindow.xaml
    /// </summary>
    public sealed partial class SnippetShareWindow
    {
        private readonly SnippetVM _snippet;
        private BackgroundWorker _worker;
        /// <summary>
        /// Read by OnWorkerCompleted, and once it is set a late result or error is not shown.
        /// </summary>
        private bool _wasCanceled;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnippetShareWindow"/> class.
        /// </summary>
        public SnippetShareWindow(SnippetVM snippet)
        {
            InitializeComponent();
            _snippet = snippet;
            Owner = Application.Current.MainWindow;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var bitmapResources =
                Application.GetResourceStream(new Uri("pack://application:,,,/Images/loader.gif"));
            // The loader image is set only when the resource stream was found, and sharing starts
            // either way.
            if (bitmapResources != null)
            {
                var bitmap = Image.FromStream(bitmapResources.Stream);
                logoPicture.Image = bitmap;
            }

            statusText.Text = "Loading...";
            closeButton.Content = "Cancel";
            resultPanel.Visibility = Visibility.Collapsed;
            _wasCanceled = false;

            _worker = new BackgroundWorker();
            _worker.DoWork += OnWorkerDoWork;
            _worker.RunWorkerCompleted += OnWorkerCompleted;
            _worker.RunWorkerAsync();
        }

        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so an exception from ShareSnippetCode is not caught here
            // but arrives as e.Error in OnWorkerCompleted.
            var profile = new ShareResult
            {
                Url = StorageRepository.ShareSnippetCode(_snippet.Code)
            };
            e.Result = profile;
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once the work ends, and the loader is hidden and the button becomes OK in every
            // case, cancellation included.
            logoPicture.Visible = false;
            closeButton.Content = "OK";

            if (_wasCanceled)
            {
                return;
            }

            if (e.Error != null)
            {
                statusText.Text =
                    string.Format("Sharing failed: {0}", e.Error.Message);
                return;
            }

            var profile = (ShareResult) e.Result;
            // A call that throws nothing can still yield a null or empty URL, and that is reported
            // apart from thrown errors.
            if (string.IsNullOrEmpty(profile.Url))
            {
                statusText.Text = "The server returned an invalid response.";
                return;
            }

            resultPanel.Visibility = Visibility.Visible;
            loadingPanel.Visibility = Visibility.Collapsed;
            linkTextBox.Text = profile.Url;
            // The caret goes to the end, then all text is selected and focused so the link is
            // ready to copy.
            linkTextBox.CaretIndex = linkTextBox.Text.Length;
            linkTextBox.SelectAll();
            linkTextBox.Focus();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            CancelWorker();
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            CancelWorker();
            Close();
        }

        private void CancelWorker()
        {
            // There is nothing to cancel once the worker has finished, so the flag stays false and
            // a shown result is left as it is.
            if (!_worker.IsBusy)
            {
                return;
            }
            _wasCanceled = true;
            _worker.Dispose();
        }

        private void OnCopyLinkButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(linkTextBox.Text))
            {
                ClipboardHelper.SetTextSafe(linkTextBox.Text);
            }
        }

        private void OnOpenLinkButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(linkTextBox.Text))
            {
                System.Diagnostics.Process.Start(linkTextBox.Text);
            }
        }

        /// <summary>
        /// Carries the URL from DoWork to OnWorkerCompleted through e.Result.
        /// </summary>
        private sealed class ShareResult
        {
            private string _url;

            public string Url
            {
                get { return _url; }
                set { _url = value; }
            }
        }
    }
}
