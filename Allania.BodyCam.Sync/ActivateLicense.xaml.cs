/*
 * Runs software licence activation from a window that collects an email, a licence code and a
 * licence key. Activate stays disabled until all three boxes hold more than "" or " ". A click
 * locks the inputs and validates them. It then checks write access to the licence folder and posts
 * the fields, plus this machine's IP, host name and MAC, to the URL stored in the ApiSWLicenses
 * app setting. A response that passes CheckIsValidResponse is saved as "<code>.lic", and the
 * application relaunches itself. Closing this window shuts down the whole application.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Allania.BodyCam.Sync.Control;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.Engines.LicenseControl;
using Allania.BodyCam.Sync.Engines.Utils;
using Allania.BodyCam.Sync.ViewModels;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// Interaction logic for ActivateLicenseView.xaml
    /// </summary>
    public partial class ActivateLicenseView : ModernWindow
    {
        /// <summary>
        /// One request object lives for the life of the window. Every click overwrites all seven of
        /// its fields before posting, so a retry never sends values left over from an earlier
        /// attempt.
        /// </summary>
        private LicenseSendInformationViewModel licenseInformationViewModel = new LicenseSendInformationViewModel();

        public ActivateLicenseView()
        {
            InitializeComponent();
            // Activate starts disabled. The three TextChanged subscriptions below are what enable
            // it later, through CheckControlActivate.
            DefaultControl();


            this.BtnActivate.Click += new System.Windows.RoutedEventHandler((s, ex) =>
            {
                btnActivate_click(s, ex);
            });

            TxtEmail.TextChanged += new TextChangedEventHandler(TxtEmail_OnTextChanged);
            TxtLicenseCode.TextChanged += new TextChangedEventHandler(TxtLicenseCode_OnTextChanged);
            TxtLicenseKey.TextChanged += new TextChangedEventHandler(TxtLicenseKey_OnTextChanged);
        }
        /// <summary>
        /// This is async void, so the try/catch here is the only place its failures are handled.
        /// DisableControl runs first, so every exit except the restart must call EnableControl, or
        /// the form stays locked.
        /// </summary>
        private async void btnActivate_click(object sender, RoutedEventArgs e)
        {
            try
            {
                DisableControl();
                //Check validate data
                if (!ValidateData())
                {
                    EnableControl();
                    return;
                }

                // The file name is the licence code plus ".lic", joined to the folder path by
                // plain concatenation. For example, folder "C:\Lic\" and code "ABC" give
                // "C:\Lic\ABC.lic". The folder path therefore needs its own trailing separator.
                var fileNameLicense = this.TxtLicenseCode.Text + @".lic";
                var pathLicense = RetrievedLocal.GetPathLicense();
                var pathFile = pathLicense + fileNameLicense;

                // Write access is checked before any request is built or posted, so a missing
                // permission stops the flow with nothing sent to the API.
                if (!PermissionControl.HasWritePermission(pathLicense))
                {
                    new MessageDialog("Administrator permission is required to activate software license! Please run the application as Administrator.", "", MessageImageUri.Warning, this);
                    EnableControl();
                    return;
                }


                var url = ConfigurationManager.AppSettings.Get("ApiSWLicenses");
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "url " + url);

                licenseInformationViewModel.SendLicenseData.Email = this.TxtEmail.Text;
                licenseInformationViewModel.SendLicenseData.LicenseCode = this.TxtLicenseCode.Text;
                licenseInformationViewModel.SendLicenseData.LicenseKey = this.TxtLicenseKey.Text;
                licenseInformationViewModel.SendLicenseData.SoftwareType = "BODYCAM_SYNC";

                // The API receives the machine's IP address, host name and MAC address along with
                // the typed credentials.
                IPAddress ipAddress = Extensions.Storage.StorageEngine.GetIP();
                String hostName = RetrievedLocal.GetHostName();
                String macAddress = RetrievedLocal.GetMacAddress();
                licenseInformationViewModel.SendLicenseData.IpAddress = ipAddress.ToString();
                licenseInformationViewModel.SendLicenseData.MacAddress = macAddress;
                licenseInformationViewModel.SendLicenseData.MachineName = hostName;

                //API PostData async then get Data;
                var result = await LicenseControlEngines.PostDataApi(licenseInformationViewModel.SendLicenseData, url);
                // The raw response text is compared against known status strings. Only a response
                // that matches none of them and is valid JSON goes on to be saved.
                if (!CheckIsValidResponse(result.ToString()))
                {
                    EnableControl();
                    return;
                }

                //Wrire File txt
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "path File: " + pathFile);
                // The whole response text becomes the licence file's contents.
                SystemSettingHelper.WriteFile(pathFile, result.ToString());

                new MessageDialog("License activated successfully!", "", MessageImageUri.Success, this);
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "pass --> Activated");

                //Restart Application
                Process.Start(System.Windows.Application.ResourceAssembly.Location);
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // Any exception, from the API call, the file write or elsewhere, shows this
                // dialog, unlocks the form and logs the message, stack trace, inner exception and
                // source.
                new MessageDialog("Unable to activate license! An unexpected error has occurred", "", MessageImageUri.Error, this);
                EnableControl();
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
            }

        }
        /// <summary>
        /// Checks email, then code, then key, and warns about only the first blank one. Only "" and
        /// " " count as blank, so a value of two spaces passes.
        /// </summary>
        private Boolean ValidateData()
        {
            if (TxtEmail.Text == "" || TxtEmail.Text == " ")
            {
                DisplayMsgWarning("Please input Registered Email");
                return false;
            }
            if (TxtLicenseCode.Text == "" || TxtLicenseCode.Text == " ")
            {
                DisplayMsgWarning("Please input License Code");
                return false;
            }
            if (TxtLicenseKey.Text == "" || TxtLicenseKey.Text == " ")
            {
                DisplayMsgWarning("Please input License Key");
                return false;
            }
            return true;
        }
        #region CheckIsValidResponse
        /// <summary>
        /// The status checks run in a fixed order: not found, inactive, already activated, expired,
        /// then invalid data or fail. Each match shows its own warning and returns false. Any other
        /// text must still parse as JSON to return true.
        /// </summary>
        private Boolean CheckIsValidResponse(String resultApi)
        {

            try
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "prepare --> CheckIsValidResponse");
                if (resultApi == ValReturnApi.NotFound.Value)
                {
                    DisplayMsgWarning("Invalid License! Cannot find a valid software license.");
                    return false;
                }

                //Inactive License
                if (resultApi == ValReturnApi.InActive.Value)
                {
                    DisplayMsgWarning("Invalid License! Your license is inactive.");
                    return false;
                }

                //Already Activated
                if (resultApi == ValReturnApi.Activated.Value)
                {
                    DisplayMsgWarning("Invalid License! Your license is already activated.");
                    return false;
                }

                //Expired
                if (resultApi == ValReturnApi.Expired.Value)
                {
                    DisplayMsgWarning("Invalid License! Your license is expired.");
                    return false;
                }

                if (resultApi == ValReturnApi.InvalidData.Value || resultApi == ValReturnApi.Fail.Value)
                {
                    //Data Invalid
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "resultApi == InvalidData || Fail");
                    DisplayMsgWarning("Unable to activate license! An unexpected error has occured.");
                    return false;
                }


                //Errors return require Json format
                if (!LicenseControlEngines.IsValidJson(resultApi))
                {
                    Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "Response Text is not Json format");
                    DisplayMsgWarning("Unable to activate license! An unexpected error has occured.");
                    return false;
                }

                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Info, "pass --> CheckIsValidResponse");
                return true;

            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error CheckIsValidResponse " + ex.Message + ex.StackTrace + ex.InnerException + ex.Source);
                DisplayMsgWarning("Unable to activate license! An unexpected error has occured.");
                return false;
            }
        }
        #endregion

        #region Control Design
        /// <summary>
        /// DisableControl and EnableControl switch all three inputs and the button together, so the
        /// form is either fully locked or fully open.
        /// </summary>
        private void DisableControl()
        {
            TxtLicenseCode.IsEnabled = false;
            TxtEmail.IsEnabled = false;
            TxtLicenseKey.IsEnabled = false;
            BtnActivate.IsEnabled = false;

        }
        private void EnableControl()
        {
            TxtLicenseCode.IsEnabled = true;
            TxtEmail.IsEnabled = true;
            TxtLicenseKey.IsEnabled = true;
            BtnActivate.IsEnabled = true;
        }
        /// <summary>
        /// Enables Activate only when no box is "" or " ". For example, email "a@b" and code "X"
        /// with key " " leave the button disabled. The as TextBox cast is safe here because the
        /// list holds only the three text boxes.
        /// </summary>
        private void CheckControlActivate()
        {
            var listInput = new List<object>();
            listInput.Add(this.TxtEmail);
            listInput.Add(this.TxtLicenseCode);
            listInput.Add(this.TxtLicenseKey);
            foreach (var item in listInput)
            {
                TextBox dynamic_item = item as TextBox;
                if (dynamic_item.Text == "" || dynamic_item.Text == " ")
                {
                    this.BtnActivate.IsEnabled = false;
                    return;
                }
            }
            this.BtnActivate.IsEnabled = true;

        }

        /// <summary>
        /// All three TextChanged handlers re-run the same full check, so editing any box updates
        /// the button based on all three.
        /// </summary>
        private void TxtEmail_OnTextChanged(object sender, RoutedEventArgs e)
        {
            CheckControlActivate();
        }
        private void TxtLicenseCode_OnTextChanged(object sender, RoutedEventArgs e)
        {
            CheckControlActivate();
        }
        private void TxtLicenseKey_OnTextChanged(object sender, RoutedEventArgs e)
        {
            CheckControlActivate();
        }
        private void DefaultControl()
        {
            BtnActivate.IsEnabled = false;
        }
        #endregion

        private void DisplayMsgWarning(String msg)
        {
            new MessageDialog(msg, "", MessageImageUri.Warning, this);
            return;
        }


        /// <summary>
        /// CancelEventArgs is left unchanged, so the window always closes, and closing it ends the
        /// whole application.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
