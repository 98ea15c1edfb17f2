using System.Windows;

namespace Snippets.View
{
    /// <summary>
    /// Asks for one line of text: ShowDialog gives true on OK, and Text holds what was typed.
    /// </summary>
    public partial class InputBoxWindow : Window
    {
        public InputBoxWindow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return inputTextBox.Text; }
            set
            {
                inputTextBox.Text = value;
                inputTextBox.SelectAll();
            }
        }

        private void OnOkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
