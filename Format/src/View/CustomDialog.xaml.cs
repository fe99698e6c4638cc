using System.Windows;
using FormatFactory.Utility;

namespace Format.View
{
    /// <summary>
    /// A message with OK, and Cancel when asked; DialogResult is true for OK.
    /// </summary>
    public partial class CustomDialog : Window
    {
        /// <summary>
        /// Asks to choose an output format first.
        /// </summary>
        public CustomDialog()
            : this(LanguageHelper.GetValue("ChooseFormatTitle"), LanguageHelper.GetValue("ChooseFormatRemind"))
        {
        }

        public CustomDialog(string title, string message)
            : this(title, message, false)
        {
        }

        public CustomDialog(string title, string message, bool showCancel)
        {
            InitializeComponent();
            Title = title;
            this.message.Text = message;
            cancel.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
