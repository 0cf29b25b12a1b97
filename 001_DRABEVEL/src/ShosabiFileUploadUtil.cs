using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace DRABEVEL
{
    /// <summary>
    /// Folder layout of the measurement data kept per event for upload:
    /// HpgDocumentFolder\EventData\{eventId}_{yyyyMMdd}\ROM\{one folder per measurement result}.
    /// </summary>
    public static class ShosabiFileUploadUtil
    {
        private const string EventDataFolderName = "EventData";
        private const string EventRomFolderName = "ROM";
        private const string DateFormat = "yyyyMMdd";

        private static readonly Regex EventIdRegex = new Regex(@"^[0-9]{8}$");
        private static readonly Regex EventDataDirNameRegex = new Regex(@"^([0-9]*)_([0-9]{8})$");

        /// <summary>
        /// イベント識別IDは8桁の数字。
        /// </summary>
        public static bool ValidateRegexEventId(string eventId)
        {
            return eventId != null && EventIdRegex.IsMatch(eventId);
        }

        /// <summary>
        /// Folder name for an event on a date, e.g. "12345678_20240131".
        /// </summary>
        public static string ToEventDataDirName(string eventStringId, DateTime date)
        {
            return eventStringId + "_" + date.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the event ID and date back from a folder name made by ToEventDataDirName; false
        /// when the name does not have that form.
        /// </summary>
        public static bool GetEventStringIdAndDate(string directoryName, out string eventStringId, out DateTime date)
        {
            eventStringId = null;
            date = DateTime.MinValue;

            Match match = EventDataDirNameRegex.Match(directoryName ?? "");
            if (!match.Success)
            {
                return false;
            }
            if (!DateTime.TryParseExact(match.Groups[2].Value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return false;
            }
            eventStringId = match.Groups[1].Value;
            return true;
        }

        /// <summary>
        /// Every event data folder; none when the EventData folder does not exist yet.
        /// </summary>
        public static string[] GetEventDataDirectories()
        {
            return GetDirectories(Path.Combine(HpgSettings.HpgDocumentFolder, EventDataFolderName));
        }

        /// <summary>
        /// The event data folder of an event on a date, e.g. HpgDocumentFolder\EventData\12345678_20240131.
        /// </summary>
        public static string GetEventDataDirectory(string eventStringId, DateTime date)
        {
            return Path.Combine(HpgSettings.HpgDocumentFolder, EventDataFolderName, ToEventDataDirName(eventStringId, date));
        }

        public static string GetEventRomDirectory(string eventDataDir)
        {
            return Path.Combine(eventDataDir, EventRomFolderName);
        }

        /// <summary>
        /// The measurement result folders of an event, i.e. the folders inside its ROM folder.
        /// </summary>
        public static string[] GetMeasurementResultDirectories(string eventDataDir)
        {
            return GetDirectories(GetEventRomDirectory(eventDataDir));
        }

        /// <summary>
        /// Sub folders of dir, or none when dir does not exist.
        /// </summary>
        public static string[] GetDirectories(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return new string[0];
            }
            return Directory.GetDirectories(dir);
        }
    }
}
