namespace Allania.BodyCam.Sync.ViewModels
{
    /// <summary>
    /// The licence as the service's reply, saved in the licence file, gives it.
    /// </summary>
    public class LicenseGetInformationViewModels
    {
        public string registeredEmail { get; set; }
        public string licenseCode { get; set; }
        public string expiredDate { get; set; }
    }
}
