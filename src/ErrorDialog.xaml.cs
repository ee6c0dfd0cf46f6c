/*
 * Lets the user pick how to handle an error and hands the choice back through a task. Each button
 * click closes the popup given to the constructor, then completes the task with the matching
 * s3eErrorResultType value as an int, so code waiting on the task resumes with that choice. The
 * parameterless constructor leaves both fields null, so its buttons do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

using s3e_native;

namespace Evnoren.App
{
    public partial class ErrorDialog : UserControl
    {
        public ErrorDialog(TaskCompletionSource<int> tcs, Popup p)
        {
            m_popup = p;
            m_tcs = tcs;
            InitializeComponent();
            
        }

        public ErrorDialog()
        {
            m_tcs = null;
            InitializeComponent();

        }


        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (m_tcs != null)
            {
                m_popup.IsOpen = false;
                m_tcs.SetResult((int)s3eErrorResultType.S3E_ERROR_RESULT_CONTINUE);
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            if (m_tcs != null)
            {
                m_popup.IsOpen = false;
                m_tcs.SetResult((int)s3eErrorResultType.S3E_ERROR_RESULT_STOP);
            }
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            if (m_tcs != null)
            {
                m_popup.IsOpen = false;
                m_tcs.SetResult((int)s3eErrorResultType.S3E_ERROR_RESULT_IGNORE);
            }
        }

        /// <summary>
        /// Null when built without arguments; each click handler checks it before touching the
        /// popup.
        /// </summary>
        TaskCompletionSource<int> m_tcs;
        Popup                     m_popup;


    }

}
