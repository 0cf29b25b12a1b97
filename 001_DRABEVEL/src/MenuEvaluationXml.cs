/*
 * Loads evaluation data by deserializing an XML file, falling back to an empty EvaluationXml when
 * loading fails. It also looks up MeasureItem entries by name in a private Hashtable.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace DRABEVEL
{
    public class MenuEvaluationXml
    {
        private EvaluationXml evaluationXml;
        public EvaluationXml evaluationInfo  { get { return evaluationXml; } }
        private Hashtable tablaAccess = new Hashtable();

        public MenuEvaluationXml(string nameConfigFilePath)
        {
            // Unlike the course loader, a missing file is not reported to the user. It quietly
            // yields an empty EvaluationXml, while other errors show their message first.
            try { evaluationXml = EvaluationXml.Deserialize(nameConfigFilePath); }
            catch (FileNotFoundException) {  evaluationXml = new EvaluationXml(); }
            catch (Exception e)
            {
                string caption = "EVALUATION XML ERROR";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(e.Message.ToString(), caption, buttons);
                evaluationXml = new EvaluationXml();
            }
        }

       /// <summary>
       /// Hashtable returns null for an absent key, so a miss yields null without throwing. A null
       /// name throws, and so does a stored value that is not a MeasureItem; either is logged at
       /// Debug level and also yields null.
       /// </summary>
       public MeasureItem find(string measureItemName)
        {
            try { return (MeasureItem)tablaAccess[measureItemName]; }
            catch (Exception ex) { LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug); return null; }
        }
    }
}
