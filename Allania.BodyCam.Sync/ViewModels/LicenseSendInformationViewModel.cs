namespace Allania.BodyCam.Sync.ViewModels
{
    /// <summary>
    /// What an activation sends to the licence service.
    /// </summary>
    public class LicenseSendInformationViewModel
    {
        public SendLicenseDataModel SendLicenseData { get; set; } = new SendLicenseDataModel();
    }

    public class SendLicenseDataModel
    {
        public string Email { get; set; }
        public string LicenseCode { get; set; }
        public string LicenseKey { get; set; }
        public string SoftwareType { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public string MachineName { get; set; }
    }
}
