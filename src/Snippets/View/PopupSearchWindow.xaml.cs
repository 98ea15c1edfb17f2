/*
 * Lets the user search non-removed snippets and pastes the chosen snippet's code by putting it on
 * the clipboard and sending a paste keystroke. Loading fills and configures the search box.
 * Choosing an item records it and closes the window, while Escape or losing activation closes it
 * with nothing chosen. The paste runs in OnClosed, so every way out of the window passes through
 * it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Snippets.Storage;
using Snippets.ViewModels;

namespace Snippets.View
{
    /// <summary>
    /// Interaction logic for PopupSearchWindow.xaml
    /// </summary>
    public sealed partial class PopupSearchWindow {

        /// <summary>
        /// Stays null unless an item was chosen, and in that case OnClosed pastes nothing.
        /// </summary>
        private SnippetVM _selectedSnippet;
        /// <summary>
        /// Lets Close call base.Close only once, however many handlers ask to close.
        /// </summary>
        private bool _wasClosed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupSearchWindow"/> class.
        /// </summary>
        public PopupSearchWindow()
        {
            InitializeComponent();

            _selectedSnippet = null;
            _wasClosed = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            searchBox.ItemsSource =
                AppServices.GetStorage().GetAllSnippets(s => s.DateRemoved == null).
                    Select(SnippetVM.CreateFor);
            searchBox.FilterMode = AutoCompleteFilterMode.Custom;
            // Keeps an item when SnippetVM.Matches accepts the typed keyword, in place of the
            // box's built-in matching.
            searchBox.ItemFilter = (keyword, model) => ((SnippetVM)model).Matches(keyword);
            searchBox.RegisterSelectedItemChanged(OnSnippetChosen);
        }

        private void OnSnippetChosen()
        {
            if (searchBox.SelectedItem != null)
            {
                _selectedSnippet = (SnippetVM)searchBox.SelectedItem;
                searchBox.UnregisterSelectedItemChanged(OnSnippetChosen);
                Close();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            searchBox.Focus();
        }

        private void OnDeactivated(object sender, EventArgs e)
        {
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            if (_selectedSnippet == null || string.IsNullOrEmpty(_selectedSnippet.Code))
            {
                return;
            }
            var oldClipboardValue = ClipboardHelper.GetTextSafe();
            ClipboardHelper.SetTextSafe(_selectedSnippet.Code);
            // Shift+Insert pastes, and SendWait returns once the keystroke is processed, so the
            // old clipboard text is restored only after the snippet has been pasted.
            System.Windows.Forms.SendKeys.SendWait("+{INSERT}");
            ClipboardHelper.SetTextSafe(oldClipboardValue);
        }

        private void Close()
        {
            if (_wasClosed)
            {
                return;
            }

            _wasClosed = true;
            base.Close();
        }
    }
}
