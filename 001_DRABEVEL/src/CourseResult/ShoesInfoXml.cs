/*
 * Loads the shoe list from an XML file and exposes it through XML_Info. If loading fails, an empty
 * container is substituted, so callers such as ShoesInfo still get a list to iterate.
 */
using System;
using System.Windows.Forms;

namespace DRABEVEL.CourseResult {
    class ShoesInfoXml {

        private ShoesInfoListXml_MainContain xml_Info;
        public ShoesInfoListXml_MainContain XML_Info {
            get { return xml_Info; }
        }

        public ShoesInfoXml(string nameConfigFilePath) {
            //Xmlの読込
            try {
                xml_Info = ShoesInfoListXml_MainContain.Deserialize(nameConfigFilePath);
            }
            catch (System.IO.FileNotFoundException) {
                // A missing file is treated as an empty list and no message is shown.
                xml_Info = new ShoesInfoListXml_MainContain();
            }
            catch (Exception ex) {
                String messageBoxText = ex.Message.ToString();
                String caption = "COURSE XML ERROR";
                MessageBoxButtons button = MessageBoxButtons.OK;
                DialogResult result;
                // Other read or parse errors are shown in a dialog before falling back to an empty
                // container.
                result = MessageBox.Show(messageBoxText, caption, button);
                xml_Info = new ShoesInfoListXml_MainContain();
            }
        }
    }
}
