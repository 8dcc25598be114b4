/*
 * Shows the given alert text as the label content of a device-not-registered panel.
 */
using System.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    public partial class UcDeviceNotRegisteredWindowView : UserControl
    {
        public UcDeviceNotRegisteredWindowView(string alert)
        {
            InitializeComponent();
            _lblDevRegAlert.Content = alert;
        }
    }
}
