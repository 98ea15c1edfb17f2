/*
 * Offers a text box above a list box inside a DockPanel. Each keystroke refreshes the list's
 * filter, which keeps either every item or only those ItemFilter accepts. Pressing Enter, clicking
 * or pressing Enter in the list all go through Choose, which stores the item and calls the
 * listeners added with RegisterSelectedItemChanged. The Down key hands the focus from the text to
 * the first listed item.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;

namespace Snippets.View
{
    /// <summary>
    /// A text box over the list of its items: typing filters the list (with ItemFilter in the
    /// Custom mode); Enter or a click chooses an item, which sets SelectedItem and tells the
    /// registered listeners.
    /// </summary>
    public class AutoCompleteBoxEx : DockPanel
    {
        private readonly TextBox _text = new TextBox();
        private readonly ListBox _list = new ListBox();
        private Action _selectedItemChanged;
        private object _selectedItem;

        public AutoCompleteBoxEx()
        {
            // The text box is docked at the top, and the list, added last, fills the remaining
            // space because a DockPanel fills with its last child by default.
            SetDock(_text, Dock.Top);
            Children.Add(_text);
            Children.Add(_list);
            // Refresh runs the filter again with the new text; without it, the list would keep
            // matching the old text.
            _text.TextChanged += (sender, e) => _list.Items.Refresh();
            _text.PreviewKeyDown += OnTextKeyDown;
            _list.MouseLeftButtonUp += (sender, e) => Choose(_list.SelectedItem);
            _list.KeyDown += (sender, e) => { if (e.Key == Key.Enter) Choose(_list.SelectedItem); };
            // In any mode but Custom, every item passes. In Custom mode the typed text and the
            // item go to ItemFilter; for example, ItemFilter("ab", item) returning false hides
            // that item.
            _list.Items.Filter = item => FilterMode != AutoCompleteFilterMode.Custom || ItemFilter(_text.Text, item);
        }

        public IEnumerable ItemsSource
        {
            get { return _list.ItemsSource; }
            set
            {
                _list.ItemsSource = value;
                // The same rule is set again once a new source is given, so the list filtered
                // after the change follows the current mode and text.
                _list.Items.Filter = item => FilterMode != AutoCompleteFilterMode.Custom || ItemFilter(_text.Text, item);
            }
        }

        public AutoCompleteFilterMode FilterMode { get; set; }

        public Func<string, object, bool> ItemFilter { get; set; }

        public object SelectedItem
        {
            get { return _selectedItem; }
        }

        public void RegisterSelectedItemChanged(Action listener)
        {
            _selectedItemChanged += listener;
        }

        public void UnregisterSelectedItemChanged(Action listener)
        {
            _selectedItemChanged -= listener;
        }

        /// <summary>
        /// The new keyword hides the panel's Focus, so callers put the caret in the text box and
        /// not on the panel.
        /// </summary>
        public new bool Focus()
        {
            return _text.Focus();
        }

        private void OnTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter takes the item selected in the list, otherwise the first item still shown
                // after filtering, otherwise null, which Choose ignores. For example, with three
                // items listed and none selected, the first one is chosen.
                Choose(_list.SelectedItem ?? (_list.Items.Count > 0 ? _list.Items[0] : null));
            }
            else if (e.Key == Key.Down && _list.Items.Count > 0)
            {
                // The first item is selected and focused so the arrow keys go on moving within the
                // list.
                _list.SelectedIndex = 0;
                ((ListBoxItem)_list.ItemContainerGenerator.ContainerFromIndex(0)).Focus();
            }
        }

        private void Choose(object item)
        {
            // A null choice is dropped, so SelectedItem keeps the previous item and no listener is
            // called.
            if (item == null) return;
            _selectedItem = item;
            if (_selectedItemChanged != null) _selectedItemChanged();
        }
    }
}
