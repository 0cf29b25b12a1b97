/*
 * Builds a three-sheet printable page whose headers show the patient code and a measurement
 * timestamp read from the course folder name. The constructor fills all three headers on the
 * control's dispatcher. SetNumPage then numbers the sheets one after another and returns the next
 * free number. GenerateContent fills each sheet's main text and marks the page generated, and
 * GetGridToPrint returns the three grids in sheet order.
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
    /// Test3Page.xaml の相互作用ロジック
    /// </summary>
    public partial class Test3Page : UserControl, 歩行計測総合PAGES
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
        /// Numbers the sheets upward from numPage and returns the first number left for the next
        /// page: for 5, the sheets show 5, 6 and 7, and 8 is returned. "N0" adds culture-specific
        /// group separators to large numbers.
        /// </summary>
        public int SetNumPage(int numPage)
        {
            txt_number.Text = (numPage).ToString("N0");
            txt_number2.Text = (numPage + 1).ToString("N0");
            txt_number3.Text = (numPage + 2).ToString("N0");

            return numPage + 3;
        }

        public List<Visual> GetGridToPrint()
        {
            List<Visual> v = new List<Visual>();
            // The order of the grids matches the sheet numbers set by SetNumPage.
            v.Add(gridToPrint);
            v.Add(gridToPrint2);
            v.Add(gridToPrint3);
            return v;
        }

        public void GenerateCSV(string saveDirectoryPath)
        {

        }

        public void GenerateContent()
        {
            // Invoke blocks until the texts are set, so IsGenerated turns true only after all
            // three sheets are filled.
            this.Dispatcher.Invoke(() =>
            {
                txt_MAIN.Text = "作成";

                txt_MAIN2.Text = "作成";

                txt_MAIN3.Text = "作成";
            });

            IsGenerated = true;
        }

        public Test3Page(
            string folderCoursePath,
            string fileComment,
            string[] folderCoursePath_Content)
        {
            InitializeComponent();

            this.folderCoursePath = folderCoursePath;
            this.fileComment = fileComment;
            this.folderCoursePath_Content = folderCoursePath_Content;

            string dateAux = "";

            // The header setup runs synchronously, so it is finished when the constructor returns.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                txt_patientCode.Text = txt_patientCode2.Text = txt_patientCode3.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_CodeNo")?.ToString() + " " + WorkSpace.myPatient.Code;

                try
                {
                    // The first 14 characters of the folder name hold the timestamp. A shorter
                    // name throws, and a null path gives a null name; both fall to the catch and
                    // leave dateAux empty.
                    dateAux = Path.GetFileName(folderCoursePath).Substring(0, 14);
                }
                catch
                {
                    dateAux = "";
                }

                // Characters 0–3, 4–5 and 6–7 become year/month/day, and 9–10 and 12–13 become
                // hour:minute, so positions 8 and 11 are skipped. If the resource is missing, ?.
                // gives null, which concatenation treats as empty.
                if (dateAux != "")
                    txt_date.Text = txt_date2.Text = txt_date3.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + dateAux.Substring(0, 4) + "/" + dateAux.Substring(4, 2) + "/" + dateAux.Substring(6, 2) + "　" + dateAux.Substring(9, 2) + ":" + dateAux.Substring(12, 2);
                else
                    txt_date.Text = txt_date2.Text = txt_date3.Text = System.Windows.Application.Current.TryFindResource("MeasureControl_Walking_MeasurementDate")?.ToString() + "　ー/ー/ー";
            });
        }
    }
}
