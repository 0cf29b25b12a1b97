/*
 * Loads course data by deserializing the XML file at the given path and exposes it through
 * courseInfo. If loading fails, the user is told and an empty CourseXml is used instead. The
 * parameterless constructor skips the file and starts with an empty course.
 */
using System;
using System.IO;
using System.Windows.Forms;



namespace DRABEVEL
{
    public class MenuCourseXml
    {
        private CourseXml courseXml;
        public CourseXml courseInfo  { get { return courseXml; } }
        public MenuCourseXml(string nameConfigFilePath)
        {
            // A missing file shows an alert dialog, and any other exception shows its message in a
            // message box. Both paths then assign a new CourseXml, so the constructor does not
            // throw from these failures.
            try { courseXml = CourseXml.Deserialize(nameConfigFilePath); }
            catch (FileNotFoundException) { new AlertDialog("COURSE NOT FOUNDED", "Please check that the course is correctly instaled", AlertDialog.typeButton.OK, true).ShowDialog(); courseXml = new CourseXml(); }
            catch (Exception e) 
            {
                string caption = "COURSE XML ERROR"; 
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(e.Message.ToString(), caption, buttons);
                courseXml = new CourseXml();
            }
        }
         /// <summary>
         /// Builds an empty course without reading any file.
         /// </summary>
         public MenuCourseXml()
        {
            courseXml = new CourseXml();
        }
    }
}
