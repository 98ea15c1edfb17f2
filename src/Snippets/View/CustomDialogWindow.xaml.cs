using System.Windows;
using System.Windows.Media;

namespace Snippets.View
{
    /// <summary>
    /// A modal question with a Yes and a No answer: ShowDialog gives true for Yes, false for No and
    /// null when the window is closed.
    /// </summary>
    public partial class CustomDialogWindow : Window
    {
        public CustomDialogWindow()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return messageText.Text; }
            set { messageText.Text = value; }
        }

        /// <summary>
        /// Shows the image resource under the key; a key with no image leaves the image empty.
        /// </summary>
        public void SetIconResource(string key)
        {
            iconImage.Source = TryFindResource(key) as ImageSource;
        }

        /// <summary>
        /// The text of the answer that goes on (the Yes button).
        /// </summary>
        public void OverrideYesText(string text)
        {
            yesButton.Content = text;
        }

        public void OverrideNoText(string text)
        {
            noButton.Content = text;
        }

        private void OnYesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
