namespace DALROTO.Middleware.GlobalConfigurationManager.Configuration.Property
{
    /// <summary>
    /// The file server that recordings are stored on, and the account that writes there.
    /// </summary>
    public class FileSystemSetting
    {
        public string IpAddress { get; set; }
        public string Path { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
