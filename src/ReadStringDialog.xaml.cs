/*
 * Shows a text prompt as an overlay inside a given panel and hands the entered string back through
 * a TaskCompletionSource. The constructor builds the control, inserts it into the panel and
 * focuses the entry box. Whichever button is pressed removes the control and completes the task:
 * OK gives the text and Cancel gives null. The flags choose between a masked password box and a
 * plain text box, and for the plain box they pick at most one keyboard input scope.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Evnoren.App
{
    public partial class ReadStringDialog : UserControl
    {
        public ReadStringDialog(string prompt, string defaultValue, int flags, Panel panel, TaskCompletionSource<string> tcs)
        {
            m_panel = panel;
            m_tcs = tcs;
            InitializeComponent();

            PromptText.Text = prompt;
            // The password flag takes precedence, so when it is set the email, URL and number
            // flags are ignored.
            m_password = (flags & (int)s3eOSReadString.s3eKeypadStyles.S3E_OSREADSTRING_FLAG_PASSWORD) != 0;
            if (m_password)
            {
                EntryText.Visibility = Visibility.Collapsed;
                EntryPassword.Visibility = Visibility.Visible;
                EntryPassword.Password = defaultValue;
            }
            else
            {
                EntryText.Text = defaultValue;
                // Only the first matching flag is applied, in the order email, URL, number; for
                // example, flags holding both URL and NUMBER give the Url scope.
                if ((flags & (int)s3eOSReadString.s3eKeypadStyles.S3E_OSREADSTRING_FLAG_EMAIL) != 0)
                    SetInputScope(InputScopeNameValue.EmailSmtpAddress);
                else if ((flags & (int)s3eOSReadString.s3eKeypadStyles.S3E_OSREADSTRING_FLAG_URL) != 0)
                    SetInputScope(InputScopeNameValue.Url);
                else if ((flags & (int)s3eOSReadString.s3eKeypadStyles.S3E_OSREADSTRING_FLAG_NUMBER) != 0)
                    SetInputScope(InputScopeNameValue.Number);
            }

            // The dialog puts itself into the caller's panel, and the button handlers take it out
            // again.
            m_panel.Children.Add(this);
            if (m_password)
                EntryPassword.Focus();
            else
                EntryText.Focus();
        }

        /// <summary>
        /// Replaces the plain text box's whole input scope with this single name; the password box
        /// is left untouched.
        /// </summary>
        private void SetInputScope(InputScopeNameValue value)
        {
            InputScope scope = new InputScope();
            scope.Names.Add(new InputScopeName() { NameValue = value });
            EntryText.InputScope = scope;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The control is removed before the task completes, so code awaiting the task resumes
            // with the dialog already gone.
            m_panel.Children.Remove(this);
            m_tcs.SetResult(m_password ? EntryPassword.Password : EntryText.Text);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_panel.Children.Remove(this);
            // Null marks a cancel, so callers can tell it apart from OK on an empty box, which
            // gives an empty string.
            m_tcs.SetResult(null);
        }

        TaskCompletionSource<string> m_tcs;
        Panel                        m_panel;
        bool                         m_password;
    }
}
