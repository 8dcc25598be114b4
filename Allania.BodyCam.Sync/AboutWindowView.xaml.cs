/*
 * Fills the about panel when it is built. It shows the assembly version, then reads the license
 * file; when license information comes back, it shows the registered email, the license code and
 * the expiry text. Any exception in these steps is logged, and the labels not yet set keep their
 * XAML content.
 */
using FirstFloor.ModernUI.Presentation;
using Allania.BodyCam.Sync.Engines;
using Allania.BodyCam.Sync.Engines.LicenseControl;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Allania.BodyCam.Sync
{
    public partial class UcAbout : UserControl
    {
        public UcAbout()
        {
            InitializeComponent();

            try
            {
                System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
               
                _lblVersion.Content = "VERSION : " +(ver.Major + "." + ver.Minor + "." + ver.Build);
                LicenseGetInformationViewModels vm = LicenseControlEngines.GetLicenseInformation(LicenseControlEngines.GetLicenseFile());
                
                if (vm != null)
                {
                    lblEmail.Content = vm.registeredEmail;
                    lblRefNo.Content = vm.licenseCode;

                    string dateToChange = LicenseControlEngines.DurationExpiryDate(vm.expiredDate == null ? null : vm.expiredDate);
                    DateTime date;
                    // The expiry text is reformatted as MMM-dd-yyyy only when it parses as a date;
                    // otherwise the returned text is shown as it is.
                    if (DateTime.TryParse(dateToChange, out date))
                    {
                        lblExpiryDate.Content = DateTime.Parse(dateToChange).ToString("MMM-dd-yyyy");
                    }
                    else
                        lblExpiryDate.Content = dateToChange;

                   
                }

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error  UcAbout " + ex.Message + ex.StackTrace);
            }

            
        }
    }
}
