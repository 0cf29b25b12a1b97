/*
 * Holds walking-setting options and writes them to, or reads them from, a file as XML with
 * XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace DRABEVEL
{
    [Serializable]
    public class XmlWalkSettingContainer
    {
        /// <summary>
        /// Defaults to true when the element is absent, because XmlSerializer starts from a newly
        /// constructed object.
        /// </summary>
        public bool StepFrameMark
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Defaults to false when absent.
        /// </summary>
        public bool OmitFirstStep
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 0 when absent.
        /// </summary>
        public int OmitFrames
        {
            get;
            set;
        }

        public static void Serialize(string file, XmlWalkSettingContainer c)
        {
            XmlSerializer serializer = new XmlSerializer(c.GetType());

            // File.CreateText overwrites any existing file.
            using (System.IO.StreamWriter sw = File.CreateText(file))
            {
                serializer.Serialize(sw, c);
                sw.Flush();
            }
        }

        public static XmlWalkSettingContainer Deserialize(string file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlWalkSettingContainer));
            // A missing file makes File.OpenText throw FileNotFoundException.
            using (System.IO.StreamReader sr = File.OpenText(file))
            {
                XmlWalkSettingContainer c;
                c = (XmlWalkSettingContainer)serializer.Deserialize(sr);
                return c;
            }

        }
    }
}
