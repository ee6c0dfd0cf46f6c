/*
 * Starts the application and makes a phone page frame its root visual.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace Evnoren.App
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            RootVisual = new PhoneApplicationFrame();
        }
    }
}
