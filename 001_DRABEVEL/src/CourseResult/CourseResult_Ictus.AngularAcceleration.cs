/*
 * Reads the angular acceleration from six per-movement CSV score files and shows each value,
 * rounded to two decimals, in its own text box on this window. The six blocks have the same shape.
 * Each one opens a file under one entry of folderCoursePath_Content, from index 4 up to 9, and
 * skips the first row. It then scans the remaining rows for the acceleration label in the first
 * column and writes the second column to the UI through the Dispatcher. The folder array therefore
 * needs at least ten entries before this runs.
 */
#region

using System.IO;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

#endregion

namespace DRABEVEL.CourseResult {
    /// <summary>
    /// Lógica de interacción para CourseResult_Ictus.xaml
    /// </summary>
    public partial class CourseResult_Ictus : Window {
        #region METHODS

        #region VELOCIDAD AGULAR Y ACELERACION ANGULAR
        /// <summary>
        /// Uses Dispatcher.Invoke for each assignment, so it can run on a background thread. Errors
        /// from opening a file are not caught here and reach the caller.
        /// </summary>
        private void Get_AngularVelocityAcelerationInfo()
        {
            using (var reader = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[4], "AbduciónHombro_Der_angular_score.csv")))
            {
                var row = new CsvRow();
                // Discards the first row before the loop, so a label there is never matched.
                reader.ReadRow(row);
                while (reader.ReadRow(row))
                {
                    // The comparison is exact and case-sensitive. If several rows carry the label,
                    // each one overwrites the text box and the last one wins.
                    if (row[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            // Invoke runs the lambda synchronously, so a parse failure is thrown
                            // back into this try and swallowed, and the text box keeps its
                            // previous text. Parsing uses the current culture. With an en-US
                            // culture, "1234.5" becomes "1,234.50" under the N2 format.
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Abduccion_Der.Text = double.Parse(row[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }
                        
                    }
                }
            }

            // Same steps as the block above, reading from index 5 into the left abduction box.
            using (var reader1 = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[5], "AbduciónHombro_Izq_angular_score.csv")))
            {
                var row1 = new CsvRow();
                reader1.ReadRow(row1);
                while (reader1.ReadRow(row1))
                {
                    if (row1[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Abduccion_Izq.Text = double.Parse(row1[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }

                        
                    }
                }
            }

            // Index 6 feeds the right-side 90 flexion box.
            using (var reader2 = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[6], "FlugMeyer_Flexión_Hombro_Der_90_angular_score.csv")))
            {
                var row2 = new CsvRow();
                reader2.ReadRow(row2);
                while (reader2.ReadRow(row2))
                {
                    if (row2[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Flex90_Der.Text = double.Parse(row2[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }                    
                    }                
                }
            }

            // Index 7 feeds the right-side 180 flexion box.
            using (var reader3 = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[7], "FlugMeyer_Flexión_Hombro_Der_180_angular_score.csv")))
            {
                var row3 = new CsvRow();
                reader3.ReadRow(row3);
                while (reader3.ReadRow(row3))
                {
                    if (row3[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Flex180_Der.Text = double.Parse(row3[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }
                    }
                }
            }

            // Index 8 feeds the left-side 90 flexion box.
            using (var reader4 = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[8], "FlugMeyer_Flexión_Hombro_Izq_90_angular_score.csv")))
            {
                var row4 = new CsvRow();
                reader4.ReadRow(row4);
                while (reader4.ReadRow(row4))
                {
                    if (row4[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Flex90_Izq.Text = double.Parse(row4[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }
                    }
                }
            }

            // Index 9 feeds the left-side 180 flexion box, the last of the six reads.
            using (var reader5 = new CsvFileReader(System.IO.Path.Combine(folderCoursePath_Content[9], "FlugMeyer_Flexión_Hombro_Izq_180_angular_score.csv")))
            {
                var row5 = new CsvRow();
                reader5.ReadRow(row5);
                while (reader5.ReadRow(row5))
                {
                    if (row5[0] == "Angular_Acceleration(rad/s2)")
                    {
                        try
                        {
                            Dispatcher.Invoke(() => { txt_AceleracionAngular_Flex180_Izq.Text = double.Parse(row5[1]).ToString("N2"); });
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
