/*
 * Loads training settings from an XML file into a TrainingSettingXml_MainContain object using
 * XmlSerializer, and offers a static method that writes an object out as XML. The
 * TrainingSettingXml constructor calls Deserialize once. A missing file quietly yields a
 * default-valued object, while any other failure shows a message box and then also falls back to
 * defaults. Callers read the result through XML_Info, which every constructor path sets to an
 * object. Elements absent from the XML keep the field initializer values, because the serializer
 * builds the object with its parameterless constructor and sets only the properties it finds.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime;

using System.Drawing.Imaging;

using System.Windows.Forms;

namespace DRABEVEL
{
    public class TrainingSettingXml
    {
        /// <summary>
        /// Assigned only in the constructor, where every path sets it, either from the file or to a
        /// fresh default object.
        /// </summary>
        TrainingSettingXml_MainContain xml_Info = null;
        public TrainingSettingXml_MainContain XML_Info { get { return xml_Info; } }

        public TrainingSettingXml(string nameConfigFilePath)
        {
            try
            {
                xml_Info = TrainingSettingXml_MainContain.Deserialize(nameConfigFilePath);

            }
            catch(System.IO.FileNotFoundException)
            {
                // A missing file is treated as an ordinary case, so defaults are used with no
                // message.
                xml_Info = new TrainingSettingXml_MainContain();
            }
            catch (System.Exception e)
            {
                // Any other exception, such as malformed XML or a value the serializer cannot
                // convert, is shown to the user in a blocking OK dialog, and the returned
                // DialogResult is not used further.
                string message = e.Message.ToString();
                string caption = "TRAINING XML ERROR";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result;
                result = System.Windows.Forms.MessageBox.Show(message, caption, buttons);
                // After the dialog the object falls back to defaults, so these errors never escape
                // the constructor.
                xml_Info = new TrainingSettingXml_MainContain();
            }
        }
    }

    /// <summary>
    /// XmlSerializer ignores this attribute and works from the public read/write properties,
    /// storing each as an element named after the property.
    /// </summary>
    [Serializable]
    public class TrainingSettingXml_MainContain
    {

        /// <summary>
        /// XmlSerializer writes and reads these values by member name, so renaming a member stops
        /// existing files from loading.
        /// </summary>
        public enum LiveAplly
        {
            NO,
            YES_ON,
            YES_OFF
        }

        int version = 0;
        public int Version { get { return version; } set { version = value; } }
        int timeLimit_Sec = 0;
        public int TimeLimit_Sec { get { return timeLimit_Sec; } set { timeLimit_Sec = value; } }

        bool kagami = false;
        public bool Kagami { get { return kagami; } set { kagami = value; } }

        bool useExerciseAsIntro = false;
        public bool UseExerciseAsIntro { get { return useExerciseAsIntro; } set { useExerciseAsIntro = value; } }

        List<string> measureList = new List<string>();
        public List<string> MeasureList { get { return measureList; } set { measureList = value; } }

        string screenMenssage = "";
        public string ScreenMenssage { get { return screenMenssage; } set { screenMenssage = value; } }

        string measureSpecialName = "";
        public string MeasureSpecialName { get { return measureSpecialName; } set { measureSpecialName = value; } }

        bool forceRecorDepthInfo = false;
        public bool ForceRecorDepthInfo { get { return forceRecorDepthInfo; } set { forceRecorDepthInfo = value; } }

        /// <summary>
        /// This field has no initializer, so unless the file sets it, it holds the enum's zero
        /// value.
        /// </summary>
        WorkSpace.TrainingType trainingType;
        public WorkSpace.TrainingType TrainingType { get { return trainingType; } set { trainingType = value; } }

        bool looping = true;
        public bool Looping { get { return looping; } set { looping = value; } }

        bool trainingWithOutVideo = false;
        public bool TrainingWithOutVideo { get { return trainingWithOutVideo; } set { trainingWithOutVideo = value; } }

        bool trainingWithOutLive = false;
        public bool TrainingWithOutLive { get { return trainingWithOutLive; } set { trainingWithOutLive = value; } }

        bool record_AutoStart = false;
        public bool Record_AutoStart { get { return record_AutoStart; } set { record_AutoStart = value; } }

        LiveAplly live2DBone = LiveAplly.NO;
        public LiveAplly Live2DBone { get { return live2DBone; } set { live2DBone = value; } }

        LiveAplly liveMarker = LiveAplly.NO;
        public LiveAplly LiveMarker { get { return liveMarker; } set { liveMarker = value; } }

        /// <summary>
        /// This stays null unless the file contains an AutoPausaMili element, so readers must
        /// handle null.
        /// </summary>
        List<long> autoPausaMili;
        public List<long> AutoPausaMili { get { return autoPausaMili; } set { autoPausaMili = value; } }

        bool initialMinimize = false;
        public bool InitialMinimize { get { return initialMinimize; } set { initialMinimize = value; } }

        bool autoStop = true;
        /// <summary>
        /// The XML element is named IsAutoStop after the property, not autoStop after the field.
        /// </summary>
        public bool IsAutoStop { get { return autoStop; } set { autoStop = value; } }

        bool specialAutoStart = false;
        public bool SpecialAutoStart { get { return specialAutoStart; } set { specialAutoStart = value; } }

        
        int timeRepeat = 0;
        public int TimeRepeat { get { return timeRepeat; } set { timeRepeat = value; } }

        bool stopDisable = false;
        public bool StopDisable { get { return stopDisable; } set { stopDisable = value; } }

        /// <summary>
        /// The serializer is built from the argument's runtime type, so the root element and
        /// members written are those of that object. File.CreateText replaces any existing file,
        /// and the writer is flushed before closing.
        /// </summary>
        public static void Serialize(string file, EvaluationXml c)
        {
            var serializer = new XmlSerializer(c.GetType());
            var sw = File.CreateText(file);
            serializer.Serialize(sw, c);
            sw.Flush();
            sw.Close();
        }

        public static TrainingSettingXml_MainContain Deserialize(string file)
        {
            var serializer = new XmlSerializer(typeof(TrainingSettingXml_MainContain));

            // A FileNotFoundException thrown here is what lets the constructor fall back to
            // defaults silently.
            var sr = File.OpenText(file);

            TrainingSettingXml_MainContain ret = (TrainingSettingXml_MainContain)serializer.Deserialize(sr);

            sr.Close();
            return ret;
        }
    }

}
