using System;
using System.IO;
using System.Linq;
using Allania.BodyCam.Sync.ViewModels;

namespace Allania.BodyCam.Sync.Engines.MetaData
{
    public static class MetaDataEngine
    {
        /// <summary>
        /// Reads the camera's METADATA.TXT, one "file name,category" line per media file, into at
        /// most count entries. A category is matched by its letters alone, ignoring case, so
        /// "Hit and Run - With Injuries" is HitandRunWithInjuries; an unknown one is Category.
        /// </summary>
        public static MetaDataInfo[] ParseMetaData(IDeviceFileViewModel device, int count)
        {
            var file = device.DeviceFileStatisticsModel.DeviceMetaDataFiles?.FirstOrDefault();
            if (file == null)
            {
                return new MetaDataInfo[0];
            }
            return File.ReadAllLines(file)
                .Select(line => line.Split(new[] { ',' }, 2))
                .Where(fields => fields[0].Trim().Length > 0)
                .Take(count)
                .Select(fields =>
                {
                    classification category;
                    var letters = fields.Length > 1 ? new string(fields[1].Where(char.IsLetter).ToArray()) : "";
                    return new MetaDataInfo
                    {
                        FileName = fields[0].Trim(),
                        Classification = Enum.TryParse(letters, true, out category) ? category : classification.Category
                    };
                }).ToArray();
        }
    }
}
