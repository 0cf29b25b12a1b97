using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DRABEVEL
{
    /// <summary>
    /// The state kept beside a recording (FileState.info) or a course result
    /// (CourseResultControlInfo.info): the trimmed frame range (-1 when the whole file is used)
    /// and how the measured body is chosen (ID_SlectedModo: a body ID 0..5, -2 nearest the camera,
    /// -3 nearest the centre). The file holds one "name=value" line per field; a missing or
    /// unreadable file gives the defaults.
    /// </summary>
    public class FileStateSave
    {
        public class FileStateInfo
        {
            public long Start_Frame = -1;
            public long End_Frame = -1;
            public short ID_SlectedModo = -2;
        }

        readonly string path;
        public FileStateInfo fileStateInfo = new FileStateInfo();

        public FileStateSave(string path)
        {
            this.path = path;
            try
            {
                if (!File.Exists(path)) return;
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
                string value;
                if (values.TryGetValue("Start_Frame", out value)) fileStateInfo.Start_Frame = long.Parse(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue("End_Frame", out value)) fileStateInfo.End_Frame = long.Parse(value, CultureInfo.InvariantCulture);
                if (values.TryGetValue("ID_SlectedModo", out value)) fileStateInfo.ID_SlectedModo = short.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                fileStateInfo = new FileStateInfo();
            }
        }

        public void Save()
        {
            File.WriteAllLines(path, new string[]
            {
                "Start_Frame=" + fileStateInfo.Start_Frame.ToString(CultureInfo.InvariantCulture),
                "End_Frame=" + fileStateInfo.End_Frame.ToString(CultureInfo.InvariantCulture),
                "ID_SlectedModo=" + fileStateInfo.ID_SlectedModo.ToString(CultureInfo.InvariantCulture)
            });
        }
    }
}
