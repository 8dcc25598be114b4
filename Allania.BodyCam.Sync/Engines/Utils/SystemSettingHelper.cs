using System.IO;

namespace Allania.BodyCam.Sync.Engines.Utils
{
    public static class SystemSettingHelper
    {
        public static void WriteFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }
}
