using System;
using System.IO;
using System.Xml.Serialization;

namespace DRABEVEL.Lib
{
    /// <summary>
    /// コースフォルダに保存する、記録したコースの ID・表題・バージョン（RecordedCourseInfo.xml）。
    /// </summary>
    public class RecordedCourseInfoXml
    {
        public const string FileName = "RecordedCourseInfo.xml";

        [Serializable]
        public class Info
        {
            public string CourseID = "";
            public string CourseTitle = "";
            public int Version;
        }

        /// <summary>Read が成功するまで null。</summary>
        public Info InfoXml { get; private set; }

        public void Write(string folderCoursePath, string courseID, string courseTitle, int version)
        {
            InfoXml = new Info { CourseID = courseID, CourseTitle = courseTitle, Version = version };
            var serializer = new XmlSerializer(typeof(Info));
            using (var writer = File.CreateText(Path.Combine(folderCoursePath, FileName)))
            {
                serializer.Serialize(writer, InfoXml);
            }
        }

        public bool Read(string folderCoursePath)
        {
            string path = Path.Combine(folderCoursePath, FileName);
            if (!File.Exists(path)) return false;
            try
            {
                var serializer = new XmlSerializer(typeof(Info));
                using (var reader = File.OpenText(path))
                {
                    InfoXml = (Info)serializer.Deserialize(reader);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogOut.Write(ex, LogOut.LogLevel.Normal);
                return false;
            }
        }
    }
}
