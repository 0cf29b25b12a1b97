/*
 * Loads WalkSetting.xml from the current training folder when constructed, and leaves XmlInfo null
 * if the file cannot be read.
 */
using System;
using System.IO;
using System.Windows;

namespace DRABEVEL
{
    public class XmlWalkSettingReader
    {
        public XmlWalkSettingContainer XmlInfo { get; private set; }

        public XmlWalkSettingReader()
        {
            try
            {
                // Course-result mode takes priority over an active course run; with neither, the
                // empty folder makes Path.Combine return just the file name, resolved against the
                // working directory.
                string trainingPath = CourseResult.CourseResultHelper.MODO_COURSE_RESULT ? WorkSpace_View_Menu.Get_TrainingPath(CourseResult.CourseResultHelper.Get_CurrentTraningName()) : CourseResult.CourseExecuteHelper.courseExecuteActive ? WorkSpace.TrainingPath : "";
                XmlInfo = XmlWalkSettingContainer.Deserialize(System.IO.Path.Combine(trainingPath, "WalkSetting.xml"));
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file is silent: no log and no message.
                XmlInfo = null;
            }
            catch (Exception e)
            {
                // Other errors are logged and shown to the user before XmlInfo is set to null.
                LogOut.Write(e, LogOut.LogLevel.Normal);
                System.Windows.Forms.MessageBox.Show(e.Message.ToString(), "WalkSetting.xml", System.Windows.Forms.MessageBoxButtons.OK);
                XmlInfo = null;
            }
        }
    }
}
