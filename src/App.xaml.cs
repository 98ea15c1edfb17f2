using System;
using System.Windows;
using System.Windows.Threading;
using Snippets.Base.HotKeys;
using Snippets.View;
using Snippets.ViewModels;

namespace Snippets
{
    /// <summary>
    /// The program's start. The store is initialized first, because the first-run window and the
    /// main window build on it; then come the tray, the upload side and the global hot keys. The
    /// program ends when the main window closes.
    /// </summary>
    public partial class App : Application
    {
        private TrayIconManager _tray;
        private StorageRepository _repository;
        private SyncController _sync;
        private GlobalHotKeys _hotKeys;

        // The sync job and the tray listen to them.
        public event Action WPFAuthenticationActivatedCallback;
        public event Action GlobalWPFAuthentication_SignedIn;
        public event Action GlobalWPFAuthentication_SignedOut;
        public event Action GlobalWPFAuthentication_UserDetailsLoaded;
        public event Action GlobalWPFAuthentication_UserDetails_PropertyChanged;

        private void OnStartup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, args) => Dispatcher.Invoke(() => ReportCrash(args.ExceptionObject));
            DispatcherUnhandledException += OnDispatcherUnhandledException;

            SnippetStore store = SnippetStore.GetInstance();
            store.Initialize();

            if (!store.Settings.Install_SuppressDefaultSnippetsGenerationWindow)
            {
                new StartUpWindow().ShowDialog();
            }

            View.MainWindow window = new View.MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();

            _tray = new TrayIconManager();

            _repository = new StorageRepository(SignatureMethod.HmacSha1, store.Settings);
            _repository.SetCredentialProvider(new TokenProvider(store, _repository, new LoginGate()));
            _sync = new SyncController(_repository, store);
            store.Settings.CustomPropertyValueChanged += new SettingChangedHandler(OnSettingChanged);

            RegisterHotKeys();
        }

        /// <summary>
        /// Preferences may change the hot keys at any time; they are registered anew.
        /// </summary>
        private void RegisterHotKeys()
        {
            ISettingsAccessor settings = SnippetStore.GetInstance().Settings;
            if (_hotKeys != null) _hotKeys.Dispose();
            _hotKeys = new GlobalHotKeys(MainWindow, OnHotKey);
            _hotKeys.Register(settings.UI_HotKeys_NewSnippet, HotKeyUIActionEnum.NewSnippet);
            _hotKeys.Register(settings.UI_HotKeys_PopupSearch, HotKeyUIActionEnum.ShowPopupSearch);
        }

        /// <summary>
        /// The sync controller disposes itself when uploads are turned off; turning them on again
        /// starts a new one. A changed hot key is registered at once.
        /// </summary>
        private void OnSettingChanged(SettingKey key, object oldValue, object newValue)
        {
            if (key == SettingKey.UI_HotKeys_NewSnippet || key == SettingKey.UI_HotKeys_PopupSearch)
                RegisterHotKeys();
            if (key != SettingKey.Sync_IsEnabled) return;
            if (!(bool)newValue) _sync = null;
            else if (_sync == null) _sync = new SyncController(_repository, SnippetStore.GetInstance());
        }

        private void OnHotKey(HotKeyUIActionEnum action)
        {
            if (action == HotKeyUIActionEnum.ShowPopupSearch)
            {
                new PopupSearchWindow().Show();
                return;
            }
            MainWindowActions.DisplayWindow_OnMainThread();
            ((MainWindowVM)MainWindow.DataContext).NewSnippetCommand.Execute(string.Empty);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            ReportCrash(e.Exception);
            Shutdown();
        }

        /// <summary>
        /// The crash dialog offers to send the log, unless the settings suppress it.
        /// </summary>
        private void ReportCrash(object exception)
        {
            Logger.Log(exception);
            if (!SnippetStore.GetInstance().Settings.App_SuppressCrashDialog)
            {
                new CrashDialog().ShowDialog();
            }
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            if (_hotKeys != null) _hotKeys.Dispose();
            if (_tray != null) _tray.Dispose();
            SnippetStore.GetInstance().Dispose();
        }
    }
}
