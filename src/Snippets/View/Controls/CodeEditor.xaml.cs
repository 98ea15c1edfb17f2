using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.View.Controls
{
    /// <summary>
    /// The snippet's code with a line-number gutter. Text is written back to its binding when the
    /// editor loses the focus, so a snippet is not saved on every key. The font and word wrap
    /// follow the preferences.
    /// </summary>
    public partial class CodeEditor : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CodeEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged, null, false, System.Windows.Data.UpdateSourceTrigger.Explicit));

        private readonly LineNumberGenerator _lineNumbers;

        public CodeEditor()
        {
            InitializeComponent();
            _lineNumbers = new LineNumberGenerator(codeBox);
            ApplySettings();
            AppServices.GetStorage().Settings.CustomPropertyValueChanged += new SettingChangedHandler(OnSettingChanged);
        }

        private void OnSettingChanged(SettingKey key, object oldValue, object newValue)
        {
            if (key == SettingKey.UI_CodeEditor_FontName || key == SettingKey.UI_CodeEditor_FontSize || key == SettingKey.UI_CodeEditor_WordWrap)
                ApplySettings();
        }

        /// <summary>
        /// Wrapped lines need the width of the view, so the horizontal scroll bar is off then.
        /// </summary>
        private void ApplySettings()
        {
            ISettingsAccessor settings = AppServices.GetStorage().Settings;
            codeBox.FontFamily = new FontFamily(settings.UI_CodeEditor_FontName);
            codeBox.FontSize = settings.UI_CodeEditor_FontSize;
            bool wrap = settings.UI_CodeEditor_WordWrap;
            codeBox.TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
            scroller.HorizontalScrollBarVisibility = wrap ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public new bool Focus()
        {
            return codeBox.Focus();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CodeEditor editor = (CodeEditor)d;
            if (editor.codeBox.Text != (string)e.NewValue)
                editor.codeBox.Text = (string)e.NewValue;
        }

        private void OnCodeBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            gutter.Text = _lineNumbers.GetLineNumbersText();
        }

        private void OnCodeBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            gutter.Text = _lineNumbers.GetLineNumbersText();
        }

        /// <summary>
        /// Only a changed text reaches the binding.
        /// </summary>
        private void OnCodeBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (codeBox.Text == (Text ?? string.Empty))
                return;
            Text = codeBox.Text;
            System.Windows.Data.BindingExpression binding = GetBindingExpression(TextProperty);
            if (binding != null)
                binding.UpdateSource();
        }
    }
}
