/*
 * Saves the state of a course-result window to disk as two files: a key/value CSV of the form's
 * fields and a plain-text comment file. SaveIntoCsv builds each CSV row as a fresh CsvRow holding
 * a key string and the matching control's current text, selected index or checked state. It hands
 * every row to a single CsvFileWriter in a fixed sequence. The CSV goes into the folder passed in,
 * while the comment file goes into the window's folderCoursePath field, so the two files can end
 * up in different directories. Each file is written in its own try block, so a failure in one is
 * logged through LogOut and does not stop the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Text;
using System.IO;

namespace DRABEVEL.CourseResult.CourseResult_ADLアウトカム評価コース
{
    /// <summary>
    /// CourseResult_ADLアウトカム評価.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADLアウトカム評価コース : Window
    {
        /// <summary>
        /// Writes CourseResult_Data.csv under folderPath, then Comment.txt under folderCoursePath.
        /// Nothing is returned and no exception leaves the method: every failure is logged and
        /// swallowed. A caller therefore cannot tell from the call alone whether either file was
        /// actually written.
        /// </summary>
        private void SaveIntoCsv(string folderPath)
        {
            // Declared before the try so the catch block can still reach it and close a partly
            // written file when a later row throws.
            CsvFileWriter writer = null;
            try
            {
                // The path is built by plain concatenation with a backslash, so folderPath is
                // expected without a trailing separator: "C:\data" gives
                // "C:\data\CourseResult_Data.csv", while "C:\data\" gives a doubled separator.
                string path = folderPath + "\\CourseResult_Data.csv";

                // Any existing file is removed first, so every save rebuilds the file from
                // scratch. Because the delete comes before any writing, a failure after this point
                // leaves either no file or one that stops at the failing row.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                // UTF8Encoding(true) makes the file begin with the UTF-8 byte order mark, so any
                // reader has to tolerate or skip that mark in front of the first key.
                writer = new CsvFileWriter(path, new UTF8Encoding(true));

                // Header row. Every following row has exactly two cells, a key in the first column
                // and a value in the second. A new CsvRow is created for each row so cells never
                // carry over from the previous one.
                CsvRow row = new CsvRow();
                row.Add("Data");
                row.Add("Value");
                writer.WriteRow(row);

                // The version field is written straight after the header, ahead of all form data,
                // so it is always the first data row of the file.
                row = new CsvRow();
                row.Add("Version");
                row.Add(version.ToString());
                writer.WriteRow(row);

                //登録日時
                row = new CsvRow();
                // Text boxes are written exactly as shown on screen, with no parsing or
                // validation. An empty box still produces a row with an empty value, so the number
                // and order of rows stay the same whatever the user has filled in.
                row.Add("txt_RegistredDate");
                row.Add(this.txt_RegistredDate.Text);
                writer.WriteRow(row);

                //氏名
                row = new CsvRow();
                row.Add("txt_Name");
                row.Add(this.txt_Name.Text);
                writer.WriteRow(row);

                //生年月日
                row = new CsvRow();
                row.Add("txt_Birth");
                row.Add(this.txt_Birth.Text);
                writer.WriteRow(row);

                //性別
                row = new CsvRow();
                row.Add("txt_Sex");
                // The key says txt_Sex, but the value is the combo box's SelectedIndex rather than
                // any text. With nothing selected it writes -1, for the first item 0, for the
                // second 1.
                row.Add(this.comb_Sex.SelectedIndex.ToString());
                writer.WriteRow(row);

                //身長
                row = new CsvRow();
                row.Add("txt_Height");
                row.Add(this.txt_Height.Text);
                writer.WriteRow(row);

                //体重
                row = new CsvRow();
                row.Add("txt_Weight");
                row.Add(this.txt_Weight.Text);
                writer.WriteRow(row);

                //BMI
                row = new CsvRow();
                row.Add("txt_BMI");
                row.Add(this.txt_BMI.Text);
                writer.WriteRow(row);

                //測定日時
                row = new CsvRow();
                row.Add("txt_RecordedDate");
                row.Add(this.txt_RecordedDate.Text);
                writer.WriteRow(row);

                //測定結果
                //筋力

                //kg 左
                row = new CsvRow();
                // Strength results: for each side the kg reading, score and Next value are written
                // one after another, left side first, then right.
                row.Add("txt_StrongLeft_Kg");
                row.Add(this.txt_StrongLeft_Kg.Text);
                writer.WriteRow(row);

                //筋力 左
                row = new CsvRow();
                row.Add("txt_StrongLeft_Score");
                row.Add(this.txt_StrongLeft_Score.Text);
                writer.WriteRow(row);

                //筋力 左
                row = new CsvRow();
                row.Add("txt_StrongLeft_Next");
                row.Add(this.txt_StrongLeft_Next.Text);
                writer.WriteRow(row);

                //筋力 右
                row = new CsvRow();
                row.Add("txt_StrongRight_Kg");
                row.Add(this.txt_StrongRight_Kg.Text);
                writer.WriteRow(row);

                //筋力 右
                row = new CsvRow();
                row.Add("txt_StrongRight_Score");
                row.Add(this.txt_StrongRight_Score.Text);
                writer.WriteRow(row);

                //筋力 右
                row = new CsvRow();
                row.Add("txt_StrongRight_Next");
                row.Add(this.txt_StrongRight_Next.Text);
                writer.WriteRow(row);


                //歩行
                //秒 通常
                row = new CsvRow();
                // Walking blocks use six rows each, in the order time, speed, left stride length,
                // right stride length, score, Next. The normal-pace block comes before the
                // quick-pace block.
                row.Add("txt_WalkNormal_Time");
                row.Add(this.txt_WalkNormal_Time.Text);
                writer.WriteRow(row);

                //m/s 通常
                row = new CsvRow();
                row.Add("txt_WalkNormal_Speed");
                row.Add(this.txt_WalkNormal_Speed.Text);
                writer.WriteRow(row);

                //ストライド長左 通常
                row = new CsvRow();
                row.Add("txt_WalkNormal_StrideLength_Left");
                row.Add(this.txt_WalkNormal_StrideLength_Left.Text);
                writer.WriteRow(row);

                //ストライド長右 通常
                row = new CsvRow();
                row.Add("txt_WalkNormal_StrideLength_Right");
                row.Add(this.txt_WalkNormal_StrideLength_Right.Text);
                writer.WriteRow(row);

                //点数 通常
                row = new CsvRow();
                row.Add("txt_WalkNormal_Score");
                row.Add(this.txt_WalkNormal_Score.Text);
                writer.WriteRow(row);

                //Next 通常
                row = new CsvRow();
                row.Add("txt_WalkNormal_Next");
                row.Add(this.txt_WalkNormal_Next.Text);
                writer.WriteRow(row);


                //秒 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_Time");
                row.Add(this.txt_WalkQuick_Time.Text);
                writer.WriteRow(row);

                //m/s 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_Speed");
                row.Add(this.txt_WalkQuick_Speed.Text);
                writer.WriteRow(row);

                //ストライド長左 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_StrideLength_Left");
                row.Add(this.txt_WalkQuick_StrideLength_Left.Text);
                writer.WriteRow(row);

                //ストライド長右 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_StrideLength_Right");
                row.Add(this.txt_WalkQuick_StrideLength_Right.Text);
                writer.WriteRow(row);

                //点数 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_Score");
                row.Add(this.txt_WalkQuick_Score.Text);
                writer.WriteRow(row);

                //Next 早歩き
                row = new CsvRow();
                row.Add("txt_WalkQuick_Next");
                row.Add(this.txt_WalkQuick_Next.Text);
                writer.WriteRow(row);


                //バランス
                //TUG1
                //秒 TUG1
                row = new CsvRow();
                // The TUG1 and TUG2 blocks repeat the same six-key pattern as the walking blocks,
                // each with its own prefix, TUG1 first.
                row.Add("txt_TUG1_Time");
                row.Add(this.txt_TUG1_Time.Text);
                writer.WriteRow(row);

                //m/s TUG1
                row = new CsvRow();
                row.Add("txt_TUG1_Speed");
                row.Add(this.txt_TUG1_Speed.Text);
                writer.WriteRow(row);

                //ストライド長左 TUG1
                row = new CsvRow();
                row.Add("txt_TUG1_StrideLength_Left");
                row.Add(this.txt_TUG1_StrideLength_Left.Text);
                writer.WriteRow(row);

                //ストライド長右 TUG1
                row = new CsvRow();
                row.Add("txt_TUG1_StrideLength_Right");
                row.Add(this.txt_TUG1_StrideLength_Right.Text);
                writer.WriteRow(row);

                //点数 TUG1
                row = new CsvRow();
                row.Add("txt_TUG1_Score");
                row.Add(this.txt_TUG1_Score.Text);
                writer.WriteRow(row);

                //Next TUG1
                row = new CsvRow();
                row.Add("txt_TUG1_Next");
                row.Add(this.txt_TUG1_Next.Text);
                writer.WriteRow(row);

                //TUG2
                //秒 TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_Time");
                row.Add(this.txt_TUG2_Time.Text);
                writer.WriteRow(row);

                //m/s TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_Speed");
                row.Add(this.txt_TUG2_Speed.Text);
                writer.WriteRow(row);

                //ストライド長左 TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_StrideLength_Left");
                row.Add(this.txt_TUG2_StrideLength_Left.Text);
                writer.WriteRow(row);

                //ストライド長右 TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_StrideLength_Right");
                row.Add(this.txt_TUG2_StrideLength_Right.Text);
                writer.WriteRow(row);

                //点数 TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_Score");
                row.Add(this.txt_TUG2_Score.Text);
                writer.WriteRow(row);

                //Next TUG2
                row = new CsvRow();
                row.Add("txt_TUG2_Next");
                row.Add(this.txt_TUG2_Next.Text);
                writer.WriteRow(row);

                //右足立ち
                //1
                //秒
                row = new CsvRow();
                // One-leg standing blocks use five rows each: time, SpineRight, SpineLeft, score,
                // Next. The right-leg trials 1 and 2 come first, then the left-leg trials 1 and 2.
                row.Add("txt_OnleLegRight1_Time");
                row.Add(this.txt_OnleLegRight1_Time.Text);
                writer.WriteRow(row);

                //脊柱右
                row = new CsvRow();
                row.Add("txt_OnleLegRight1_SpineRight");
                row.Add(this.txt_OnleLegRight1_SpineRight.Text);
                writer.WriteRow(row);

                //脊柱左
                row = new CsvRow();
                row.Add("txt_OnleLegRight1_SpineLeft");
                row.Add(this.txt_OnleLegRight1_SpineLeft.Text);
                writer.WriteRow(row);

                //点数
                row = new CsvRow();
                row.Add("txt_OnleLegRight1_Score");
                row.Add(this.txt_OnleLegRight1_Score.Text);
                writer.WriteRow(row);

                //Next
                row = new CsvRow();
                row.Add("txt_OnleLegRight1_Next");
                row.Add(this.txt_OnleLegRight1_Next.Text);
                writer.WriteRow(row);

                //2
                //秒
                row = new CsvRow();
                row.Add("txt_OnleLegRight2_Time");
                row.Add(this.txt_OnleLegRight2_Time.Text);
                writer.WriteRow(row);

                //脊柱右
                row = new CsvRow();
                row.Add("txt_OnleLegRight2_SpineRight");
                row.Add(this.txt_OnleLegRight2_SpineRight.Text);
                writer.WriteRow(row);

                //脊柱左
                row = new CsvRow();
                row.Add("txt_OnleLegRight2_SpineLeft");
                row.Add(this.txt_OnleLegRight2_SpineLeft.Text);
                writer.WriteRow(row);

                //点数
                row = new CsvRow();
                row.Add("txt_OnleLegRight2_Score");
                row.Add(this.txt_OnleLegRight2_Score.Text);
                writer.WriteRow(row);

                //Next
                row = new CsvRow();
                row.Add("txt_OnleLegRight2_Next");
                row.Add(this.txt_OnleLegRight2_Next.Text);
                writer.WriteRow(row);


                //左足立ち
                //1
                //秒
                row = new CsvRow();
                row.Add("txt_OnleLegLeft1_Time");
                row.Add(this.txt_OnleLegLeft1_Time.Text);
                writer.WriteRow(row);

                //脊柱右
                row = new CsvRow();
                row.Add("txt_OnleLegLeft1_SpineRight");
                row.Add(this.txt_OnleLegLeft1_SpineRight.Text);
                writer.WriteRow(row);

                //脊柱左
                row = new CsvRow();
                row.Add("txt_OnleLegLeft1_SpineLeft");
                row.Add(this.txt_OnleLegLeft1_SpineLeft.Text);
                writer.WriteRow(row);

                //点数
                row = new CsvRow();
                row.Add("txt_OnleLegLeft1_Score");
                row.Add(this.txt_OnleLegLeft1_Score.Text);
                writer.WriteRow(row);

                //Next
                row = new CsvRow();
                row.Add("txt_OnleLegLeft1_Next");
                row.Add(this.txt_OnleLegLeft1_Next.Text);
                writer.WriteRow(row);

                //2
                //秒
                row = new CsvRow();
                row.Add("txt_OnleLegLeft2_Time");
                row.Add(this.txt_OnleLegLeft2_Time.Text);
                writer.WriteRow(row);

                //脊柱右
                row = new CsvRow();
                row.Add("txt_OnleLegLeft2_SpineRight");
                row.Add(this.txt_OnleLegLeft2_SpineRight.Text);
                writer.WriteRow(row);

                //脊柱左
                row = new CsvRow();
                row.Add("txt_OnleLegLeft2_SpineLeft");
                row.Add(this.txt_OnleLegLeft2_SpineLeft.Text);
                writer.WriteRow(row);

                //点数
                row = new CsvRow();
                row.Add("txt_OnleLegLeft2_Score");
                row.Add(this.txt_OnleLegLeft2_Score.Text);
                writer.WriteRow(row);

                //Next
                row = new CsvRow();
                row.Add("txt_OnleLegLeft2_Next");
                row.Add(this.txt_OnleLegLeft2_Next.Text);
                writer.WriteRow(row);

                //歩行の実感
                row = new CsvRow();
                // From here on most values are IsChecked states. IsChecked is a nullable bool, so
                // ToString gives "True" or "False", or an empty string when the state is null.
                // Each option in a group gets its own row instead of the group being stored as a
                // single selected index. The three rb_walk options therefore write three rows.
                row.Add("rb_walk_1");
                row.Add(this.rb_walk_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_walk_2");
                row.Add(this.rb_walk_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_walk_3");
                row.Add(this.rb_walk_3.IsChecked.ToString());
                writer.WriteRow(row);

                //しっかり立って歩けましたか
                row = new CsvRow();
                row.Add("rb_leg_1");
                row.Add(this.rb_leg_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_leg_2");
                row.Add(this.rb_leg_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_leg_3");
                row.Add(this.rb_leg_3.IsChecked.ToString());
                writer.WriteRow(row);

                //上肢の挙上について
                row = new CsvRow();
                row.Add("rb_arm_1");
                row.Add(this.rb_arm_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_arm_2");
                row.Add(this.rb_arm_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_arm_3");
                row.Add(this.rb_arm_3.IsChecked.ToString());
                writer.WriteRow(row);

                //疼痛
                row = new CsvRow();
                // Each cb_pain control gets its own row, and its state is written independently of
                // the others. The file therefore records whatever combination of states the four
                // controls hold.
                row.Add("cb_pain_1");
                row.Add(this.cb_pain_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_pain_2");
                row.Add(this.cb_pain_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_pain_3");
                row.Add(this.cb_pain_3.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_pain_4");
                row.Add(this.cb_pain_4.IsChecked.ToString());
                writer.WriteRow(row);

                //セラピストの所見
                //訓練状態
                row = new CsvRow();
                row.Add("rb_training_1");
                row.Add(this.rb_training_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_training_2");
                row.Add(this.rb_training_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_training_3");
                row.Add(this.rb_training_3.IsChecked.ToString());
                writer.WriteRow(row);

                //動作の観察
                row = new CsvRow();
                // The rb_mFunction options follow the same one-row-per-option pattern as the
                // groups above, in order 1 to 3.
                row.Add("rb_mFunction_1");
                row.Add(this.rb_mFunction_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_mFunction_2");
                row.Add(this.rb_mFunction_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_mFunction_3");
                row.Add(this.rb_mFunction_3.IsChecked.ToString());
                writer.WriteRow(row);

                //プログラムには問題ないか
                row = new CsvRow();
                // Six cb_prog rows follow, numbered 1 to 6, each holding its control's IsChecked
                // state in the same True, False or empty form.
                row.Add("cb_prog_1");
                row.Add(this.cb_prog_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_prog_2");
                row.Add(this.cb_prog_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_prog_3");
                row.Add(this.cb_prog_3.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_prog_4");
                row.Add(this.cb_prog_4.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_prog_5");
                row.Add(this.cb_prog_5.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("cb_prog_6");
                row.Add(this.cb_prog_6.IsChecked.ToString());
                writer.WriteRow(row);
                // The free-text value for cb_prog_6 sits directly after that option's checked
                // state. It is the only text row among the checked-state rows. Unlike
                // txt_Monitoring, its line breaks are not replaced, so a multi-line entry reaches
                // CsvFileWriter unchanged.
                row = new CsvRow();
                row.Add("cb_prog_6_text");
                row.Add(this.cb_prog_6_text.Text);
                writer.WriteRow(row);
                //カットオフポイントのための検査の意見
                row = new CsvRow();
                // Five rb_opinion rows, one per option in order 1 to 5, close the checked-state
                // section before the writer and monitoring text rows.
                row.Add("rb_opinion_1");
                row.Add(this.rb_opinion_1.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_opinion_2");
                row.Add(this.rb_opinion_2.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_opinion_3");
                row.Add(this.rb_opinion_3.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_opinion_4");
                row.Add(this.rb_opinion_4.IsChecked.ToString());
                writer.WriteRow(row);

                row = new CsvRow();
                row.Add("rb_opinion_5");
                row.Add(this.rb_opinion_5.IsChecked.ToString());
                writer.WriteRow(row);

                //作成者
                row = new CsvRow();
                // Text.ToString() yields the same string as Text, so the value is the box's
                // contents as typed.
                row.Add("tb_writer_text");
                row.Add(tb_writer_text.Text.ToString());
                writer.WriteRow(row);

                //経過
                row = new CsvRow();
                row.Add("txt_Monitoring");
                // Line breaks are turned into the backspace character so that multi-line text
                // stays inside one row. CRLF is replaced first so a Windows line break becomes a
                // single \b: "a\r\nb" becomes "a\bb", whereas replacing single characters first
                // would give "a\b\bb". Lone CR and LF are then caught by the two character
                // replacements. Restoring the original layout means mapping each \b back to a line
                // break.
                row.Add(this.txt_Monitoring.Text.Replace("\r\n", "\b").Replace('\r', '\b').Replace('\n', '\b'));
                writer.WriteRow(row);

                // Closing flushes any buffered rows to disk and releases the file handle. Nulling
                // the variable afterwards leaves it marked as already closed.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception ex)
            {
                // Any exception from deleting, opening or writing ends the CSV at the failing row.
                // The message and stack trace go to the log at Normal level, and the method
                // carries on to Comment.txt instead of rethrowing.
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);

                // The writer is closed only if it was created. When the delete or the constructor
                // threw, writer is still null and there is nothing to release.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }

            // The comment file has its own try, so it is still attempted when the CSV save failed.
            // A failure here is logged the same way and likewise not rethrown.
            try
            {
                // This path uses Path.Combine and the folderCoursePath field rather than the
                // folderPath argument. A StreamWriter built from a path alone overwrites any
                // existing Comment.txt and writes UTF-8 without a byte order mark, unlike the CSV.
                // The using block closes the file even if Write throws.
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(System.IO.Path.Combine(this.folderCoursePath, "Comment.txt")))
                {
                    // courseComentInfo is written immediately before the comment box text with no
                    // separator added, so any break between them must already be part of
                    // courseComentInfo. The file is plain text rather than a CSV row, so the
                    // comment keeps its real line breaks.
                    tw.Write(this.courseComentInfo + this.txt_Comment.Text);
                }
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
        }
    }
}
