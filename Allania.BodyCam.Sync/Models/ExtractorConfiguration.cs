using DALROTO.Middleware.GlobalConfigurationManager.Configuration.Property;

namespace Allania.BodyCam.Sync.Models
{
    /// <summary>
    /// The global configuration, read from the registry through the configuration manager.
    /// </summary>
    public class ExtractorConfiguration
    {
        public FileSystemSetting FileSystemSetting { get; set; }
    }
}
