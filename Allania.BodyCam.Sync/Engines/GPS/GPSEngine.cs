/*
 * Turns GPS track text into timestamped coordinate records for a time window. GetGPSRawData joins
 * the text read from each of a device's GPS files. Each of the three parsers splits that text into
 * lines and keeps those stamped between startTime and endTime. For each kept fix it emits one
 * quoted string holding the offset from startTime as HH:mm:ss and a signed coordinate pair.
 * ParseGPSData and ParseFenixGPSData match lines with the shared static _rx, and each replaces it
 * with its own pattern on every call; ParseHaloGPSData splits on semicolons instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Allania.BodyCam.Sync.Engines.HideVolume;
using Allania.BodyCam.Sync.ViewModels;

namespace Allania.BodyCam.Sync.Engines.GPS
{
    public class GPSEngine
    {

        private static Regex _rx;

        public GPSEngine()
        {
            // Matches a line that begins yyyy-MM-dd HH:mm:ss, followed by two pairs of a
            // hemisphere letter and a decimal, such as N45.501 W73.567; groups 1 to 5 hold the
            // time, first letter, first number, second letter and second number.
            _rx = new Regex(@"^(\d{4}-\d{2}-\d{2}\s+\d{2}:\d{2}:\d{2})\s+(N|W|E|S)(\d+\.\d+)\s+(N|W|E|S)(\d+\.\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Allows you to initialize with a Regex object Useful for unit testing.
        /// </summary>
        public GPSEngine(Regex regex)
        {
            _rx = regex;
        }
        /// <summary>
        /// Appends the text ReadDataFile returns for each of DeviceGPSFiles in list order, with no
        /// separator, so text that does not end in a line break runs into the next file's first
        /// line.
        /// </summary>
        public static string GetGPSRawData(IDeviceFileViewModel device)
        {
            var gpsFileData = new StringBuilder();

            try
            {
                device.DeviceFileStatisticsModel.DeviceGPSFiles.ToList()
                .ForEach(f => gpsFileData.Append(HideVolumeEngine.ReadDataFile(f))
                      );
            }
            catch (Exception e)
            {
                throw e;
            }
            return gpsFileData.ToString();
        }
        /// <summary>
        /// An empty deviceData gives an empty array, lines that fail the pattern add nothing, and
        /// fixes stamped exactly at startTime or endTime are kept.
        /// </summary>
        public static string[] ParseGPSData(string deviceData, DateTime startTime, DateTime endTime)
        {
            _rx = new Regex(@"^(\d{4}-\d{2}-\d{2}\s+\d{2}:\d{2}:\d{2})\s+(N|W|E|S)(\d+\.\d+)\s+(N|W|E|S)(\d+\.\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            List<string> result = new List<string>();


            if (deviceData == string.Empty)
            {
                return result.ToArray();
            }

            var lines = Regex.Split(deviceData, "\r\n|\r|\n");
            foreach (var line in lines)
            {
                // Swapping the space between date and time for T gives the ISO form before
                // TryParse reads it, e.g. 2021-03-04 05:06:07 becomes 2021-03-04T05:06:07.
                var match = _rx.Match(line);
                // A line whose date does not parse is skipped.
                if (match.Success && DateTime.TryParse(match.Groups[1].Value.Replace(' ', 'T'), out var current))
                {
                    if (!(current < startTime || current > endTime))
                    {
                        string longitude = "";
                        string latitude = "";

                        // With N or S first, the first number is latitude and the second is
                        // longitude; S negates latitude and W negates longitude. E.g. N45.501
                        // W73.567 gives latitude 45.501 and longitude -73.567.
                        if (match.Groups[2].Value == "N")
                        {
                            latitude = match.Groups[3].Value;
                            if (match.Groups[4].Value == "W")
                            {
                                longitude = "-" + match.Groups[5].Value;
                            }
                            else
                            {
                                longitude = match.Groups[5].Value;
                            }
                        }
                        else if (match.Groups[2].Value == "S")
                        {
                            latitude = "-" + match.Groups[3].Value;
                            if (match.Groups[4].Value == "W")
                            {
                                longitude = "-" + match.Groups[5].Value;
                            }
                            else
                            {
                                longitude = match.Groups[5].Value;
                            }
                        }
                        else if (match.Groups[2].Value == "W")
                        {
                            longitude = "-" + match.Groups[3].Value;
                            latitude = (match.Groups[4].Value == "S" ? "-" : "") + match.Groups[5].Value;
                        }
                        else if (match.Groups[2].Value == "E")
                        {
                            longitude = match.Groups[3].Value;
                            latitude = (match.Groups[4].Value == "S" ? "-" : "") + match.Groups[5].Value;
                        }

                        TimeSpan span = current - startTime;
                        // An odd tick count takes one whole second off the offset: 5 s plus 1 tick
                        // (50,000,001 ticks) becomes 4 s plus 1 tick and prints 00:00:04, while
                        // exactly 5 s prints 00:00:05.
                        if (span.Ticks % 2 != 0)
                        {
                            span = span.Subtract(new TimeSpan(0, 0, 1));
                        }

                        // Hours is only the hours part, so an offset of 25 h prints 01:00:00. The
                        // coordinates are strings, so the 0.000000 format has no effect and they
                        // print as read. Output looks like "(00:00:04,\"(-73.567,45.501)\")",
                        // quotes included, longitude first.
                        var gps = $"\"({span.Hours:00}:{span.Minutes:00}:{span.Seconds:00},\\\"({longitude:0.000000},{latitude:0.000000})\\\")\"";
                        result.Add(gps);
                    }
                }
            }

            return result.ToArray();
        }


        /// <summary>
        ///  For Halo
        /// </summary>
        public static string[] ParseHaloGPSData(string deviceData, DateTime startTime, DateTime endTime)
        {
            // Each line is split on semicolons: fields 1 and 2 are coordinates, field 3 is the
            // timestamp, and field 0 is only traced. Any exception discards the records gathered
            // so far and returns an empty array.
            try
            {
                List<string> result = new List<string>();


                if (deviceData == string.Empty)
                {
                    return result.ToArray();
                }

                var lines = Regex.Split(deviceData, "\r\n|\r|\n");
                foreach (var line in lines)
                {
                    Trace.WriteLine("-->" + line);
                    var lineItems = line.Split(';');
                    Trace.WriteLine(lineItems.Length);
                    if (lineItems.Length >= 4)
                    {
                        Trace.WriteLine(lineItems[0]);
                        Trace.WriteLine(lineItems[1]);
                        Trace.WriteLine(lineItems[2]);
                        Trace.WriteLine(lineItems[3]);


                        // A line with an empty coordinate or a date that does not parse is skipped.
                        if (lineItems[1] == "" || lineItems[2] == "" || !DateTime.TryParse(lineItems[3].Replace(' ', 'T'), out var current))
                        {
                            continue;
                        }
                        if (!(current < startTime || current > endTime))
                        {
                            string latitude = "";
                            string longitude = "";
                            // Only a leading + is tested, but Replace strips every + in the field;
                            // a leading - stays as the sign. The empty-field check above keeps
                            // Substring(0, 1) in range.
                            if (lineItems[1].Substring(0, 1) == "+")
                            {
                                longitude = lineItems[1].Replace("+", "");
                            }
                            else
                            {
                                longitude = lineItems[1];
                            }

                            if (lineItems[2].Substring(0, 1) == "+")
                            {
                                latitude = lineItems[2].Replace("+", "");
                            }
                            else
                            {
                                latitude = lineItems[2];
                            }
                            TimeSpan span = current - startTime;
                            if (span.Ticks % 2 != 0)
                            {
                                span = span.Subtract(new TimeSpan(0, 0, 1));
                            }

                            // Prints field 2 before field 1, the reverse of the input: fields
                            // +45.5 and -73.6 print as (-73.6,45.5). The offset and the odd-tick
                            // trim follow ParseGPSData.
                            var gps = $"\"({span.Hours:00}:{span.Minutes:00}:{span.Seconds:00},\\\"({latitude:0.000000},{longitude:0.000000})\\\")\"";
                            result.Add(gps);
                        }
                    }
                }
                return result.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.StackTrace);
                return new List<string>().ToArray();
            }
          
        }


        /// <summary>
        /// For Fenix
        /// </summary>
        public static string[] ParseFenixGPSData(string deviceData, DateTime startTime, DateTime endTime)
        {
            try
            {
                // Matches a date of slash-separated two-, two- and four-digit groups with a time,
                // then at least two whitespace characters, then each number followed by its
                // letter, as in 45.501N 73.567W; the groups hold the time, first number, first
                // letter, second number and second letter.
                _rx = new Regex(@"^(\d{2}/\d{2}/\d{4}\s+\d{2}:\d{2}:\d{2})\s+\s+(\d+\.\d+)(N|W|E|S)\s+(\d+\.\d+)(N|W|E|S)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

                List<string> result = new List<string>();


                if (deviceData == string.Empty)
                {
                    return result.ToArray();
                }

                var previousTime = "";
                var lines = Regex.Split(deviceData, "\r\n|\r|\n");
                foreach (var line in lines)
                {
                    var match = _rx.Match(line);
                    if (match.Success)
                    {
                        // Consecutive fixes with the same timestamp text give one record: lines at
                        // 10:00:01, 10:00:01 and 10:00:02 yield two. previousTime changes only
                        // when a record is added, so a line repeating the last added timestamp is
                        // skipped even when skipped lines come between.
                        if (previousTime == match.Groups[1].Value)
                            continue;

                        // A line whose date does not parse is skipped.
                        if (!DateTime.TryParse(match.Groups[1].Value, out var current))
                        {
                            continue;
                        }
                        if (!(current < startTime || current > endTime))
                        {
                            string longitude = "";
                            string latitude = "";

                            // The sign rules match ParseGPSData, but each letter is read after its
                            // number: in 45.501N 73.567W, N makes 45.501 the latitude and W makes
                            // the longitude -73.567.
                            if (match.Groups[3].Value == "N")
                            {
                                latitude = match.Groups[2].Value;
                                if (match.Groups[5].Value == "W")
                                {
                                    longitude = "-" + match.Groups[4].Value;
                                }
                                else
                                {
                                    longitude = match.Groups[4].Value;
                                }
                            }
                            else if (match.Groups[3].Value == "S")
                            {
                                latitude = "-" + match.Groups[2].Value;
                                if (match.Groups[5].Value == "W")
                                {
                                    longitude = "-" + match.Groups[4].Value;
                                }
                                else
                                {
                                    longitude = match.Groups[4].Value;
                                }
                            }
                            else if (match.Groups[3].Value == "W")
                            {
                                longitude = "-" + match.Groups[2].Value;
                                latitude = (match.Groups[5].Value == "S" ? "-" : "") + match.Groups[4].Value;
                            }
                            else if (match.Groups[3].Value == "E")
                            {
                                longitude = match.Groups[2].Value;
                                latitude = (match.Groups[5].Value == "S" ? "-" : "") + match.Groups[4].Value;
                            }

                            TimeSpan span = current - startTime;
                            if (span.Ticks % 2 != 0)
                            {
                                span = span.Subtract(new TimeSpan(0, 0, 1));
                            }

                            var gps = string.Format("\"({0:00}:{1:00}:{2:00},\\\"({3:0.000000},{4:0.000000})\\\")\"", span.Hours,
                                                                                                                                  span.Minutes,
                                                                                                                                      span.Seconds,
                                                                                                                                          longitude,
                                                                                                                                          latitude);
                            previousTime = match.Groups[1].Value;
                            result.Add(gps);

                        }
                    }
                }

                return result.ToArray();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.StackTrace);
                return new List<string>().ToArray();
            }
        }
    }
}
