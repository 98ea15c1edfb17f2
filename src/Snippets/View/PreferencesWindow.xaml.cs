/*
 * Runs the preferences dialog, which is owned by the main window. Loading attaches a
 * selection-highlight behavior to the highlights grid and binds the preview text's font to the two
 * editor font labels. Closing disposes that behavior.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Snippets.ViewModels;

namespace Snippets.View
{
    /// <summary>
    /// Interaction logic for PreferencesWindow.xaml
    /// </summary>
    public sealed partial class PreferencesWindow
    {
        private InactiveSelectionBehavior _selectionHighlighter;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferencesWindow"/> class.
        /// </summary>
        public PreferencesWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _selectionHighlighter = new InactiveSelectionBehavior(highlightsGrid);

            // Binding by element name makes the preview use the font family and size of the labels
            // and change whenever they do.
            var fontFamilyBinding = new Binding();
            fontFamilyBinding.ElementName = "EditorFontFamilyLabel";
            fontFamilyBinding.Path = new PropertyPath("FontFamily");
            previewText.SetBinding(TextBlock.FontFamilyProperty, fontFamilyBinding);

            var fontSizeBinding = new Binding();
            fontSizeBinding.ElementName = "EditorFontSizeLabel";
            fontSizeBinding.Path = new PropertyPath("FontSize");
            previewText.SetBinding(TextBlock.FontSizeProperty, fontSizeBinding);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The behavior is created only in OnLoaded, so it is null if the window closes before
            // loading.
            if (_selectionHighlighter != null)
            {
                _selectionHighlighter.Dispose();
            }
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
