/*
 * Fills the result tables of a course-result window from the score CSV files stored in each
 * exercise's folder, and builds or reloads a composite body image for the gait exercise. Each
 * table loader takes the first path in the exercise folder that contains "score.csv" and not
 * ".Bak", skips the header row, and matches rows by the label in their first cell. It then copies
 * the remaining cells, as raw text, into the window's text boxes. The gait loader also uses each
 * row's position to fill ten per-row slots. The image builder drives the shared workspace player
 * frame by frame, polling static flags until each frame is painted, and restores the colours,
 * background and 3D panel settings it changed in a finally block.
 */
using DRABEVEL;
using DRABEVEL.Measure;
using DRABEVEL.Measure.TelmeVik;
using Microsoft.Kinect;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        /// <summary>
        /// Fills the gait table from the score file in folder exerciseNumber_Marcha_Bipedestación:
        /// left, right and total averages, and up to ten per-row slots. Any exception from the
        /// directory listing, the reader or a cell lookup lands in the empty catch, so boxes filled
        /// before the failure keep their new text and the rest keep their old text.
        /// </summary>
        private void Get_ResultTable_GaitAnalysis()
        {
            try
            {
                // Holds the chosen score path; it is replaced only when a file name matches in the
                // loop below.
                string path_ScoreFile = "";
                if (folderCoursePath_Content.Length >= exerciseNumber_Marcha_Bipedestación)
                {
                    // Directory.GetFiles returns full paths, so both Contains tests below match
                    // anywhere in the path, folder names included, not just the file name.
                    string[] files = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Marcha_Bipedestación]);
                    foreach (string path in files)
                    {
                        // The first path containing "score.csv" and not containing ".Bak" is taken
                        // and the search stops. With several candidates, the winner depends on the
                        // order GetFiles returns them in.
                        if (path.Contains("score.csv"))
                            if (!path.Contains(".Bak"))
                            {
                                path_ScoreFile = path;
                                break;
                            }
                    }
                }
                // Reading starts only when the chosen path names an existing file. The using block
                // disposes the reader on every exit, including an exception that is passed on to
                // the catch.
                if (path_ScoreFile != null)
                    if (File.Exists(path_ScoreFile))
                        using (CsvFileReader reader = new CsvFileReader(path_ScoreFile))
                        {
                            // The same CsvRow object is handed to every ReadRow call below, so its
                            // cells always belong to the row just read.
                            CsvRow row = new CsvRow();

                            // Leemos la cabecera
                            reader.ReadRow(row);

                            // numRow counts data rows only, because the header was consumed before
                            // counting starts, so the first data row is 0.
                            int numRow = 0;
                            while (reader.ReadRow(row))
                            {
                                // Both switches act on every row: a row labelled as an average
                                // also fills a slot if its position falls in 3 to 12. Here,
                                // Left_Average, Right_Average and Total_Average rows give stride
                                // length, separation and speed in cells 1 to 3. Rows with any
                                // other label are ignored by this switch.
                                switch (row[0])
                                {
                                    // Microsoft.Kinect.JointType.FootLeft
                                    case "Left_Average":
                                        // The unit is appended to the CSV text as is, so a cell
                                        // "0.62" shows as "0.62m". No parsing, rounding or
                                        // validation happens.
                                        AverageLeft_StrideLength.Text = row[1] + ("m");
                                        AverageLeft_Separation.Text = row[2] + ("m");
                                        AverageLeft_Speed.Text = row[3] + ("m/min");
                                        break;
                                    // Microsoft.Kinect.JointType.FootRight
                                    case "Right_Average":
                                        // Right-foot averages use the same cell order as the
                                        // left-foot row: 1 stride length, 2 separation, 3 speed.
                                        AverageRight_StrideLength.Text = row[1] + ("m");
                                        AverageRight_Separation.Text = row[2] + ("m");
                                        AverageRight_Speed.Text = row[3] + ("m/min");
                                        break;
                                    // Average_FootTotal
                                    case "Total_Average":
                                        // Total averages come from their own labelled row and are
                                        // not computed from the left and right rows.
                                        Average_StrideLength.Text = row[1] + ("m");
                                        Average_Separation.Text = row[2] + ("m");
                                        Average_Speed.Text = row[3] + ("m/min");
                                        break;
                                }

                                // Position picks the slot. Data rows 3 to 12 fill slots 1 to 10,
                                // so the fourth data row (numRow 3) fills slot 1 and the
                                // thirteenth (numRow 12) fills slot 10. Rows 0 to 2 and any after
                                // 12 fill no slot.
                                switch (numRow)
                                {
                                    // Slot 1 shows cells 1 to 3 without unit suffixes, while slots
                                    // 2 to 10 add "m" and "m/min". In every slot, cell 4 goes to
                                    // the frame box unchanged.
                                    case 3:
                                        // The name box is assigned before the comparison, so an
                                        // empty first cell blanks the name. The other four boxes
                                        // of that slot then keep whatever text they had.
                                        if ((Current_Name_1.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_1.Text = row[1];
                                            Current_Separation_1.Text = row[2];
                                            Current_Speed_1.Text = row[3];
                                            Current_Frame_1.Text = row[4];
                                        }
                                        break;
                                    // Slot 2, from the fifth data row; from here on every slot
                                    // adds "m" to stride length and separation and "m/min" to
                                    // speed.
                                    case 4:
                                        if ((Current_Name_2.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_2.Text = row[1] + ("m");
                                            Current_Separation_2.Text = row[2] + ("m");
                                            Current_Speed_2.Text = row[3] + ("m/min");
                                            Current_Frame_2.Text = row[4];
                                        }
                                        break;
                                    // Slot 3, from the sixth data row (numRow 5).
                                    case 5:
                                        if ((Current_Name_3.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_3.Text = row[1] + ("m");
                                            Current_Separation_3.Text = row[2] + ("m");
                                            Current_Speed_3.Text = row[3] + ("m/min");
                                            Current_Frame_3.Text = row[4];
                                        }
                                        break;
                                    // Slot 4, from the seventh data row (numRow 6).
                                    case 6:
                                        if ((Current_Name_4.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_4.Text = row[1] + ("m");
                                            Current_Separation_4.Text = row[2] + ("m");
                                            Current_Speed_4.Text = row[3] + ("m/min");
                                            Current_Frame_4.Text = row[4];
                                        }
                                        break;
                                    // Slot 5, from the eighth data row (numRow 7).
                                    case 7:
                                        if ((Current_Name_5.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_5.Text = row[1] + ("m");
                                            Current_Separation_5.Text = row[2] + ("m");
                                            Current_Speed_5.Text = row[3] + ("m/min");
                                            Current_Frame_5.Text = row[4];
                                        }
                                        break;
                                    // Slot 6, from the ninth data row (numRow 8).
                                    case 8:
                                        if ((Current_Name_6.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_6.Text = row[1] + ("m");
                                            Current_Separation_6.Text = row[2] + ("m");
                                            Current_Speed_6.Text = row[3] + ("m/min");
                                            Current_Frame_6.Text = row[4];
                                        }
                                        break;
                                    // Slot 7, from the tenth data row (numRow 9).
                                    case 9:
                                        if ((Current_Name_7.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_7.Text = row[1] + ("m");
                                            Current_Separation_7.Text = row[2] + ("m");
                                            Current_Speed_7.Text = row[3] + ("m/min");
                                            Current_Frame_7.Text = row[4];
                                        }
                                        break;
                                    // Slot 8, from the eleventh data row (numRow 10).
                                    case 10:
                                        if ((Current_Name_8.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_8.Text = row[1] + ("m");
                                            Current_Separation_8.Text = row[2] + ("m");
                                            Current_Speed_8.Text = row[3] + ("m/min");
                                            Current_Frame_8.Text = row[4];
                                        }
                                        break;
                                    // Slot 9, from the twelfth data row (numRow 11).
                                    case 11:
                                        if ((Current_Name_9.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_9.Text = row[1] + ("m");
                                            Current_Separation_9.Text = row[2] + ("m");
                                            Current_Speed_9.Text = row[3] + ("m/min");
                                            Current_Frame_9.Text = row[4];
                                        }
                                        break;
                                    // Slot 10, from the thirteenth data row (numRow 12). Any later
                                    // row fills no slot but can still match an average label
                                    // above.
                                    case 12:
                                        if ((Current_Name_10.Text = row[0]) != "")
                                        {
                                            Current_StrideLength_10.Text = row[1] + ("m");
                                            Current_Separation_10.Text = row[2] + ("m");
                                            Current_Speed_10.Text = row[3] + ("m/min");
                                            Current_Frame_10.Text = row[4];
                                        }
                                        break;
                                }

                                // The counter moves only after both switches, so the slot switch
                                // sees the row's zero-based position among data rows.
                                numRow++;
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the four 180-degree turn boxes (time, angular velocity, angular acceleration,
        /// area) from the score file in folder exerciseNumber_Giro180_Marcha. Only cell 1 of each
        /// labelled row is used. If a label appears twice, the later row overwrites the earlier
        /// value. Exceptions are swallowed as in the gait loader.
        /// </summary>
        private void Get_ResultTable_180Turn()
        {
            try
            {
                string path_ScoreFile = "";
                if (folderCoursePath_Content.Length >= exerciseNumber_Giro180_Marcha)
                {
                    // Same lookup as the gait loader: the first listed path containing "score.csv"
                    // and not ".Bak".
                    string[] files = Directory.GetFiles(folderCoursePath_Content[exerciseNumber_Giro180_Marcha]);
                    foreach (string path in files)
                    {
                        if (path.Contains("score.csv"))
                            if (!path.Contains(".Bak"))
                            {
                                path_ScoreFile = path;
                                break;
                            }
                    }
                }
                if (path_ScoreFile != null)
                    if (File.Exists(path_ScoreFile))
                        using (CsvFileReader reader = new CsvFileReader(path_ScoreFile))
                        {
                            CsvRow row = new CsvRow();

                            // Leemos la cabecera
                            reader.ReadRow(row);

                            int numRow = 0;
                            while (reader.ReadRow(row))
                            {
                                // Labels must match exactly, case included, because a switch on
                                // string compares ordinally. For example, "Area(m2)" would leave
                                // the area box unchanged. Unknown labels are skipped.
                                switch (row[0])
                                {
                                    case "TOTAL_TIME(s)":
                                        // The cell text is shown without a unit; the unit appears
                                        // only in the row label.
                                        txt_4_TimeOfTurn.Text = row[1];
                                        break;
                                    case "ANGULAR_VELOCITY(m/s)":
                                        txt_4_AngularVelocity.Text = row[1];
                                        break;
                                    case "ANGULAR_ACELERATION(m/s2)":
                                        txt_4_AngularAceleration.Text = row[1];
                                        break;
                                    case "AREA(m2)":
                                        txt_4_Area.Text = row[1];
                                        break;
                                }
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one of two elbow-flexion tables from folder numExercise. Comparing numExercise
        /// with exerciseNumber_FlexiónCodo_HombroEnAbdución_Der chooses the txt_9 set of boxes or
        /// the txt_10 set. Each of the three recognised rows carries up to five values after its
        /// label, one per column. Errors are swallowed by the empty catch.
        /// </summary>
        private void Get_ResultTable_ElbowFlexion(int numExercise)
        {
            try
            {
                string path_ScoreFile = "";
                if (folderCoursePath_Content.Length >= numExercise)
                {
                    // numExercise is used directly as the index into folderCoursePath_Content, so
                    // callers pass the folder index, not a count.
                    string[] files = Directory.GetFiles(folderCoursePath_Content[numExercise]);
                    foreach (string path in files)
                    {
                        if (path.Contains("score.csv"))
                            if (!path.Contains(".Bak"))
                            {
                                path_ScoreFile = path;
                                break;
                            }
                    }
                }
                if (path_ScoreFile != null)
                    if (File.Exists(path_ScoreFile))
                        using (CsvFileReader reader = new CsvFileReader(path_ScoreFile))
                        {
                            CsvRow row = new CsvRow();

                            // Leemos la cabecera
                            reader.ReadRow(row);

                            int numRow = 0;
                            while (reader.ReadRow(row))
                            {
                                // Three labels are recognised. For each one, cells 1 to 5 go to
                                // columns 1 to 5 of the chosen set, and other labels are ignored.
                                switch (row[0])
                                {
                                    case "ELBOW_FLEXION_MAX(deg)":
                                        // Only exerciseNumber_FlexiónCodo_HombroEnAbdución_Der
                                        // fills the txt_9 boxes. Any other exercise number, not
                                        // just the second elbow exercise, fills the txt_10 boxes.
                                        if (numExercise == exerciseNumber_FlexiónCodo_HombroEnAbdución_Der)
                                        {
                                            // Missing cells show the placeholder "_.__". For
                                            // example, a row with a label and two values fills
                                            // columns 1 and 2 and puts "_.__" in columns 3 to 5.
                                            // Cells after the fifth value are ignored.
                                            txt_9_1_ElbowFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_9_2_ElbowFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_9_3_ElbowFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_9_4_ElbowFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_9_5_ElbowFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_10_1_ElbowFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_10_2_ElbowFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_10_3_ElbowFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_10_4_ElbowFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_10_5_ElbowFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_VELOCITY(m/s)":
                                        // Velocity rows use the same txt_9 / txt_10 split and the
                                        // same placeholder rule as the flexion row.
                                        if (numExercise == exerciseNumber_FlexiónCodo_HombroEnAbdución_Der)
                                        {
                                            txt_9_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_9_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_9_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_9_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_9_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_10_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_10_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_10_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_10_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_10_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_ACELERATION(m/s2)":
                                        // Acceleration rows follow the same split. The label
                                        // spelling "ACELERATION" must match the file exactly.
                                        if (numExercise == exerciseNumber_FlexiónCodo_HombroEnAbdución_Der)
                                        {
                                            txt_9_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_9_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_9_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_9_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_9_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_10_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_10_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_10_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_10_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_10_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                }
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one of two knee-to-mouth tables from folder numExercise.
        /// exerciseNumber_Test_RodillaBoca_Der selects the txt_11 boxes, and any other number
        /// selects the txt_12 boxes. The recognised labels are the same three as in the
        /// elbow-flexion files, including ELBOW_FLEXION_MAX(deg). Errors are swallowed by the empty
        /// catch.
        /// </summary>
        private void Get_ResultTable_KneeMouth(int numExercise)
        {
            try
            {
                string path_ScoreFile = "";
                if (folderCoursePath_Content.Length >= numExercise)
                {
                    string[] files = Directory.GetFiles(folderCoursePath_Content[numExercise]);
                    foreach (string path in files)
                    {
                        if (path.Contains("score.csv"))
                            if (!path.Contains(".Bak"))
                            {
                                path_ScoreFile = path;
                                break;
                            }
                    }
                }
                if (path_ScoreFile != null)
                    if (File.Exists(path_ScoreFile))
                        using (CsvFileReader reader = new CsvFileReader(path_ScoreFile))
                        {
                            CsvRow row = new CsvRow();

                            // Leemos la cabecera
                            reader.ReadRow(row);

                            int numRow = 0;
                            while (reader.ReadRow(row))
                            {
                                // The same three labels as the elbow loader are matched; only the
                                // target boxes differ.
                                switch (row[0])
                                {
                                    case "ELBOW_FLEXION_MAX(deg)":
                                        // Equality with exerciseNumber_Test_RodillaBoca_Der picks
                                        // txt_11; every other value picks txt_12.
                                        if (numExercise == exerciseNumber_Test_RodillaBoca_Der)
                                        {
                                            // A short row leaves "_.__" in the columns it lacks,
                                            // so a row with only a label shows the placeholder in
                                            // all five columns.
                                            txt_11_1_ElbowFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_11_2_ElbowFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_11_3_ElbowFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_11_4_ElbowFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_11_5_ElbowFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_12_1_ElbowFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_12_2_ElbowFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_12_3_ElbowFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_12_4_ElbowFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_12_5_ElbowFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_VELOCITY(m/s)":
                                        // Velocity values go to the same set as the flexion row of
                                        // this call, chosen by the same comparison.
                                        if (numExercise == exerciseNumber_Test_RodillaBoca_Der)
                                        {
                                            txt_11_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_11_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_11_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_11_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_11_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_12_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_12_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_12_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_12_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_12_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_ACELERATION(m/s2)":
                                        // Acceleration values go to the same set, with the same
                                        // five-column placeholder rule.
                                        if (numExercise == exerciseNumber_Test_RodillaBoca_Der)
                                        {
                                            txt_11_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_11_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_11_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_11_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_11_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_12_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_12_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_12_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_12_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_12_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                }
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one of two hip-flexion tables from folder numExercise.
        /// exerciseNumber_Flexión_Cadera_Sedentación_Der selects the txt_13 boxes, and any other
        /// number selects the txt_14 boxes. Only the flexion label differs from the elbow loaders;
        /// the velocity and acceleration labels are the same. Errors are swallowed by the empty
        /// catch.
        /// </summary>
        private void Get_ResultTable_HipFlexion(int numExercise)
        {
            try
            {
                string path_ScoreFile = "";
                if (folderCoursePath_Content.Length >= numExercise)
                {
                    string[] files = Directory.GetFiles(folderCoursePath_Content[numExercise]);
                    foreach (string path in files)
                    {
                        if (path.Contains("score.csv"))
                            if (!path.Contains(".Bak"))
                            {
                                path_ScoreFile = path;
                                break;
                            }
                    }
                }
                if (path_ScoreFile != null)
                    if (File.Exists(path_ScoreFile))
                        using (CsvFileReader reader = new CsvFileReader(path_ScoreFile))
                        {
                            CsvRow row = new CsvRow();

                            // Leemos la cabecera
                            reader.ReadRow(row);

                            int numRow = 0;
                            while (reader.ReadRow(row))
                            {
                                // HIP_FLEXION_MAX(deg) replaces the elbow label. Velocity and
                                // acceleration rows are matched by the labels shared with the
                                // other loaders.
                                switch (row[0])
                                {
                                    case "HIP_FLEXION_MAX(deg)":
                                        // Equality with
                                        // exerciseNumber_Flexión_Cadera_Sedentación_Der picks
                                        // txt_13; every other value picks txt_14.
                                        if (numExercise == exerciseNumber_Flexión_Cadera_Sedentación_Der)
                                        {
                                            // Columns 1 to 5 take cells 1 to 5. Any column past
                                            // the row's last cell shows "_.__".
                                            txt_13_1_HipFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_13_2_HipFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_13_3_HipFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_13_4_HipFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_13_5_HipFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_14_1_HipFlexion.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_14_2_HipFlexion.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_14_3_HipFlexion.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_14_4_HipFlexion.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_14_5_HipFlexion.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_VELOCITY(m/s)":
                                        // Velocity values follow the same set choice and
                                        // placeholder rule as the flexion row.
                                        if (numExercise == exerciseNumber_Flexión_Cadera_Sedentación_Der)
                                        {
                                            txt_13_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_13_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_13_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_13_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_13_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_14_1_AngularVelocity.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_14_2_AngularVelocity.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_14_3_AngularVelocity.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_14_4_AngularVelocity.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_14_5_AngularVelocity.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                    case "ANGULAR_ACELERATION(m/s2)":
                                        // Acceleration values follow the same set choice and
                                        // placeholder rule.
                                        if (numExercise == exerciseNumber_Flexión_Cadera_Sedentación_Der)
                                        {
                                            txt_13_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_13_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_13_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_13_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_13_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        else
                                        {
                                            txt_14_1_AngularAceleration.Text = row.Count > 1 ? row[1] : "_.__";
                                            txt_14_2_AngularAceleration.Text = row.Count > 2 ? row[2] : "_.__";
                                            txt_14_3_AngularAceleration.Text = row.Count > 3 ? row[3] : "_.__";
                                            txt_14_4_AngularAceleration.Text = row.Count > 4 ? row[4] : "_.__";
                                            txt_14_5_AngularAceleration.Text = row.Count > 5 ? row[5] : "_.__";
                                        }
                                        break;
                                }
                            }
                        }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces the composite body image for folder exerciseNumber_Marcha_Bipedestación. A
        /// saved PNG is reused when FileState.info and CourseResultControlInfo.info hold the same
        /// start and end frames. Otherwise the gait video is loaded into the workspace, the method
        /// waits for its analysis, steps through frameList painting each frame into the multi-body
        /// drawing, then scales, captures and shows the result. Every wait polls in 10 ms steps and
        /// returns as soon as controlTime_ForceFinish is set.
        /// </summary>
        private void GetAllImages()
        {
            int numExercise = exerciseNumber_Marcha_Bipedestación;
            long controlFileState_Start_Frame = 0;
            long controlFileState_End_Frame = 0;
            // Init
            if (numExercise < folderCoursePath_Content.Length)
            {
                // A file named SKIP in the exercise folder turns the whole image step off.
                if (!File.Exists(folderCoursePath_Content[numExercise] + "\\SKIP"))
                {
                    // The start and end frames from FileState.info are the reference pair. The
                    // saved image is reused only when CourseResultControlInfo.info exists and
                    // holds exactly that pair. A difference in either number, or a missing file,
                    // falls through to regenerating.
                    if (File.Exists(folderCoursePath_Content[numExercise] + "\\FileState.info"))
                    {
                        FileStateSave fileStateSaveData = new FileStateSave(folderCoursePath_Content[numExercise] + "\\FileState.info");
                        controlFileState_Start_Frame = fileStateSaveData.fileStateInfo.Start_Frame;
                        controlFileState_End_Frame = fileStateSaveData.fileStateInfo.End_Frame;
                        // Look CourseResultControlInfo.info (control)
                        if (File.Exists(folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info"))
                        {
                            FileStateSave fileStateSaveData2 = new FileStateSave(folderCoursePath_Content[numExercise] + "\\CourseResultControlInfo.info");
                            // Control equals frames info
                            if (controlFileState_Start_Frame == fileStateSaveData2.fileStateInfo.Start_Frame && controlFileState_End_Frame == fileStateSaveData2.fileStateInfo.End_Frame)
                                if (File.Exists(folderCoursePath_Content[numExercise] + "\\Image_MultyPaintBody.png"))
                                {
                                    // Image.FromFile loads the PNG, and
                                    // BitMapTransform.ToWpfBitmap turns it into the WPF source
                                    // kept in imageSource_MultyPaintBody, the same field the
                                    // generating path shows.
                                    imageSource_MultyPaintBody = (new BitMapTransform().ToWpfBitmap((System.Drawing.Bitmap)System.Drawing.Image.FromFile(folderCoursePath_Content[numExercise] + "\\Image_MultyPaintBody.png")));
                                    // The window's image control is set through its
                                    // Dispatcher.Invoke, which runs the assignment on the window's
                                    // thread and waits for it to finish.
                                    this.Dispatcher.Invoke((Action)(()
                                        =>
                                    {
                                        img_MultyBodyPaint.Source = imageSource_MultyPaintBody;
                                    }));
                                    // Returning here skips the try block below, so no colours,
                                    // background or panel settings have been changed and none need
                                    // restoring.
                                    return;
                                }
                        }
                    }
                    // From here on, every exit passes through the finally block, including the
                    // early returns on controlTime_ForceFinish and any exception. That block
                    // undoes the colour, background and 3D panel changes.
                    try
                    {
                        // Init colors lines
                        boneColor_Play1_OriginalValue = MainWindow.boneColor_Play1;
                        // Both bone colours are saved in fields before they change, so the finally
                        // block can put them back. White bone colours are switched to DarkGray
                        // while the drawing background is WhiteSmoke.
                        boneColor_Play2_OriginalValue = MainWindow.boneColor_Play2;
                        if (MainWindow.boneColor_Play1 == System.Drawing.Color.White) MainWindow.boneColor_Play1 = System.Drawing.Color.DarkGray;
                        if (MainWindow.boneColor_Play2 == System.Drawing.Color.White) MainWindow.boneColor_Play2 = System.Drawing.Color.DarkGray;
                        // This background is set back to Black in the finally block, not to the
                        // value it had before this line.
                        OpenTK_Body.Background = System.Drawing.Color.WhiteSmoke;

                        // Wait charge video
                        while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                        {
                            // Each turn sleeps 10 ms, then Application.DoEvents processes pending
                            // Windows Forms messages while this method blocks. The force-finish
                            // flag is checked on every turn.
                            Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        // Force Open Element
                        if (CourseResultHelper.SelectedItem != exerciseNumber_Marcha_Bipedestación || DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null
                             || DRABEVEL.Measure.MeasureHelper.measureControlPlay1.GetType() != typeof(DRABEVEL.Measure.TelmeVik.MedicionMarcha))
                        {
                            // The video is reloaded when another item is selected or the current
                            // measurement is not a MedicionMarcha. IsVideoCharged is cleared
                            // first, so the wait below cannot pass on the previous video and ends
                            // only once the forced load sets it again.
                            WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                                CourseResultHelper.SelectedItem = exerciseNumber_Marcha_Bipedestación;
                                WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(folderCoursePath_Content[numExercise], CourseResultHelper.CourseResult_title);
                            }));
                            // Espera de carga de video
                            while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                            {
                                Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                                if (controlTime_ForceFinish) return;
                            }
                        }
                        // Espera de medición analizada
                        while (DRABEVEL.Measure.MeasureHelper.measureControlPlay1 == null || !((DRABEVEL.Measure.TelmeVik.MedicionMarcha)DRABEVEL.Measure.MeasureHelper.measureControlPlay1).IsAnalized)
                        {
                            // Polls until player 1's measurement reports IsAnalized. The cast
                            // assumes measureControlPlay1 is a MedicionMarcha once it is non-null.
                            Thread.Sleep(10); System.Windows.Forms.Application.DoEvents();
                            if (controlTime_ForceFinish) return;
                        }

                        // Get_FrameList runs after the analysis is ready and before frameList is
                        // walked below.
                        Get_FrameList();
                        // The player is read once here, so every GoToFrame below goes to this
                        // instance.
                        WorkSapace_PlayerControl playerControl = WorkSpace.workSpace_playerControl1;
                        WorkSpace.LinkModo = true;
                        WorkSpace.numLinkModo = 1;

                        // Generar imágenes

                        // Init Pinta Cuerpo
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Activar Coloreado y activar 3D

                            // Act Coloreado Skeletal
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();

                            // Activar 3D
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(0, 0, false);
                        }));
                        // After the colour and 3D switch, messages are pumped and the method
                        // pauses 500 ms before the 3D panel is configured.
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(500);
                        // ToolPanel_KeepValues stores the current 3D panel settings.
                        // ToolPanel_RestoreValues in the finally block brings them back after
                        // ToolPanel_depth3DSelect(2) changes them for the images.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // Copiar parámetros antiguos
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_KeepValues();
                            // Configurar parámetros en 3D para las imágenes
                            ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_depth3DSelect(2);
                        }));

                        // Init Pintacuerpo
                        OpenTK_Body.InitMultyPaintBody();

                        // Go frame a frame
                        try
                        {
                            // InitMultyPaintBody starts the drawing before this walk, and
                            // EndMultyPaintBody in the finally block closes it on every path.
                            // Frames are visited in list order. An exception inside the walk ends
                            // it, but the frames already painted are still scaled and captured
                            // after the catch.
                            for (int i = 0; i < frameList.Count; i++)
                            {
                                long numFrame = frameList[i];
                                // GoToFrame only requests the frame. The loop below waits until
                                // NumFrameVideo1 reports that number, then waits 500 ms more
                                // before painting.
                                playerControl.GoToFrame(numFrame);

                                while (WorkSapace_PlayerControl.NumFrameVideo1 != numFrame)
                                {
                                    Thread.Sleep(10);
                                    System.Windows.Forms.Application.DoEvents();
                                    if (controlTime_ForceFinish) return;
                                }
                                Thread.Sleep(500);

                                // Pintar una vez más por si el cuerpo cambia de posición
                                // Pintacuerpo
                                PrintDialog.GetImage_Flag = true;
                                // Setting GetImage_Flag and GetCurrent3DImage_Flag2 requests a
                                // paint of the current frame. The next step starts only after both
                                // flags are false again.
                                PrintDialog.GetCurrent3DImage_Flag2 = true;
                                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                                {
                                    Thread.Sleep(10);
                                    System.Windows.Forms.Application.DoEvents();
                                    if (controlTime_ForceFinish) return;
                                }

                                // Pintacuerpo
                                PrintDialog.GetImage_Flag = true;
                                // A second identical request for the same frame, so each frame is
                                // painted twice before the player moves on.
                                PrintDialog.GetCurrent3DImage_Flag2 = true;
                                while (PrintDialog.GetCurrent3DImage_Flag2 || PrintDialog.GetImage_Flag)
                                {
                                    Thread.Sleep(10);
                                    System.Windows.Forms.Application.DoEvents();
                                    if (controlTime_ForceFinish) return;
                                }


                                // Espera para limpiar la caché
                                System.Windows.Forms.Application.DoEvents();
                                // Messages are pumped and the method waits 100 ms before the next
                                // GoToFrame.
                                Thread.Sleep(100);
                            }
                        }
                        catch
                        {
                            // Fin de pintura
                        }
                        // El escalado hay que hacerlo después del recorrido por todos los frames
                        OpenTK_Body.DrawMultyPaintBody(20, null, 30, OpenTK_Body.Type_DrawMultyPaintBody_PlaneView.NO_USE); 

                        // Obtenemos imagen
                        GetMultyPaintBody_Image();
                        // GetMultyPaintBody_Image runs just before this. The image control then
                        // receives imageSource_MultyPaintBody through the window's dispatcher, the
                        // same field the cached branch fills.
                        this.Dispatcher.Invoke((Action)(()
                            => 
                        {
                            img_MultyBodyPaint.Source = imageSource_MultyPaintBody;
                        }));
                    }
                    finally
                    {
                        // Restaurar values
                        OpenTK_Body.EndMultyPaintBody();
                        ((WorkSpace_3DView)WorkSpace.workSpace_view2_3D).ToolPanel_RestoreValues();
                        // Restore pen and Background
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        // Bone colours return to the values saved at the start of the try block,
                        // whether the method finished, returned early or threw.
                        MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                        // The background is set to Black here, whatever it was before the
                        // WhiteSmoke switch.
                        OpenTK_Body.Background = System.Drawing.Color.Black;

                        // Restore pen and Background
                        MainWindow.boneColor_Play1 = boneColor_Play1_OriginalValue;
                        MainWindow.boneColor_Play2 = boneColor_Play2_OriginalValue;
                        OpenTK_Body.Background = System.Drawing.Color.Black;
                    }
                }
            }
        }

        
    }
}
