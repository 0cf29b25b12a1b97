/*
 * Restores the values of a result window from a saved key/value CSV file, and opens a small modal
 * popup of score thresholds when the pointer enters a score area. LoadFromCsv reads
 * CourseResult_Data.csv from a given folder and skips its first row. It then sends each later row,
 * by the text in its first column, to one control, writing the second column as text, as a
 * combo-box index or as a checked flag. The four MouseEnter handlers share one popup field, one
 * dispatcher timer and the sex combo box. Each handler builds a popup and fills five threshold
 * rows chosen by the combo box text, then places the popup at the pointer and shows it modally.
 * While the shared popup field holds a window, every handler returns without building a new one.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Shapes = System.Windows.Shapes;
using Microsoft.Win32;

using MathNet.Numerics.LinearAlgebra.Single.Solvers;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    /// <summary>
    /// CourseResult_ADLアウトカム評価コース.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADLアウトカム評価コース : Window
    {

        #region 保存データ読み込む系
        /// <summary>
        /// Fills the window's controls from folderPath + "\CourseResult_Data.csv". If that file
        /// does not exist, the method returns without changing any control. Nothing is cleared
        /// first, so a control whose key is absent from the file keeps the value it already had.
        /// </summary>
        private void LoadFromCsv(string folderPath)
        {
            // The path is built here and again for the reader on the next line; both places must
            // change together if the file name or the separator changes.
            if (File.Exists(folderPath + @"\CourseResult_Data.csv"))
            {
                // The reader is created before the try block, so the finally block below runs only
                // once a reader exists and always has one to close.
                CsvFileReader reader = new CsvFileReader(folderPath + @"\CourseResult_Data.csv");
                try
                {
                    // One CsvRow instance is reused for every read, and ReadRow refills it each
                    // time. Each case below therefore copies row[1] straight into a control before
                    // the next read replaces it.
                    CsvRow row = new CsvRow();
                    // The first row is read here and nothing from it is used, so the content of
                    // the file's first line never reaches any control.
                    reader.ReadRow(row);
                    // Each later row holds a key in column 0 and a value in column 1, and the loop
                    // stops when ReadRow returns false. Keys may come in any order. If a key
                    // appears twice, the later row wins: two txt_Name rows holding A and then B
                    // leave B in the box.
                    while (reader.ReadRow(row))
                    {
                        // The switch matches keys exactly and is case-sensitive. A key with no
                        // case, including an empty first cell, matches nothing and its row is
                        // ignored, so each new saved field needs its own case here.
                        string prop = row[0];
                        switch (prop)
                        {
                            case "txt_RegistredDate":
                                // Every case checks row.Count > 1 before it reads row[1]. A row
                                // that holds only a key leaves its control unchanged instead of
                                // failing on the missing column.
                                if (row.Count > 1)
                                {
                                    // The text is copied exactly as stored, with no date parsing,
                                    // so the box shows whatever format was saved.
                                    this.txt_RegistredDate.Text = row[1];
                                }
                                break;

                            case "txt_Name":
                                if (row.Count > 1)
                                {
                                    this.txt_Name.Text = row[1];
                                }
                                break;

                            case "txt_Birth":
                                if (row.Count > 1)
                                {
                                    this.txt_Birth.Text = row[1];
                                }
                                break;

                            // The sex value is saved under a txt_ key but goes to the comb_Sex
                            // combo box. It is accepted in two forms: a whole number is used as an
                            // item index, and any other text is used as the display text.
                            case "txt_Sex":
                                if (row.Count > 1)
                                {
                                    int index;
                                    // Example: "1" parses and selects item 1, the second entry,
                                    // while a label such as the item's own text fails TryParse and
                                    // takes the Text branch.
                                    if (int.TryParse(row[1], out index))
                                    {
                                        this.comb_Sex.SelectedIndex = index;
                                    }
                                    else
                                    {
                                        // The Text set here matters later: the MouseEnter handlers
                                        // compare comb_Sex.Text with localized resource strings to
                                        // choose the male or the female thresholds.
                                        this.comb_Sex.Text = row[1];
                                    }
                                }
                                break;

                            // Height, weight and BMI are restored as stored strings and nothing is
                            // recalculated, so a saved BMI is shown as it is, next to the saved
                            // height and weight.
                            case "txt_Height":
                                if (row.Count > 1)
                                {
                                    this.txt_Height.Text = row[1];
                                }
                                break;

                            case "txt_Weight":
                                if (row.Count > 1)
                                {
                                    this.txt_Weight.Text = row[1];
                                }
                                break;


                            case "txt_BMI":
                                if (row.Count > 1)
                                {
                                    this.txt_BMI.Text = row[1];
                                }
                                break;

                            // The recorded date has its own key, separate from the registered
                            // date, and each value goes to its own box.
                            case "txt_RecordedDate":
                                if (row.Count > 1)
                                {
                                    this.txt_RecordedDate.Text = row[1];
                                }
                                break;

                            // The StrongLeft group stores the kg value, the score and the Next
                            // text under three separate keys, so a file can restore any subset of
                            // them.
                            case "txt_StrongLeft_Kg":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongLeft_Kg.Text = row[1];
                                }
                                break;

                            case "txt_StrongLeft_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongLeft_Score.Text = row[1];
                                }
                                break;

                            case "txt_StrongLeft_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongLeft_Next.Text = row[1];
                                }
                                break;


                            // The StrongRight group has the same three suffixes as the left side.
                            // The handlers below never read any of these boxes; they show only
                            // fixed threshold fields.
                            case "txt_StrongRight_Kg":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongRight_Kg.Text = row[1];
                                }
                                break;

                            case "txt_StrongRight_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongRight_Score.Text = row[1];
                                }
                                break;

                            case "txt_StrongRight_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_StrongRight_Next.Text = row[1];
                                }
                                break;

                            // The normal-walk group restores time, speed, left and right stride
                            // length, score and Next text, each as plain text with no unit
                            // conversion or number check.
                            case "txt_WalkNormal_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_Time.Text = row[1];
                                }
                                break;

                            case "txt_WalkNormal_Speed":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_Speed.Text = row[1];
                                }
                                break;

                            case "txt_WalkNormal_StrideLength_Left":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_StrideLength_Left.Text = row[1];
                                }
                                break;

                            case "txt_WalkNormal_StrideLength_Right":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_StrideLength_Right.Text = row[1];
                                }
                                break;

                            case "txt_WalkNormal_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_Score.Text = row[1];
                                }
                                break;

                            case "txt_WalkNormal_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkNormal_Next.Text = row[1];
                                }
                                break;


                            // The quick-walk group uses the same six suffixes as the normal-walk
                            // group. Only the prefix tells the two groups apart, so a key with the
                            // wrong prefix fills the other group's box.
                            case "txt_WalkQuick_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_Time.Text = row[1];
                                }
                                break;

                            case "txt_WalkQuick_Speed":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_Speed.Text = row[1];
                                }
                                break;

                            case "txt_WalkQuick_StrideLength_Left":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_StrideLength_Left.Text = row[1];
                                }
                                break;

                            case "txt_WalkQuick_StrideLength_Right":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_StrideLength_Right.Text = row[1];
                                }
                                break;

                            case "txt_WalkQuick_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_Score.Text = row[1];
                                }
                                break;

                            case "txt_WalkQuick_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_WalkQuick_Next.Text = row[1];
                                }
                                break;


                            // TUG results come in two numbered sets, TUG1 and TUG2, each with the
                            // same six fields. The digit is part of the key, so the two sets never
                            // overwrite each other.
                            case "txt_TUG1_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_Time.Text = row[1];
                                }
                                break;

                            case "txt_TUG1_Speed":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_Speed.Text = row[1];
                                }
                                break;

                            case "txt_TUG1_StrideLength_Left":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_StrideLength_Left.Text = row[1];
                                }
                                break;

                            case "txt_TUG1_StrideLength_Right":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_StrideLength_Right.Text = row[1];
                                }
                                break;

                            case "txt_TUG1_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_Score.Text = row[1];
                                }
                                break;

                            case "txt_TUG1_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG1_Next.Text = row[1];
                                }
                                break;

                            // The second TUG set repeats the first set's pattern exactly; only the
                            // key digit and the target boxes differ.
                            case "txt_TUG2_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_Time.Text = row[1];
                                }
                                break;

                            case "txt_TUG2_Speed":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_Speed.Text = row[1];
                                }
                                break;

                            case "txt_TUG2_StrideLength_Left":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_StrideLength_Left.Text = row[1];
                                }
                                break;

                            case "txt_TUG2_StrideLength_Right":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_StrideLength_Right.Text = row[1];
                                }
                                break;

                            case "txt_TUG2_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_Score.Text = row[1];
                                }
                                break;

                            case "txt_TUG2_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_TUG2_Next.Text = row[1];
                                }
                                break;

                            // The one-leg keys must be spelled OnleLeg, exactly as the controls
                            // are named, or no case matches them. The four groups Right1, Right2,
                            // Left1 and Left2 each carry Time, SpineRight, SpineLeft, Score and
                            // Next.
                            case "txt_OnleLegRight1_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight1_Time.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight1_SpineRight":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight1_SpineRight.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight1_SpineLeft":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight1_SpineLeft.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight1_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight1_Score.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight1_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight1_Next.Text = row[1];
                                }
                                break;


                            case "txt_OnleLegRight2_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight2_Time.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight2_SpineRight":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight2_SpineRight.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight2_SpineLeft":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight2_SpineLeft.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight2_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight2_Score.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegRight2_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegRight2_Next.Text = row[1];
                                }
                                break;


                            // The left-leg groups mirror the right-leg groups key for key, with
                            // Left in place of Right in the prefix.
                            case "txt_OnleLegLeft1_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft1_Time.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft1_SpineRight":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft1_SpineRight.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft1_SpineLeft":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft1_SpineLeft.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft1_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft1_Score.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft1_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft1_Next.Text = row[1];
                                }
                                break;


                            case "txt_OnleLegLeft2_Time":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft2_Time.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft2_SpineRight":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft2_SpineRight.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft2_SpineLeft":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft2_SpineLeft.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft2_Score":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft2_Score.Text = row[1];
                                }
                                break;

                            case "txt_OnleLegLeft2_Next":
                                if (row.Count > 1)
                                {
                                    this.txt_OnleLegLeft2_Next.Text = row[1];
                                }
                                break;

                            // The cb_ and rb_ forms of each key both set the same rb_ control, so
                            // a file that stored these choices under either prefix loads the same
                            // way.
                            case "cb_walk_1":
                            case "rb_walk_1":
                                if (row.Count > 1)
                                {
                                    // bool.Parse accepts only True or False, in any letter case
                                    // and with surrounding spaces. Any other text throws
                                    // FormatException, which leaves the loop through the empty
                                    // catch. This row and every row after it are then not applied,
                                    // while rows already read stay applied.
                                    this.rb_walk_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_walk_2":
                            case "rb_walk_2":
                                if (row.Count > 1)
                                {
                                    // If the rb_walk buttons share a radio group in the window,
                                    // checking one clears the others, so when several walk rows
                                    // hold True the last one read stays checked.
                                    this.rb_walk_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_walk_3":
                            case "rb_walk_3":
                                if (row.Count > 1)
                                {
                                    this.rb_walk_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            // The leg choices use the same two-prefix rule as the walk choices and
                            // set rb_leg_1 to rb_leg_3.
                            case "cb_leg_1":
                            case "rb_leg_1":
                                if (row.Count > 1)
                                {
                                    this.rb_leg_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_leg_2":
                            case "rb_leg_2":
                                if (row.Count > 1)
                                {
                                    this.rb_leg_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_leg_3":
                            case "rb_leg_3":
                                if (row.Count > 1)
                                {
                                    this.rb_leg_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            // The arm choices also accept both prefixes and target rb_arm_1 to
                            // rb_arm_3. Like the other bool rows, a value that is not True or
                            // False ends the load at this row.
                            case "cb_arm_1":
                            case "rb_arm_1":
                                if (row.Count > 1)
                                {
                                    this.rb_arm_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_arm_2":
                            case "rb_arm_2":
                                if (row.Count > 1)
                                {
                                    this.rb_arm_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_arm_3":
                            case "rb_arm_3":
                                if (row.Count > 1)
                                {
                                    this.rb_arm_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;


                            // Unlike the groups above, the pain items are read only under their
                            // cb_ key, and each row sets only the control with the same name.
                            case "cb_pain_1":
                                if (row.Count > 1)
                                {
                                    this.cb_pain_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_pain_2":
                                if (row.Count > 1)
                                {
                                    this.cb_pain_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_pain_3":
                                if (row.Count > 1)
                                {
                                    this.cb_pain_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_pain_4":
                                if (row.Count > 1)
                                {
                                    this.cb_pain_4.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            // The training choices go back to accepting both prefixes, with three
                            // rb_ targets.
                            case "cb_training_1":
                            case "rb_training_1":
                                if (row.Count > 1)
                                {
                                    this.rb_training_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_training_2":
                            case "rb_training_2":
                                if (row.Count > 1)
                                {
                                    this.rb_training_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_training_3":
                            case "rb_training_3":
                                if (row.Count > 1)
                                {
                                    this.rb_training_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            // The mFunction choices accept both prefixes and set rb_mFunction_1 to
                            // rb_mFunction_3.
                            case "cb_mFunction_1":
                            case "rb_mFunction_1":
                                if (row.Count > 1)
                                {
                                    this.rb_mFunction_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_mFunction_2":
                            case "rb_mFunction_2":
                                if (row.Count > 1)
                                {
                                    this.rb_mFunction_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_mFunction_3":
                            case "rb_mFunction_3":
                                if (row.Count > 1)
                                {
                                    this.rb_mFunction_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;


                            // The prog flags are read only under cb_ keys, like the pain items;
                            // six flags are restored this way.
                            case "cb_prog_1":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_prog_2":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_prog_3":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_prog_4":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_4.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_prog_5":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_5.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_prog_6":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_6.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            // cb_prog_6_text is set through Text, not bool.Parse, so it accepts
                            // any string and cannot end the load.
                            case "cb_prog_6_text":
                                if (row.Count > 1)
                                {
                                    this.cb_prog_6_text.Text = row[1];
                                }
                                break;

                            // The opinion group has five choices, where the other two-prefix
                            // groups have three, and it again accepts both the cb_ and rb_ forms.
                            case "cb_opinion_1":
                            case "rb_opinion_1":
                                if (row.Count > 1)
                                {
                                    this.rb_opinion_1.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_opinion_2":
                            case "rb_opinion_2":
                                if (row.Count > 1)
                                {
                                    this.rb_opinion_2.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_opinion_3":
                            case "rb_opinion_3":
                                if (row.Count > 1)
                                {
                                    this.rb_opinion_3.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_opinion_4":
                            case "rb_opinion_4":
                                if (row.Count > 1)
                                {
                                    this.rb_opinion_4.IsChecked = bool.Parse(row[1]);
                                }
                                break;

                            case "cb_opinion_5":
                            case "rb_opinion_5":
                                if (row.Count > 1)
                                {
                                    this.rb_opinion_5.IsChecked = bool.Parse(row[1]);
                                }
                                break;


                            // The writer text is copied unchanged; only txt_Monitoring below
                            // converts line breaks, so this field comes back exactly as its one
                            // CSV cell stored it.
                            case "tb_writer_text":
                                if (row.Count > 1)
                                {
                                    this.tb_writer_text.Text = row[1];
                                }
                                break;


                            case "txt_Monitoring":
                                if (row.Count > 1)
                                {
                                    // Line breaks in the monitoring text are stored as the
                                    // backspace character \b so the value fits in one CSV field,
                                    // and each one is turned back into CR LF here. Example: "a\bb"
                                    // becomes a, then a new line, then b.
                                    this.txt_Monitoring.Text = row[1].Replace("\b", "\r\n");
                                }
                                break;

                        }

                    }
                }
                catch { }
                finally
                {
                    // Close and Dispose run whether the loop ends normally or through the catch,
                    // so the file is released even after a row that failed to parse.
                    reader.Close();
                    reader.Dispose();
                }
            }
        }
        #endregion


        #region スコアのツールチップ表示処理
        /// <summary>
        /// Opens the popup of kg thresholds. The five rows come from four limits per sex: rows 1 to
        /// 4 read "&lt;" followed by a limit, and row 5 reads "&gt;=" followed by the fourth limit
        /// again, so the last row covers what the fourth row leaves out. Example with limits 20,
        /// 25, 30 and 35: &lt;20.0, &lt;25.0, &lt;30.0, &lt;35.0, &gt;=35.0.
        /// </summary>
        private void MouseEnter_StrongKg(object sender, MouseEventArgs e)
        {
            // scoreInfoWindow also serves as a busy flag: while it holds a window, all four
            // handlers return at once. This file only ever sets it to a new window, so no further
            // popup opens until it is set back to null.
            if (this.scoreInfoWindow != null)
            {
                return;
            }
            // The field is set before ShowDialog, which blocks, so any of these handlers that runs
            // while the popup is open finds it non-null and returns.
            this.scoreInfoWindow = new CourseResult_ADLアウトカム評価_ScoreInfoWindow();
            // The two header texts are set whatever the sex, so the header appears even when no
            // threshold rows get filled.
            this.scoreInfoWindow.SetHeader(this.scoreLevels_StrongKg_Header, this.scoreLevels_StrongKg_Header_2);

            // The sex is chosen by comparing the combo box's visible Text with the string found
            // under the Man resource key. If that key is missing, TryFindResource returns null,
            // the ?. makes the compared value null, and this branch is skipped for any non-null
            // Text.
            if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                // N1 formats each limit with one decimal in the current culture: 26 becomes
                // "26.0", and 1234.5 becomes "1,234.5" under an English culture. The label beside
                // each limit comes from the matching _Text field.
                this.scoreInfoWindow.SetLevel1("<" + this.scoreLevels_StrongKg_M1.ToString(@"N1"), this.scoreLevels_StrongKg_M1_Text);
                this.scoreInfoWindow.SetLevel2("<" + this.scoreLevels_StrongKg_M2.ToString(@"N1"), this.scoreLevels_StrongKg_M2_Text);
                this.scoreInfoWindow.SetLevel3("<" + this.scoreLevels_StrongKg_M3.ToString(@"N1"), this.scoreLevels_StrongKg_M3_Text);
                this.scoreInfoWindow.SetLevel4("<" + this.scoreLevels_StrongKg_M4.ToString(@"N1"), this.scoreLevels_StrongKg_M4_Text);
                // Row 5 reuses the fourth male limit with the opposite sign; from the fifth set,
                // only M5_Text is read, for the label.
                this.scoreInfoWindow.SetLevel5(">=" + this.scoreLevels_StrongKg_M4.ToString(@"N1"), this.scoreLevels_StrongKg_M5_Text);
            }
            else if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                // The female rows follow the same layout with the F limits. When the combo box
                // text matches neither resource string, neither branch runs and the popup opens
                // with only its header.
                this.scoreInfoWindow.SetLevel1("<" + this.scoreLevels_StrongKg_F1.ToString(@"N1"), this.scoreLevels_StrongKg_F1_Text);
                this.scoreInfoWindow.SetLevel2("<" + this.scoreLevels_StrongKg_F2.ToString(@"N1"), this.scoreLevels_StrongKg_F2_Text);
                this.scoreInfoWindow.SetLevel3("<" + this.scoreLevels_StrongKg_F3.ToString(@"N1"), this.scoreLevels_StrongKg_F3_Text);
                this.scoreInfoWindow.SetLevel4("<" + this.scoreLevels_StrongKg_F4.ToString(@"N1"), this.scoreLevels_StrongKg_F4_Text);
                this.scoreInfoWindow.SetLevel5(">=" + this.scoreLevels_StrongKg_F4.ToString(@"N1"), this.scoreLevels_StrongKg_F5_Text);
            }

            // The pointer position is taken relative to this window and then converted to screen
            // coordinates, so the popup's top-left corner is placed at the pointer.
            Point mousePoint = Mouse.GetPosition(this);
            Point windowPoint = this.PointToScreen(mousePoint);
            this.scoreInfoWindow.Top = windowPoint.Y;
            this.scoreInfoWindow.Left = windowPoint.X;
            // With Owner set to this window, the popup stays in front of it and closes when this
            // window closes.
            this.scoreInfoWindow.Owner = this;

            // The Tick handler is added to the shared timer on every call that passes the guard.
            // The same timer object serves all four popups.
            this.dispatcherTimer_scoreInfoWindow.Tick += DispatcherTimer_scoreInfoWindow_Tick;
            // TimeSpan(0, 0, 2) means hours, minutes and seconds, so a tick comes every two
            // seconds.
            this.dispatcherTimer_scoreInfoWindow.Interval = new TimeSpan(0, 0, 2);
            // The timer starts before ShowDialog because ShowDialog does not return until the
            // popup closes. DispatcherTimer ticks still arrive in that time because the modal loop
            // keeps pumping this thread's dispatcher.
            this.dispatcherTimer_scoreInfoWindow.Start();
            // ShowDialog makes the popup modal and disables this window until it closes, and this
            // handler does not return until then.
            this.scoreInfoWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the popup of normal-walk thresholds, with the same guard, placement and timer
        /// steps as MouseEnter_StrongKg but with the signs reversed. Rows 1 to 4 read "&gt;="
        /// followed by a limit, and row 5 reads "&lt;" followed by the fourth limit. Example with
        /// limits 1.5, 1.2, 1.0 and 0.8: &gt;=1.5, &gt;=1.2, &gt;=1.0, &gt;=0.8, &lt;0.8.
        /// </summary>
        private void MouseEnter_WalkNormal(object sender, MouseEventArgs e)
        {
            // The same shared guard as in the kg handler: an open popup from any of the four areas
            // blocks this one.
            if (this.scoreInfoWindow != null)
            {
                return;
            }
            this.scoreInfoWindow = new CourseResult_ADLアウトカム評価_ScoreInfoWindow();
            this.scoreInfoWindow.SetHeader(this.scoreLevels_WalkNormal_Header, this.scoreLevels_WalkNormal_Header_2);

            // The male branch is taken only when the combo box text equals the localized Man
            // string exactly; a restored index that selects a different item leads to the female
            // branch or to neither branch.
            if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_WalkNormal_M1.ToString(@"N1"), this.scoreLevels_WalkNormal_M1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_WalkNormal_M2.ToString(@"N1"), this.scoreLevels_WalkNormal_M2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_WalkNormal_M3.ToString(@"N1"), this.scoreLevels_WalkNormal_M3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_WalkNormal_M4.ToString(@"N1"), this.scoreLevels_WalkNormal_M4_Text);
                // As in the kg popup, row 5 repeats M4 with the opposite sign, and M5 supplies
                // only the label text.
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_WalkNormal_M4.ToString(@"N1"), this.scoreLevels_WalkNormal_M5_Text);
            }
            else if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_WalkNormal_F1.ToString(@"N1"), this.scoreLevels_WalkNormal_F1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_WalkNormal_F2.ToString(@"N1"), this.scoreLevels_WalkNormal_F2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_WalkNormal_F3.ToString(@"N1"), this.scoreLevels_WalkNormal_F3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_WalkNormal_F4.ToString(@"N1"), this.scoreLevels_WalkNormal_F4_Text);
                // The female row 5 likewise reuses F4, here with "<".
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_WalkNormal_F4.ToString(@"N1"), this.scoreLevels_WalkNormal_F5_Text);
            }

            // The placement steps match the kg handler, so the popup opens at the pointer position
            // where the mouse entered this area.
            Point mousePoint = Mouse.GetPosition(this);
            Point windowPoint = this.PointToScreen(mousePoint);
            this.scoreInfoWindow.Top = windowPoint.Y;
            this.scoreInfoWindow.Left = windowPoint.X;
            this.scoreInfoWindow.Owner = this;

            // This handler starts the same shared timer again with the same two-second interval.
            this.dispatcherTimer_scoreInfoWindow.Tick += DispatcherTimer_scoreInfoWindow_Tick;
            this.dispatcherTimer_scoreInfoWindow.Interval = new TimeSpan(0, 0, 2);
            this.dispatcherTimer_scoreInfoWindow.Start();
            // This blocks until the normal-walk popup closes.
            this.scoreInfoWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the popup of quick-walk thresholds, using the WalkQuick header, limits and labels
        /// with the "&gt;=" then "&lt;" order of the normal-walk popup. Each of the four handlers
        /// repeats the popup layout in full, so a layout change has to be made in all four.
        /// </summary>
        private void MouseEnter_WalkQuick(object sender, MouseEventArgs e)
        {
            // While any popup is held in scoreInfoWindow, this handler returns without building a
            // new one.
            if (this.scoreInfoWindow != null)
            {
                return;
            }
            this.scoreInfoWindow = new CourseResult_ADLアウトカム評価_ScoreInfoWindow();
            this.scoreInfoWindow.SetHeader(this.scoreLevels_WalkQuick_Header, this.scoreLevels_WalkQuick_Header_2);

            // The choice between the sexes again relies only on the combo box text matching a
            // resource string, as in the other handlers.
            if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_WalkQuick_M1.ToString(@"N1"), this.scoreLevels_WalkQuick_M1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_WalkQuick_M2.ToString(@"N1"), this.scoreLevels_WalkQuick_M2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_WalkQuick_M3.ToString(@"N1"), this.scoreLevels_WalkQuick_M3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_WalkQuick_M4.ToString(@"N1"), this.scoreLevels_WalkQuick_M4_Text);
                // Row 5 reads "<" followed by the fourth male quick-walk limit, the complement of
                // row 4.
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_WalkQuick_M4.ToString(@"N1"), this.scoreLevels_WalkQuick_M5_Text);
            }
            else if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_WalkQuick_F1.ToString(@"N1"), this.scoreLevels_WalkQuick_F1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_WalkQuick_F2.ToString(@"N1"), this.scoreLevels_WalkQuick_F2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_WalkQuick_F3.ToString(@"N1"), this.scoreLevels_WalkQuick_F3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_WalkQuick_F4.ToString(@"N1"), this.scoreLevels_WalkQuick_F4_Text);
                // The female row 5 reads "<" followed by F4, in the same way.
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_WalkQuick_F4.ToString(@"N1"), this.scoreLevels_WalkQuick_F5_Text);
            }

            // The popup is placed at the pointer's screen position, computed the same way as in
            // the other handlers.
            Point mousePoint = Mouse.GetPosition(this);
            Point windowPoint = this.PointToScreen(mousePoint);
            this.scoreInfoWindow.Top = windowPoint.Y;
            this.scoreInfoWindow.Left = windowPoint.X;
            this.scoreInfoWindow.Owner = this;

            // The shared timer gets the Tick handler added again and is restarted with a
            // two-second interval before the modal call.
            this.dispatcherTimer_scoreInfoWindow.Tick += DispatcherTimer_scoreInfoWindow_Tick;
            this.dispatcherTimer_scoreInfoWindow.Interval = new TimeSpan(0, 0, 2);
            this.dispatcherTimer_scoreInfoWindow.Start();
            this.scoreInfoWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the popup of TUG thresholds with one set of limits per sex and the "&gt;=" then
        /// "&lt;" row order used by the walk popups. Example with limits 8, 10, 12 and 14:
        /// &gt;=8.0, &gt;=10.0, &gt;=12.0, &gt;=14.0, &lt;14.0.
        /// </summary>
        private void MouseEnter_TUG(object sender, MouseEventArgs e)
        {
            // The same busy-field check as the other three handlers.
            if (this.scoreInfoWindow != null)
            {
                return;
            }
            this.scoreInfoWindow = new CourseResult_ADLアウトカム評価_ScoreInfoWindow();
            // The TUG header pair is set before the sex check, so it appears even when neither
            // branch fills the rows.
            this.scoreInfoWindow.SetHeader(this.scoreLevels_TUG_Header, this.scoreLevels_TUG_Header_2);

            if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Man")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_TUG_M1.ToString(@"N1"), this.scoreLevels_TUG_M1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_TUG_M2.ToString(@"N1"), this.scoreLevels_TUG_M2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_TUG_M3.ToString(@"N1"), this.scoreLevels_TUG_M3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_TUG_M4.ToString(@"N1"), this.scoreLevels_TUG_M4_Text);
                // Row 5 reuses M4 with "<", and only M5_Text supplies its label.
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_TUG_M4.ToString(@"N1"), this.scoreLevels_TUG_M5_Text);
            }
            else if (this.comb_Sex.Text == Application.Current.TryFindResource("CourseResult_ADLアウトカム評価コース_Sex_Woman")?.ToString())
            {
                this.scoreInfoWindow.SetLevel1(">=" + this.scoreLevels_TUG_F1.ToString(@"N1"), this.scoreLevels_TUG_F1_Text);
                this.scoreInfoWindow.SetLevel2(">=" + this.scoreLevels_TUG_F2.ToString(@"N1"), this.scoreLevels_TUG_F2_Text);
                this.scoreInfoWindow.SetLevel3(">=" + this.scoreLevels_TUG_F3.ToString(@"N1"), this.scoreLevels_TUG_F3_Text);
                this.scoreInfoWindow.SetLevel4(">=" + this.scoreLevels_TUG_F4.ToString(@"N1"), this.scoreLevels_TUG_F4_Text);
                // The female row 5 uses F4 with "<" in the same way.
                this.scoreInfoWindow.SetLevel5("<" + this.scoreLevels_TUG_F4.ToString(@"N1"), this.scoreLevels_TUG_F5_Text);
            }

            // The pointer position becomes screen coordinates for the popup's top-left corner.
            Point mousePoint = Mouse.GetPosition(this);
            Point windowPoint = this.PointToScreen(mousePoint);
            this.scoreInfoWindow.Top = windowPoint.Y;
            this.scoreInfoWindow.Left = windowPoint.X;
            this.scoreInfoWindow.Owner = this;

            // This handler adds the Tick handler and starts the shared two-second timer before
            // blocking, like the other three.
            this.dispatcherTimer_scoreInfoWindow.Tick += DispatcherTimer_scoreInfoWindow_Tick;
            this.dispatcherTimer_scoreInfoWindow.Interval = new TimeSpan(0, 0, 2);
            this.dispatcherTimer_scoreInfoWindow.Start();
            // The call blocks until the TUG popup closes.
            this.scoreInfoWindow.ShowDialog();
        }
        #endregion

    }
}
