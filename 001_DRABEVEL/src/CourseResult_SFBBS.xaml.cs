/*
 * Shows up to seven section scores and their total for a course folder. The constructor reads the
 * tag on the first line of the folder's Comment.txt to choose a layout version. Window_Loaded then
 * reads score.csv files from the subfolders, either the newest file in full or the first data row
 * of every file. BlockRefresh stays set from load until the window closes.
 */
using System;
using System.Linq;
using System.Windows;

namespace DRABEVEL
{
	public partial class CourseResult_SFBBS : Window
    {
        private string folderCoursePath;
        /// <summary>
        /// Starts at 1. The constructor changes it to 2 only for the two tags it checks, and
        /// Window_Loaded branches on it.
        /// </summary>
        byte version = 1;
        public CourseResult_SFBBS(string folderCoursePath)
        {
            InitializeComponent();
            this.folderCoursePath = folderCoursePath;
            MainWindow.ChargeDataBinding(this);
            string textCommentPath = System.IO.Path.Combine(folderCoursePath, "Comment.txt");
            if (System.IO.File.Exists(textCommentPath))
            {
                try
                {
                    System.IO.TextReader textReader = new System.IO.StreamReader(textCommentPath);
                    string firstLineComment = textReader.ReadLine();
                    textReader.Close();

                    // Keeps the first line only up to its last ']', so "[X] note" becomes "[X]". A
                    // line with no ']' gives -1 + 1 = 0, and Remove(0) leaves an empty string.
                    if ((firstLineComment.LastIndexOf(']') + 1) < firstLineComment.Length)
                        firstLineComment = firstLineComment.Remove(((firstLineComment.LastIndexOf(']') + 1)));

                    // Either tag selects version 2; any other first line leaves version 1.
                    if (firstLineComment == "[SFBBS]")
                        version = 2;
                    else if (firstLineComment == "[SFBBS2]")
                        version = 2;
                }
                catch (Exception ex)
                {
                    LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before the folders are read and cleared in Window_Closed, so refreshing
                // stays blocked for as long as this window is open.
                SubScreen_Helper.BlockRefresh = true;

                float txtTotalValue = 0;

                string[] dirs = System.IO.Directory.GetDirectories(folderCoursePath);
                if (dirs == null) return;

                // Version 2 uses one file only: it scans subfolders from the last one in the array
                // to the first. It takes the first path that contains "score.csv" and not ".Bak",
                // and stops at the first folder that has one.
                if (version == 2)
                {
                    string pathUltimoArchivo = "";
                    for (int indice = (dirs.Length - 1); indice >= 0; indice--)
                    {
                        string[] fileNames = System.IO.Directory.GetFiles(dirs[indice]);
                        foreach (string archivo in fileNames)
                        {
                            if (archivo.Contains("score.csv") && !archivo.Contains(".Bak"))
                            {
                                pathUltimoArchivo = archivo;
                                break;
                            }
                        }
                        if (pathUltimoArchivo != "")
                            break;
                    }
                    if (pathUltimoArchivo != "")
                    {
                        CsvFileReader csv = new CsvFileReader(pathUltimoArchivo);
                        CsvRow row = new CsvRow();
                        //Leer la primera fila
                        csv.ReadRow(row);
                        // Every data row is read. Rows whose field 2 parses to -1 or less are
                        // neither shown nor counted.
                        while (csv.ReadRow(row))
                        {
                            if (float.Parse(row[2]) > -1)
                            {
                                // The first character of field 0, '1' to '7', picks the result
                                // box. Rows starting with any other character are skipped and do
                                // not count toward the total. An empty field 0 or an unparsable
                                // number throws, and the outer catch logs it.
                                switch (row[0].ToArray<char>()[0])
                                {
                                    case '1':
                                        // "N0" rounds to a whole number with group separators
                                        // under the current culture: "85.6" shows as "86", while
                                        // 85.6 is added to the total. The suffix literal is
                                        // appended.
                                        txtResult1.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '2':
                                        txtResult2.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '3':
                                        txtResult3.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '4':
                                        txtResult4.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '5':
                                        txtResult5.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '6':
                                        txtResult6.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '7':
                                        txtResult7.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                }
                            }
                        }
                        csv.Close();
                    }
                }
                else
                {
                    // Version 1 walks every subfolder in order, reads each matching file, and uses
                    // only its first data row, without the -1 filter.
                    for (int indice = 0; indice < dirs.Length; indice++)
                    {
                        string[] fileNames = System.IO.Directory.GetFiles(dirs[indice]);
                        foreach (string fileName in fileNames)
                            if (fileName.Contains("score.csv") && !fileName.Contains(".Bak"))
                            {
                                CsvFileReader CSVReader = new CsvFileReader(fileName);
                                CsvRow row = new CsvRow();
                                // The first ReadRow skips the header; the second loads the first
                                // data row.
                                CSVReader.ReadRow(row);
                                CSVReader.ReadRow(row);
                                CSVReader.Close();

                                // Two files whose rows start with the same digit both add to the
                                // total, but the later one overwrites the box. Scores 10 then 20
                                // show "20" with a total of 30.
                                switch (row[0].ToArray<char>()[0])
                                {
                                    case '1':
                                        txtResult1.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '2':
                                        txtResult2.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '3':
                                        txtResult3.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '4':
                                        txtResult4.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '5':
                                        txtResult5.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '6':
                                        txtResult6.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                    case '7':
                                        txtResult7.Text = float.Parse(row[2]).ToString("N0") + "点";
                                        txtTotalValue += float.Parse(row[2]);
                                        break;
                                }
                            }
                    }
                }
                // Written only when no exception happened above, because any exception skips
                // straight to the outer catch.
                txtTotalResult.Text = txtTotalValue.ToString("N0") + "点";
                try
                {
                    // Runs synchronously on the main window's dispatcher to give focus back to it.
                    // Setting Topmost true and then false brings it to the front without keeping
                    // it on top. Any failure here is ignored.
                    MainWindow.myMainWindows.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        System.Windows.Input.Keyboard.Focus(MainWindow.myMainWindows);
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Topmost = true;
                        MainWindow.myMainWindows.Topmost = false;
                        MainWindow.myMainWindows.Focus();
                    }));
                }
                catch { }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the flag set in Window_Loaded.
            SubScreen_Helper.BlockRefresh = false;
        }
    }
}
