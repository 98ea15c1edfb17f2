/*
 * Uploads queued local changes to the sync service one at a time as a background job, with a retry
 * policy setting the wait between runs. The controller hooks application, sign-in, settings and
 * queue events so any of them can request a run, and unhooks them all when work is finalized. Each
 * run takes the next pending change and dispatches it by item type and change state to the
 * matching API call. It acknowledges the change on success and, on failure, releases it and
 * adjusts the wait through SyncRetryPolicy.
 */
using Snippets.Base;
using Snippets.Storage;
using Snippets.Sync;
using Snippets.View;
using System;
using System.Windows;

/// <summary>Synchronizes local storage with an online database</summary>
sealed class SyncController : SyncJob
{
	readonly IEntityStorage _dm;
	readonly ISyncClient _api;
	readonly SyncRetryPolicy _retryPolicy;

	/// <summary>
	/// Every handler subscribed here must be removed in RemoveCallbacks. A stored access token
	/// starts a run immediately.
	/// </summary>
	public SyncController(ISyncClient api, IEntityStorage dataModel)
	{
		_dm = dataModel;
		_api = api;
		_retryPolicy = new SyncRetryPolicy();

		AppServices.CurrentOrNull.Exit += this.App_Exit;
		AppServices.CurrentOrNull.WPFAuthenticationActivatedCallback += this.WPFAuthenticationActivated;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_SignedIn += this.Authentication_SignedIn;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_SignedOut += this.Authentication_SignedOut;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_UserDetailsLoaded += this.Authentication_UserDetailsLoaded;

		_dm.Settings.CustomPropertyValueChanged += new SettingChangedHandler(this.Settings_CustomPropertyValueChanged);
		_dm.SyncQueue.AddCommandQueueChangedHandler(this.SyncQueue_CommandQueueChanged);

		if (!string.IsNullOrEmpty(_dm.Settings.Sync_AccessToken))
			RequestWork();
	}

	/// <summary>
	/// The wait before the next run is whatever the retry policy last set, so it changes after
	/// every DoWork.
	/// </summary>
	protected override TimeSpan TimeToWaitBeforeNextRun { get { return _retryPolicy.GetDelay(); } }
	protected override string DisplayName { get { return "Sync"; } }

	private void Authentication_SignedIn()
	{
		RequestWork();
	}

	/// <summary>
	/// Requests a run only when an access token is already stored, unlike the sign-in, sign-out and
	/// user-details events, which always request one.
	/// </summary>
	private void WPFAuthenticationActivated()
	{
		if (!string.IsNullOrEmpty(_dm.Settings.Sync_AccessToken))
			RequestWork();
	}

	private void App_Exit(object sender, ExitEventArgs e)
	{
		Dispose();
	}

	private void Authentication_SignedOut()
	{
		RequestWork();
	}

	private void Authentication_UserDetailsLoaded()
	{
		RequestWork();
	}

	private void Settings_CustomPropertyValueChanged(SettingKey key, object oldValue, object newValue)
	{
		// Turning Sync_IsEnabled on starts a run immediately; turning it off disposes this job.
		if (key == SettingKey.Sync_IsEnabled)
		{
			if ((bool)newValue)
			{
				RequestWork(); // sync now!
			}
			else
			{
				Dispose();
			}
		}
	}

	private void SyncQueue_CommandQueueChanged()
	{
		// A queue change starts a run only while sync is enabled and IsOnline reports true.
		if (_dm.Settings.Sync_IsEnabled && IsOnline())
			RequestWork();
	}

	/// <summary>
	/// Handles one change per run. An empty queue sets the next wait to TimeSpan.MaxValue, so
	/// nothing runs again until an event requests work.
	/// </summary>
	protected override void DoWork()
	{
		PendingChange syncItem = null;
		try
		{
			syncItem = _dm.SyncQueue.GetNextChange();
			if (syncItem == null)
			{
				_retryPolicy.SetNoRetry(); // Going idle
				return;
			}
		}
		catch (System.Exception e)
		{
			// If reading fails, syncItem stays null. UploadChange then throws and the general
			// catch below raises the delay.
			Logger.Log(StringConsts.SYNC_FAILED, e);
		}
		try
		{
			UploadChange(syncItem);
			// A successful upload, including a tolerated ObjectNotFound, restores the default
			// delay and clears the error streak.
			_retryPolicy.ResetRetry();
		}
		catch (SyncException e)
		{
			// Each failure path releases the entry taken from the queue before changing the delay;
			// syncItem is null when reading the queue failed.
			if (syncItem != null) syncItem.ReleaseEntry();
			Logger.Log(e.Message);
			// A SyncException uses the special wait and clears the error streak instead of
			// escalating the delay.
			_retryPolicy.SetFailureDelay();
		}
		catch (HttpApiException e)
		{
			if (syncItem != null) syncItem.ReleaseEntry();
			Logger.Log(e.Message);
			_retryPolicy.IncreaseRetryDelay();
		}
		catch (ApiErrorException e)
		{
			if (syncItem != null) syncItem.ReleaseEntry();
			Logger.Log(e.Message);
			// A NotAuthenticated error leaves the delay unchanged; sign-in events request their
			// own run.
			if (e.GetApiErrorCode() != ApiErrorEnum.NotAuthenticated)
				_retryPolicy.IncreaseRetryDelay();
		}
		catch (Exception e)
		{
			// Catch order matters: the specific exception types above must precede this general
			// handler.
			if (syncItem != null) syncItem.ReleaseEntry();
			Logger.Log(StringConsts.SYNC_FAILED + " {0}: {1}", this.DisplayName, e.Message);
			_retryPolicy.IncreaseRetryDelay();
		}
	}

	/// <summary>
	/// Branches on ItemType and ItemState. Acknowledge runs only after the API call returns or
	/// ObjectNotFound is ignored, so any other error leaves the item state in place.
	/// </summary>
	private void UploadChange(PendingChange record)
	{
		// Creations tolerate no error at all. A record whose type and state match no branch, such
		// as an SSG change that is not an edit, returns without acknowledging or throwing.
		if (record.ItemType == SyncItemType.Snippet)
		{
			if (record.ItemState == ChangeAction.New)
			{
				Logger.Log("Sync (up): Uploading snippet...");
				_api.CreateSnippet((SnippetContract)record.ItemData, record.EntryCreatedDate);
				record.Acknowledge();
				return;
			}
			else
			{
				if (record.ItemState == ChangeAction.Edited)
				{
					Logger.Log("Sync (up): Setting snippet properties...");
					try
					{
						_api.UpdateSnippet(record.ItemKey, (FieldEditActionContainer)record.ItemData, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Failed to update snippet.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
				else if (record.ItemState == ChangeAction.Deleted)
				{
					Logger.Log("Sync (up): Deleting a snippet...");
					try
					{
						_api.DeleteSnippet(record.ItemKey, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Failed to update snippet.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
			}
		}
		else if (record.ItemType == SyncItemType.SidebarItem)
		{
			if (record.ItemState == ChangeAction.New)
			{
				Logger.Log("Sync (up): Uploading group...");
				_api.CreateSidebarItem((SidebarItemContract)record.ItemData, record.EntryCreatedDate);
				record.Acknowledge();
				return;
			}
			else
			{
				if (record.ItemState == ChangeAction.Edited)
				{
					Logger.Log("Sync (up): Setting group properties...");
					try
					{
						_api.UpdateSidebarItem(record.ItemKey, (FieldEditActionContainer)record.ItemData, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Failed to upload a snippet or group.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
				else if (record.ItemState == ChangeAction.Deleted)
				{
					Logger.Log("Sync (up): Deleting a group...");
					try
					{
						_api.DeleteSidebarItem(record.ItemKey, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Failed to upload a snippet or group.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
			}
		}
		else if (record.ItemType == SyncItemType.Label)
		{
			if (record.ItemState == ChangeAction.New)
			{
				Logger.Log("Sync (up): Uploading label...");
				_api.CreateLabel((LabelContract)record.ItemData, record.EntryCreatedDate);
				record.Acknowledge();
				return;
			}
			else
			{
				if (record.ItemState == ChangeAction.Edited)
				{
					Logger.Log("Sync (up): Setting label...");
					try
					{
						_api.UpdateLabel(record.ItemKey, (FieldEditActionContainer)record.ItemData, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Updating label failed.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
				else if (record.ItemState == ChangeAction.Deleted)
				{
					Logger.Log("Sync (up): Deleting a label...");
					try
					{
						_api.DeleteLabel(record.ItemKey, record.EntryCreatedDate);
					}
					catch (ApiErrorException e)
					{
						Logger.Log("Sync (up): Updating label failed.");
						if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
					}
					record.Acknowledge();
					return;
				}
			}
		}
		else if (record.ItemType == SyncItemType.SSG && record.ItemState == ChangeAction.Edited)
		{
			Logger.Log("Sync (up): Setting shared group properties...");
			try
			{
				_api.UpdateHighlight(record.ItemKey, (FieldEditActionContainer)record.ItemData, record.EntryCreatedDate);
			}
			catch (ApiErrorException e)
			{
				Logger.Log("Sync (up): Updating shared group failed.");
				if (e.GetApiErrorCode() != ApiErrorEnum.ObjectNotFound) throw; // we might have already deleted it. so its okay.
			}
			record.Acknowledge();
		}
	}

	/// <summary>
	/// Unhooks all event handlers; a failure is logged and swallowed so that finalization
	/// completes.
	/// </summary>
	protected override void FinalizeWork()
	{
		try
		{
			this.RemoveCallbacks();
		}
		catch (Exception e)
		{
			Logger.Log("SyncVM: Failed to dispose.", e);
		}
	}

	private void RemoveCallbacks()
	{
		AppServices.CurrentOrNull.Exit -= this.App_Exit;
		AppServices.CurrentOrNull.WPFAuthenticationActivatedCallback -= this.WPFAuthenticationActivated;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_SignedIn -= this.Authentication_SignedIn;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_SignedOut -= this.Authentication_SignedOut;
		AppServices.CurrentOrNull.GlobalWPFAuthentication_UserDetailsLoaded -= this.Authentication_UserDetailsLoaded;

		// Removing through a newly created delegate works because delegates compare equal by
		// target and method.
		_dm.Settings.CustomPropertyValueChanged -= new SettingChangedHandler(this.Settings_CustomPropertyValueChanged);
		_dm.SyncQueue.RemoveCommandQueueChangedHandler(this.SyncQueue_CommandQueueChanged);
	}
}

/// <summary>
/// Tracks the delay before the next sync run and whether the last counted outcome was an error, so
/// that repeated errors back off exponentially.
/// </summary>
sealed class SyncRetryPolicy
{
	TimeSpan _timeBeforeNextRun;
	/// <summary>
	/// Decides whether the next error doubles the current delay or starts from the first-error
	/// delay.
	/// </summary>
	bool _wasError;

	public SyncRetryPolicy()
	{
		_timeBeforeNextRun = DefaultSettings.DefaultTimeBeforeNextRun;
		_wasError = false;
	}

	public TimeSpan GetDelay()
	{
		return _timeBeforeNextRun;
	}

	/// <summary>This should be called after each successful call.</summary>
	public void ResetRetry()
	{
		_wasError = false;
		_timeBeforeNextRun = DefaultSettings.DefaultTimeBeforeNextRun;
	}

	public void SetFailureDelay()
	{
		// Clearing the flag means an error after this special wait restarts at the first-error
		// delay.
		_wasError = false;
		_timeBeforeNextRun = DefaultSettings.SpecialWaitTimeBeforeNextRun;
	}

	/// <summary>This should be called whenever there was some error.</summary>
	public void IncreaseRetryDelay()
	{
		// Example: with a first-error delay of 1 minute, successive errors give 1, 2, 4 and 8
		// minutes and so on, until MaxTimeBeforeNextRun caps the value.
		if (_wasError)
		{
			_timeBeforeNextRun = TimeSpan.FromMinutes(_timeBeforeNextRun.TotalMinutes * 2);
			if (_timeBeforeNextRun > DefaultSettings.MaxTimeBeforeNextRun)
				_timeBeforeNextRun = DefaultSettings.MaxTimeBeforeNextRun;
			return;
		}

		_wasError = true;
		_timeBeforeNextRun = DefaultSettings.FirstErrorTimeBeforeNextRun;
	}

	/// <summary>Used when there is nothing left to synchronize.</summary>
	public void SetNoRetry()
	{
		_wasError = false;
		// The flag is cleared here, so TimeSpan.MaxValue is never doubled; the next error restarts
		// at the first-error delay.
		_timeBeforeNextRun = TimeSpan.MaxValue;
	}
}
