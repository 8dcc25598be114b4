namespace Allania.BodyCam.Sync.Engines.LicenseControl
{
    /// <summary>
    /// The licence service's refusals; Value is the reply's text.
    /// </summary>
    public class ValReturnApi
    {
        public static readonly ValReturnApi NotFound = new ValReturnApi("NotFound");
        public static readonly ValReturnApi InActive = new ValReturnApi("InActive");
        public static readonly ValReturnApi Activated = new ValReturnApi("Activated");
        public static readonly ValReturnApi Expired = new ValReturnApi("Expired");
        public static readonly ValReturnApi InvalidData = new ValReturnApi("InvalidData");
        public static readonly ValReturnApi Fail = new ValReturnApi("Fail");

        private ValReturnApi(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
