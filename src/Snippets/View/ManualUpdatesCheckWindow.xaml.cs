/*
 * Runs an update check on a background worker when the window loads and reports the outcome
 * through the status text and the action button. The load handler sets an icon and the initial
 * texts, then starts the worker. The worker's DoWork handler asks the updater whether an update is
 * needed and packs that answer and the latest item into an UpdateCheckResult. The completion
 * handler reads that result and shows an error, a no-item or up-to-date message, or hands off to
 * the updater's own UI. A click on the button or closing the window while the worker is running
 * sets the cancelled flag, so the completion handler then stops after hiding the icon.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AppLimit.NetSparkle;

namespace Snippets.View
{
	public sealed partial class ManualUpdatesCheckWindow
	{
		/// <summary>
		/// Created on each load; it is null until the window has loaded, which CancelCheck checks
		/// for.
		/// </summary>
		private BackgroundWorker worker;
		/// <summary>
		/// Reset on load and set only by CancelCheck while the worker is busy.
		/// </summary>
		private bool cancelled;

		public ManualUpdatesCheckWindow()
		{
			InitializeComponent();
		}

		private void OnWindowLoaded( object sender, RoutedEventArgs e )
		{
			// A missing resource leaves the icon unset instead of failing the load.
			var resource = Application.GetResourceStream( new Uri( StringResources.GetString( -1183902480 ) ) );

			if( resource != null )
			{
				var image = System.Drawing.Image.FromStream( resource.Stream );
				IconPicture.Image = image;
			}

			StatusText.Text = StringResources.GetString( -1183903176 );
			ActionButton.Content = StringResources.GetString( -1183902758 );

			cancelled = false;
			// Both handlers are attached before RunWorkerAsync, so the completion event cannot
			// fire unhandled.
			worker = new BackgroundWorker();
			worker.DoWork += CheckForUpdates;
			worker.RunWorkerCompleted += OnCheckCompleted;
			worker.RunWorkerAsync();
		}

		private void OnCheckCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			// Runs before the cancelled check, so the icon is hidden in every outcome.
			IconPicture.Visible = false;

			if( cancelled ) return;

			// Error is checked first because reading e.Result on a failed run would rethrow the
			// worker's exception.
			if( e.Error != null )
			{
				StatusText.Text = string.Format( StringResources.GetString( -1183902763 ), e.Error.Message );
				ActionButton.Content = StringResources.GetString( -1183902729 );
				return;
			}

			var result = (UpdateCheckResult)e.Result;

			// A missing latest item is reported before IsUpdateRequired is consulted.
			if( result.GetLatestItem() == null )
			{
				StatusText.Text = StringResources.GetString( -1183902749 );
				ActionButton.Content = StringResources.GetString( -1183902729 );
				return;
			}

			if( result.IsUpdateRequired() )
			{
				// Hidden first and closed only after ShowUpdateNeededUI returns.
				Visibility = Visibility.Hidden;
				AppServices.GetUpdater().ShowUpdateNeededUI( result.GetLatestItem() );
				Close();
			}
			else
			{
				StatusText.Text = string.Format( StringResources.GetString( -1183902798 ), VersionInfo.GetVersion() );
				ActionButton.Content = StringResources.GetString( -1183902729 );
			}
		}

		/// <summary>
		/// Static and touches no controls because it runs on the worker thread; only e.Result
		/// carries data back.
		/// </summary>
		private static void CheckForUpdates( object sender, DoWorkEventArgs e )
		{
			var config = AppServices.GetUpdater().GetApplicationConfig();
			var result = new UpdateCheckResult();

			AppLimit.NetSparkle.NetSparkleAppCastItem latestItem;

			// IsUpdateRequired fills latestItem through its out parameter, so both values come
			// from one call.
			result.SetUpdateRequired( AppServices.GetUpdater().IsUpdateRequired( config, out latestItem ) );
			result.SetLatestItem( latestItem );

			e.Result = result;
		}

		private void OnActionButtonClick( object sender, RoutedEventArgs e )
		{
			CancelCheck();

			Close();
		}

		private void OnWindowClosed( object sender, EventArgs e )
		{
			CancelCheck();
		}

		private void CancelCheck()
		{
			// Does nothing if the window never loaded or the check already finished, leaving
			// cancelled false.
			if( worker != null && worker.IsBusy )
			{
				cancelled = true;
				worker.Dispose();
			}
		}

		#region nested types
		private sealed partial class UpdateCheckResult
		{
			/// <summary>
			/// Written only on the worker thread and read only in the completion handler.
			/// </summary>
			private bool updateRequired;
			private AppLimit.NetSparkle.NetSparkleAppCastItem latestItem;

			public bool IsUpdateRequired() { return updateRequired; }
			public void SetUpdateRequired( bool value ) { updateRequired = value; }
			public AppLimit.NetSparkle.NetSparkleAppCastItem GetLatestItem() { return latestItem; }
			public void SetLatestItem( AppLimit.NetSparkle.NetSparkleAppCastItem value ) { latestItem = value; }
		}
		#endregion nested types
	}
}
