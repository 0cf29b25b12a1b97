/*
 * Holds the program's color theme as one static set of color strings and moves it to and from an
 * XML file with XmlSerializer. LoadSetting replaces the static value from a file, and SaveSetting
 * writes the current value out. When no path is given, both use AkiraColorSettings.xml in an
 * AppVendor folder under HpgSettings.m_HpgAppDataFolder and create that folder if it is missing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DRABEVEL
{
    public class HpgColorSetting
    {
        /// <summary>
        /// A structure for color setting
        /// </summary>
        [Serializable]
        public struct AkiraColorSetting
        {
            /// <summary>
            /// SaveSetting overwrites this with 1 right before each write.
            /// </summary>
            public int version;
            public string MainBackground;
            public string PatientHeadTitle;
            public string PatientTitleText;
            public string PatientBotton;
            public string PatientButtonText;
            public string DefaultColorText;
            public string DefaultWriteSpace;
            public string DefaultBlueText;
            public string DefaultDataGridColor;
            public string AlternativeDataGridColor;
            public string SelectedRowDataGridColor;
            public string SubAlternativeCourseDataGridColor;
            public string ExerciseNotDone;
            public string ControlBottonColor;
            public string WorkSpace_MainBackColor;
            public string WorkSpace_FileTitleBackColor;

            public string Guide_Background;
            public string Header_Background;
            public string SliderBar;
            public string SliderBar_Border;
        }

        /// <summary>
        /// A public object for use color setting
        /// </summary>
        public static AkiraColorSetting akiraColorSetting;

        /// <summary>
        /// Loads a color setting of AKIRA 
        /// </summary>
        /// <param name="outFile">A location of color setting file</param>
        /// <returns>true :successfly, false: fail</returns>
        public static bool LoadSetting(string outFile = "")
        {
            StreamReader w1 = null;

            try
            {
                XmlSerializer b = new XmlSerializer(typeof(AkiraColorSetting));

                // An empty path selects the default file. The folder is created here, but the file
                // must already exist, or the reader throws and false is returned.
                if (outFile == "")
                {
                    string akiraCombineUserAppFolder = HpgSettings.m_HpgAppDataFolder + "\\AppVendor";
                    Directory.CreateDirectory(akiraCombineUserAppFolder);
                    outFile = akiraCombineUserAppFolder + "\\AkiraColorSettings.xml";
                }


                w1 = new StreamReader(outFile);
                // DTD processing is prohibited and no resolver is set, so the file cannot pull in
                // DTDs or external entities.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The static setting is replaced only if deserialization succeeds; after any
                // failure the previous values remain in use.
                akiraColorSetting = (AkiraColorSetting)b.Deserialize(XmlReader.Create(w1.BaseStream, readerSettings));
                w1.Close();

                return true;

            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);

                // The stream is null here when the exception came before it was opened.
                if (w1 != null)
                {
                    w1.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// A method to save setting to local disk
        /// </summary>
        /// <param name="inFile">Setting color file to save</param>
        public static void SaveSetting(string inFile = "")
        {


            // Uses the same default path as LoadSetting, so a later load with no argument finds
            // the saved file.
            if (inFile == "")
            {
                string akiraCombineUserAppFolder = HpgSettings.m_HpgAppDataFolder + "\\AppVendor";
                Directory.CreateDirectory(akiraCombineUserAppFolder);
                inFile = akiraCombineUserAppFolder + "\\AkiraColorSettings.xml";
            }


            // FileMode.Create overwrites any existing file. Unlike LoadSetting, this method does
            // not catch exceptions, so they reach the caller.
            FileStream w1 = new FileStream(inFile, FileMode.Create, FileAccess.ReadWrite);
            XmlSerializer y1 = new XmlSerializer(typeof(AkiraColorSetting));

            // The version is set on the static value itself, so it also stays 1 in memory after
            // saving.
            akiraColorSetting.version = 1;

            y1.Serialize(w1, akiraColorSetting);
            w1.Close();
        }




    }
}
