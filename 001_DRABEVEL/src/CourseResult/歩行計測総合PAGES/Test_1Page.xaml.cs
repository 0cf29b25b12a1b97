/*
 * Builds a one-sheet printable page whose header shows the patient code and a measurement
 * timestamp read from the course folder name. The constructor fills the header on the control's
 * dispatcher. SetNumPage numbers the sheet and returns the next free number. GenerateContent fills
 * the main text and marks the page generated, and GetGridToPrint returns the single grid to print.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;

namespace DRABEVEL.CourseResult.歩行計測総合PAGES
{
    /// <summary>
    /// Test_1Page.xaml の相互作用ロジック
    /// </summary>
    public partial class Test_1Page : UserControl, 歩行計測総合PAGES
    {
        bool controlTime_ForceFinish;

        public bool ControlTime_ForceFinish
        {
            get { return controlTime_ForceFinish; }
            set { controlTime_ForceFinish = value; }
        }

        string folderCoursePath;
        string fileComment;
        string[] folderCoursePath_Content;

        public bool IsGenerated { get; private set; }

        /// <summary>
        /// Uses one page number and returns the next: for 5, the sheet shows 5 and 6 is returned.
        /// </summary>
        public int SetNumPage(int numPage)
        {
            txt_number.Text = (numPage).ToString("N0");

            return numPage + 1;
        }

        public List<Visual> GetGridToPrint()
        {
            List<Visual> v = new List<Visual>();
            v.Add(gridToPrint);
            return v;
        }

        public void GenerateCSV(string saveDirectoryPath)
        {

        }

        public void GenerateContent()
        {
            // Invoke blocks until the text is set, so IsGenerated becomes true only after the
            // sheet is filled.
            this.Dispatcher.Invoke(() =>
            {
                txt_MAIN.Text = "作成";
            });

            IsGenerated = true;
        }

        public Test_1Page(
            string folderCoursePath,
            string fileComment,
            string[] folderCoursePath_Content)
        {
            InitializeComponent();

            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;

            string dateAux = "";

            // Runs synchronously on the control's dispatcher, so the header is set before the
            // constructor returns.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                txt_patientCode.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;

                try
                {
                    // A folder name shorter than 14 characters throws, and a null path yields a
                    // null name. Either way the catch leaves dateAux empty, which selects the dash
                    // placeholder.
                    dateAux = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateAux = "";
                }

                // Characters 0–3, 4–5 and 6–7 form year/month/day, and 9–10 and 12–13 form
                // hour:minute; positions 8 and 11 are skipped.
                if (dateAux != "")
                    txt_date.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + dateAux.Substring(0, 4) + "/" + dateAux.Substring(4, 2) + "/" + dateAux.Substring(6, 2) + "　" + dateAux.Substring(9, 2) + ":" + dateAux.Substring(12, 2);
                else
                    txt_date.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
            });
        }
    }
}
