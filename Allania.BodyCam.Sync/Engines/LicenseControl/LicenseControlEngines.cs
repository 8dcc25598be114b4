using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Allania.BodyCam.Sync.Engines.Log4Net;
using Allania.BodyCam.Sync.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Allania.BodyCam.Sync.Engines.LicenseControl
{
    public static class LicenseControlEngines
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The installed licence file, a .lic file in the licence folder, or null.
        /// </summary>
        public static string GetLicenseFile()
        {
            var folder = RetrievedLocal.GetPathLicense();
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.lic").FirstOrDefault() : null;
        }

        /// <summary>
        /// The licence saved in the file; null when there is no file or it does not read.
        /// </summary>
        public static LicenseGetInformationViewModels GetLicenseInformation(string file)
        {
            try
            {
                return file == null || !File.Exists(file) ? null : JsonConvert.DeserializeObject<LicenseGetInformationViewModels>(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                Log4NetEngine.WriteLog4Net(Log4NetEngine.LogType.Error, "Error GetLicenseInformation " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The expiry date's text while it lies ahead, else "Expired", or "Unknown" with no date.
        /// </summary>
        public static string DurationExpiryDate(string expiredDate)
        {
            DateTime expiry;
            if (!DateTime.TryParse(expiredDate, out expiry))
            {
                return "Unknown";
            }
            return expiry > DateTime.Now ? expiredDate : "Expired";
        }

        /// <summary>
        /// Posts the activation data as JSON and gives back the reply's text.
        /// </summary>
        public static async Task<string> PostDataApi(SendLicenseDataModel data, string url)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            using (var response = await Client.PostAsync(url, content))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }

        public static bool IsValidJson(string text)
        {
            try
            {
                return JToken.Parse(text) is JObject;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
