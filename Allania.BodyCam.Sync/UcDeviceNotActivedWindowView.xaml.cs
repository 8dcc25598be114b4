using System.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    public partial class UcDeviceNotActivedWindowView : UserControl
    {
        public UcDeviceNotActivedWindowView(string alert)
        {
            InitializeComponent();
            _lblDevActAlert.Content = alert;
        }
    }
}
