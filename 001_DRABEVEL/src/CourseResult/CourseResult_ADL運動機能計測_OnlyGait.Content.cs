/*
 * Builds a gait-only course result page and marks scores for ten scored items. GenerateContent
 * runs the walk analysis for one recorded folder and shows its images, stride table and charts. It
 * then copies images into the client copy section, asks the workspace player to load that
 * recording, and waits until the player reports it loaded. The per-test generators (sitting, upper
 * limb, standing, walk, reach, squat) share one pattern: skip when the index is out of range or
 * the folder holds a SKIP file, then fetch images. Then, on the UI thread, they either read fresh
 * values from MeasureHelper.measureControlPlay1 and save them to Result.txt, or reload the saved
 * lines. Every UI write goes through Dispatcher.Invoke, and each method logs and swallows its own
 * exceptions, so a failure in one section leaves the other sections as they were.
 */
using DRABEVEL.Measure;
using DRABEVEL.Measure.運動機能計測;
using System;
using System.Collections;
using System.Windows.Media;
using System.IO;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測_OnlyGait.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測_OnlyGait : CourseResult_Base
    {

        //BI点数の記入
        private void WriteEvaluationBI(Hashtable hashtable)
        {
            // Shows or hides the two printed score grids, marks one grade box per item from a
            // hashtable keyed "BI_1" to "BI_10", and sums the items into txt_BI_TOTAL. Each value
            // is the grade as text. A missing key yields null, which leaves that item's boxes
            // unchecked and adds 0 to the total.
            try
            {
                // Dispatcher.Invoke runs the whole body synchronously on the UI thread, which owns
                // the grids and text blocks. An exception that escapes the delegate comes back
                // through Invoke to the outer catch and is only logged.
                this.Dispatcher.Invoke(() =>
                {
                    // An empty table hides both grids but does not stop the method. Every lookup
                    // below then returns null, so all boxes are cleared and the total shows "0".
                    if(hashtable.Count == 0)
                    {
                        this.gridToPrint_BI_1.Visibility = System.Windows.Visibility.Collapsed;
                        this.gridToPrint_BI_2.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        this.gridToPrint_BI_1.Visibility = System.Windows.Visibility.Visible;
                        this.gridToPrint_BI_2.Visibility = System.Windows.Visibility.Visible;
                    }
                    // The casts need string values. A value stored as a number would throw
                    // InvalidCastException here, skip all marking and end in the outer log.
                    string BI_1 = (string)hashtable["BI_1"];
                    string BI_2 = (string)hashtable["BI_2"];
                    string BI_3 = (string)hashtable["BI_3"];
                    string BI_4 = (string)hashtable["BI_4"];
                    string BI_5 = (string)hashtable["BI_5"];
                    string BI_6 = (string)hashtable["BI_6"];
                    string BI_7 = (string)hashtable["BI_7"];
                    string BI_8 = (string)hashtable["BI_8"];
                    string BI_9 = (string)hashtable["BI_9"];
                    string BI_10 = (string)hashtable["BI_10"];
                    // Each item passes only the grade boxes it offers. Items 2 and 6 have four (0,
                    // 5, 10, 15), items 3 and 5 have two (0, 5), and the rest have three (0, 5,
                    // 10). Omitted slots stay null and are skipped by the helper.
                    WriteEvaluationBI_Check(BI_1, this.txt_BI_D1_0, this.txt_BI_D1_5, this.txt_BI_D1_10);
                    WriteEvaluationBI_Check(BI_2, this.txt_BI_D2_0, this.txt_BI_D2_5, this.txt_BI_D2_10, this.txt_BI_D2_15);
                    WriteEvaluationBI_Check(BI_3, this.txt_BI_D3_0, this.txt_BI_D3_5);
                    WriteEvaluationBI_Check(BI_4, this.txt_BI_D4_0, this.txt_BI_D4_5, this.txt_BI_D4_10);
                    WriteEvaluationBI_Check(BI_5, this.txt_BI_D5_0, this.txt_BI_D5_5);
                    WriteEvaluationBI_Check(BI_6, this.txt_BI_D6_0, this.txt_BI_D6_5, this.txt_BI_D6_10, this.txt_BI_D6_15);
                    WriteEvaluationBI_Check(BI_7, this.txt_BI_D7_0, this.txt_BI_D7_5, this.txt_BI_D7_10);
                    WriteEvaluationBI_Check(BI_8, this.txt_BI_D8_0, this.txt_BI_D8_5, this.txt_BI_D8_10);
                    WriteEvaluationBI_Check(BI_9, this.txt_BI_D9_0, this.txt_BI_D9_5, this.txt_BI_D9_10);
                    WriteEvaluationBI_Check(BI_10, this.txt_BI_D10_0, this.txt_BI_D10_5, this.txt_BI_D10_10);

                    // This inner try keeps a bad score from undoing the check marks already set
                    // above. Any parse failure replaces the whole total with "ー" rather than a
                    // partial sum.
                    try
                    {
                        int BI_TOTAL = 0;
                        // decimal.Parse uses the current culture and accepts text such as "10" or
                        // "7.5"; the int cast truncates toward zero, so "7.5" counts as 7.
                        // Example: items 10, 15, 5, 5, 0, 15, 10, 10, 10, 10 add up to 90.
                        BI_TOTAL += string.IsNullOrEmpty(BI_1) ? 0 : (int)decimal.Parse(BI_1);
                        BI_TOTAL += string.IsNullOrEmpty(BI_2) ? 0 : (int)decimal.Parse(BI_2);
                        BI_TOTAL += string.IsNullOrEmpty(BI_3) ? 0 : (int)decimal.Parse(BI_3);
                        BI_TOTAL += string.IsNullOrEmpty(BI_4) ? 0 : (int)decimal.Parse(BI_4);
                        BI_TOTAL += string.IsNullOrEmpty(BI_5) ? 0 : (int)decimal.Parse(BI_5);
                        BI_TOTAL += string.IsNullOrEmpty(BI_6) ? 0 : (int)decimal.Parse(BI_6);
                        BI_TOTAL += string.IsNullOrEmpty(BI_7) ? 0 : (int)decimal.Parse(BI_7);
                        BI_TOTAL += string.IsNullOrEmpty(BI_8) ? 0 : (int)decimal.Parse(BI_8);
                        BI_TOTAL += string.IsNullOrEmpty(BI_9) ? 0 : (int)decimal.Parse(BI_9);
                        BI_TOTAL += string.IsNullOrEmpty(BI_10) ? 0 : (int)decimal.Parse(BI_10);
                        // "N0" prints the sum as a whole number with no decimals.
                        txt_BI_TOTAL.Text = BI_TOTAL.ToString("N0");
                    }
                    catch
                    {
                        // A dash placeholder marks a total that could not be computed.
                        txt_BI_TOTAL.Text = "ー";
                    }
                });
            }
            catch (Exception exception)
            {
                // The exception is logged and dropped, so callers never see a failure from this
                // method.
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Sets each supplied box to a check mark only when val equals its grade text exactly, and
        /// clears the rest, so one call both marks and resets an item. The test is plain string
        /// equality: "5" marks the 5 box, but "05" or "5.0" marks none, even though the total above
        /// would count them. A null val clears every box.
        /// </summary>
        private void WriteEvaluationBI_Check(string val, System.Windows.Controls.TextBlock txt_0 = null, System.Windows.Controls.TextBlock txt_5 = null, System.Windows.Controls.TextBlock txt_10 = null, System.Windows.Controls.TextBlock txt_15 = null)
        {
            if (txt_0 != null) txt_0.Text = val == "0" ? "✔" : "";
            if (txt_5 != null) txt_5.Text = val == "5" ? "✔" : "";
            if (txt_10 != null) txt_10.Text = val == "10" ? "✔" : "";
            if (txt_15 != null) txt_15.Text = val == "15" ? "✔" : "";
        }
        /// <summary>
        /// Reads a flag from the hashtable as text. Convert.ToString turns a missing key (null)
        /// into "", which is replaced by "false", so absent flags read as false.
        /// </summary>
        private bool Get_BoolValue(Hashtable hashtable, string tagName)
        {
            object boolObj = hashtable[tagName];
            string boolObjText = Convert.ToString(boolObj) != "" ? Convert.ToString(boolObj) : "false";
            // bool.Parse accepts "true" or "false" in any letter case. Any other text, such as
            // "1", throws FormatException to the caller because nothing here catches it.
            return bool.Parse(boolObjText);
        }

        /// <summary>
        /// Fills the page for gait only. It analyzes the recording at
        /// CourseResultHelper.GetFileIndex(1) as menu 0, sets the client copy images and score
        /// chart, and finally hands the same recording to the workspace player.
        /// </summary>
        private void GenerateContent()
        {
            try
            {
                // Returning here still runs the finally block below, so the player load request
                // and wait happen even when the page is cut short.
                if (_controlTime_ForceFinish) return;

                //歩行動作の解析
                GenerateContent_Walk(CourseResultHelper.GetFileIndex(1), 0);

                // The client copy reuses image fields. 歩行_ALL was just set by
                // GenerateContent_Walk. In this file, the sitting and standing fields are set only
                // by GenerateContent_SittingPosture and GenerateContent_StandingPosture, which
                // this method does not call, so those two images show whatever the fields last
                // held.
                this.Dispatcher.Invoke(() =>
                {
                    this.img_ClientCopy_1.Source = _imageSource_車いす座位姿勢_1;
                    this.img_ClientCopy_2.Source = _imageSource_立位姿勢_1;

                    this.img_ClientCopy_3.Source = _imageSource_歩行_ALL;

                    // The score chart is built after GenerateContent_Walk has returned, including
                    // its Get_ResultTable and Get_ChartInfo calls.
                    Generate_ScoreChart();
                });
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
            finally
            {
                // Playback sits in finally so it runs after success, after a logged failure and
                // after the early return. Its own try ensures that a failure here is logged as
                // well.
                try
                {
                    int fIndex = CourseResultHelper.GetFileIndex(1);
                    // The index is fetched again and the SKIP file checked, so a skipped recording
                    // is never sent to the player, and a negative index skips playback.
                    if (fIndex >= 0 && !System.IO.File.Exists(_folderCoursePath_Content[fIndex] + "\\SKIP"))
                    {
                        // The play request runs on the workspace window's dispatcher,
                        // synchronously, before the wait below starts.
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                        {
                            CourseResultHelper.SelectedItem = 0;
                            // IsVideoCharged is cleared before the play request so the wait loop
                            // below cannot end on a true left over from an earlier video.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[fIndex], CourseResultHelper.CourseResult_title);
                        });

                        // Polls in 10 ms steps until the player reports the new video loaded.
                        // DoEvents keeps messages processed while this thread blocks. The loop
                        // stops early once _controlTime_ForceFinish is set and otherwise has no
                        // timeout.
                        while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                        {
                            System.Threading.Thread.Sleep(10);
                            System.Windows.Forms.Application.DoEvents();
                            if (_controlTime_ForceFinish) break;
                        }
                    }

                }
                catch (Exception exception)
                {
                    LogOut.Write(exception, LogOut.LogLevel.Normal);
                }
            }
        }
        /// <summary>
        /// Produces the three wheelchair sitting images and the two spine angle texts for one
        /// recorded folder.
        /// </summary>
        private void GenerateContent_SittingPosture(int fileIndex, int menuIndex)
        {
            try
            {
                // Guard shared by every per-test generator: the index must lie inside
                // _folderCoursePath_Content, and the folder must not contain a file named SKIP.
                // Otherwise nothing runs and the controls keep their earlier content.
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // GetImages fills the three image fields and returns a flag. True leads below
                    // to fresh values from the measure player; false leads to values reloaded from
                    // Result.txt.
                    bool wasGenerated = GetImages<ADL運動機能計測_座位>(fileIndex, menuIndex, Side.Left, out _imageSource_車いす座位姿勢_1, out _imageSource_車いす座位姿勢_2, out _imageSource_車いす座位姿勢_3, 1, 2);
                    // Images are placed in one UI call and texts in a second, so the pictures
                    // already show if the text step throws.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_WheelchairSittingPosture_1.Source = _imageSource_車いす座位姿勢_1;
                        this.img_WheelchairSittingPosture_2.Source = _imageSource_車いす座位姿勢_2;
                        this.img_WheelchairSittingPosture_3.Source = _imageSource_車いす座位姿勢_3;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            // A cast that does not match the player's current type throws
                            // InvalidCastException, which passes back through Invoke to the catch
                            // below and leaves texts and Result.txt unchanged. When no body was
                            // tracked, the texts keep their earlier content.
                            if (((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                double frontAngle = ((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).FrontAngle;
                                this.txt_WheelchairSittingPosture_1.Text = Generate_SpineFrontAngleText(frontAngle);
                                double sideAngle = ((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).SideAngle;
                                this.txt_WheelchairSittingPosture_2.Text = Generate_SpineSideAngleText(sideAngle);
                            }

                            // Result.txt is overwritten (append is false) with both texts, even
                            // when no body was tracked, in which case it stores whatever the text
                            // blocks already showed. The line order must match the reads below.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(this.txt_WheelchairSittingPosture_1.Text);
                                sw.WriteLine(this.txt_WheelchairSittingPosture_2.Text);
                            }

                        }
                        else
                        {
                            // Without a fresh result, the texts come from the first two lines of
                            // Result.txt. ReadLine returns null past the end, which empties that
                            // text block. With no file at all, the texts are left as they are.
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    this.txt_WheelchairSittingPosture_1.Text = sr.ReadLine();
                                    this.txt_WheelchairSittingPosture_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    // DoEvents processes pending Windows Forms messages before the caller moves on
                    // to the next section.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Upper limb test, same flow as the sitting generator, showing signed maximum vertical
        /// distances for the right and left sides.
        /// </summary>
        private void GenerateContent_UpperLimbs(int fileIndex, int menuIndex)
        {
            try
            {
                // A set _controlTime_ForceFinish skips images, texts and Result.txt alike.
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<ADL運動機能計測_上肢>(fileIndex, menuIndex, DRABEVEL.Measure.Side.Left, out _imageSource_上肢_1, out _imageSource_上肢_2, out _imageSource_上肢_3, 1, 2);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_UpperLimb_1.Source = _imageSource_上肢_1;
                        this.img_UpperLimb_2.Source = _imageSource_上肢_2;
                        this.img_UpperLimb_3.Source = _imageSource_上肢_3;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            if (((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                double hip_R = ((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).MaxDistY_R;
                                // Format is sign, space, then magnitude rounded to a whole number.
                                // Example: -12.6 gives "- 13" and 8.2 gives "+ 8". Zero counts as
                                // positive ("+ 0"), and -0.3 gives "- 0".
                                this.txt_UpperLimb_right.Text = (hip_R >= 0 ? "+ " : "- ") + Math.Abs(hip_R).ToString("N0");
                                double hip_L = ((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).MaxDistY_L;
                                this.txt_UpperLimb_left.Text = (hip_L >= 0 ? "+ " : "- ") + Math.Abs(hip_L).ToString("N0");
                            }

                            // Right is written first and left second; the reload below reads them
                            // in the same order.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(this.txt_UpperLimb_right.Text);
                                sw.WriteLine(this.txt_UpperLimb_left.Text);
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    this.txt_UpperLimb_right.Text = sr.ReadLine();
                                    this.txt_UpperLimb_left.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Standing posture, same flow as sitting, with spine front and side angle texts. GetImages
        /// is called without the two trailing numbers, so its own defaults apply.
        /// </summary>
        private void GenerateContent_StandingPosture(int fileIndex, int menuIndex)
        {
            try
            {
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<ADL運動機能計測_立位>(fileIndex, menuIndex, Side.Left, out _imageSource_立位姿勢_1, out _imageSource_立位姿勢_2, out _imageSource_立位姿勢_3);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_StandingPosture_1.Source = _imageSource_立位姿勢_1;
                        this.img_StandingPosture_2.Source = _imageSource_立位姿勢_2;
                        this.img_StandingPosture_3.Source = _imageSource_立位姿勢_3;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            // Only a tracked body refreshes the angle texts; otherwise the texts
                            // saved next are the ones already displayed.
                            if (((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                double frontAngle = ((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).FrontAngle;
                                this.txt_StandingPosture_1.Text = Generate_SpineFrontAngleText(frontAngle);
                                double sideAngle = ((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).SideAngle;
                                this.txt_StandingPosture_2.Text = Generate_SpineSideAngleText(sideAngle);
                            }

                            // Front angle is written on the first line and side angle on the
                            // second, matching the reload order.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(this.txt_StandingPosture_1.Text);
                                sw.WriteLine(this.txt_StandingPosture_2.Text);
                            }

                        }
                        else
                        {
                            // A missing Result.txt leaves both standing texts as they were.
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    this.txt_StandingPosture_1.Text = sr.ReadLine();
                                    this.txt_StandingPosture_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Gait step for one folder. It places two front images, stores a combined image in
        /// _imageSource_歩行_ALL for the client copy, and fills the result table and charts. No
        /// Result.txt is used here.
        /// </summary>
        private void GenerateContent_Walk(int fileIndex, int menuIndex)
        {
            try
            {
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // The two images are locals, so only the combined image outlives this method
                    // in a field.
                    bool wasGenerated = GetImages3DFront<ADL運動機能計測_歩行計測>(fileIndex, menuIndex, Side.Left, out ImageSource _imageSource_A, out ImageSource _imageSource_B);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_Walk_1.Source = _imageSource_A;
                        this.img_Walk_2.Source = _imageSource_B;
                    });
                    // GetWalkMultiImages receives the flag from GetImages3DFront, so the combined
                    // image follows the same regenerate-or-reuse decision as the two front images.
                    GetWalkMultiImages(fileIndex, menuIndex, wasGenerated, out _imageSource_歩行_ALL);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_Walk_ALL.Source = _imageSource_歩行_ALL;
                    });
                    // Table and chart filling run on the UI thread because they write text blocks
                    // directly. They run whether or not images were regenerated, reading score.csv
                    // from the folder.
                    this.Dispatcher.Invoke(() =>
                    {
                        //歩行評価&グラフの表示
                        Get_ResultTable(_folderCoursePath_Content[fileIndex]);
                        Get_ChartInfo(fileIndex, menuIndex);
                    });
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Fills the left, right and total averages and up to ten per-entry rows from a score.csv
        /// file in the given folder.
        /// </summary>
        private void Get_ResultTable(string trainingData_FolderPath)
        {
            try
            {
                string currentResult = "";
                var filepaths = Directory.GetFiles(trainingData_FolderPath);
                foreach (var filepath in filepaths)
                {
                    // The match is a substring test on the full path that rejects anything
                    // containing ".Bak". Directory.GetFiles gives no fixed order, so if several
                    // files match, which one is read is not fixed.
                    if (filepath.Contains("score.csv") && !filepath.Contains(".Bak"))
                    {
                        currentResult = filepath;
                        break;
                    }
                }
                // With no match the path stays "", File.Exists returns false, and the table keeps
                // its earlier text.
                if (currentResult != null && File.Exists(currentResult))
                {
                    using (CsvFileReader reader = new CsvFileReader(currentResult))
                    {
                    CsvRow row = new CsvRow();

                    // The first row is read and ignored. The same CsvRow object is refilled by
                    // each ReadRow, which returns false at the end of the file.
                    reader.ReadRow(row);//一行目は捨てる
                    int index = 0;
                    while (reader.ReadRow(row))
                    {
                        // Two independent switches run for every row. This one places the three
                        // average rows by the label in their first cell, wherever they appear; the
                        // next places rows by position.
                        string value = row[0];
                        switch (value)
                        {
                            case "Left_Average":
                                txt_2019Main_AverageLeft_StrideLength.Text = row[1] + "m";
                                txt_2019Main_AverageLeft_Separation.Text = row[2] + "m";
                                txt_2019Main_AverageLeft_Speed.Text = row[3] + "m/min";
                                break;
                            case "Right_Average":
                                txt_2019Main_AverageRight_StrideLength.Text = row[1] + "m";
                                txt_2019Main_AverageRight_Separation.Text = row[2] + "m";
                                txt_2019Main_AverageRight_Speed.Text = row[3] + "m/min";
                                break;
                            case "Total_Average":
                                txt_2019Main_Average_StrideLength.Text = row[1] + "m";
                                txt_2019Main_Average_Separation.Text = row[2] + "m";
                                txt_2019Main_Average_Speed.Text = row[3] + "m/min";
                                break;
                        }
                        // index counts rows after the header from 0, so rows 3 to 12 fill slots 1
                        // to 10. Rows 0 to 2 and any after 12 are used only by the label switch.
                        // Example: index 4, the fifth data row, goes to slot 2.
                        switch (index)
                        {
                            case 3:
                                // The assignment inside the condition always writes the first cell
                                // to the slot's name, even when it is empty. An empty name leaves
                                // the slot's other four cells with their earlier text. Columns are
                                // label, stride length, separation, speed, frame.
                                if ((txt_2019Main_Current_Name_1.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_1.Text = row[1];
                                    txt_2019Main_Current_Separation_1.Text = row[2];
                                    txt_2019Main_Current_Speed_1.Text = row[3];
                                    txt_2019Main_Current_Frame_1.Text = row[4];
                                }
                                break;
                            case 4:
                                if ((txt_2019Main_Current_Name_2.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_2.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_2.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_2.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_2.Text = row[4];
                                }
                                break;
                            case 5:
                                if ((txt_2019Main_Current_Name_3.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_3.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_3.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_3.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_3.Text = row[4];
                                }
                                break;
                            case 6:
                                if ((txt_2019Main_Current_Name_4.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_4.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_4.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_4.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_4.Text = row[4];
                                }
                                break;
                            case 7:
                                if ((txt_2019Main_Current_Name_5.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_5.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_5.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_5.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_5.Text = row[4];
                                }
                                break;
                            case 8:
                                if ((txt_2019Main_Current_Name_6.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_6.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_6.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_6.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_6.Text = row[4];
                                }
                                break;
                            case 9:
                                if ((txt_2019Main_Current_Name_7.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_7.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_7.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_7.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_7.Text = row[4];
                                }
                                break;
                            case 10:
                                if ((txt_2019Main_Current_Name_8.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_8.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_8.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_8.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_8.Text = row[4];
                                }
                                break;
                            case 11:
                                if ((txt_2019Main_Current_Name_9.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_9.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_9.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_9.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_9.Text = row[4];
                                }
                                break;
                            case 12:
                                if ((txt_2019Main_Current_Name_10.Text = row[0]) != "")
                                {
                                    txt_2019Main_Current_StrideLength_10.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_10.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_10.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_10.Text = row[4];
                                }
                                break;
                        }
                        // The counter advances after both switches, so a labelled average row
                        // still takes up a positional slot.
                        index++;
                    }
                    }
                }
            }
            catch(Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Maps the placeholder "ー" to "_.__" and returns any other text, null included, unchanged.
        /// </summary>
        private string Check_WalkAverageText(string value)
        {
            switch(value)
            {
                case "ー":
                    return "_.__";
                default:
                    return value;
            }
        }
        /// <summary>
        /// Forward reach. The caller passes the three image and two text controls, so one method
        /// can fill more than one reach section. sit selects 2 instead of 0 as the last number
        /// passed to GetImages.
        /// </summary>
        private void GenerateContent_ReachFront(int fileIndex, int menuIndex, System.Windows.Controls.Image image_1, System.Windows.Controls.Image image_2, System.Windows.Controls.Image image_3, System.Windows.Controls.TextBlock textBlock_1, System.Windows.Controls.TextBlock textBlock_2, bool sit)
        {
            try
            {
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<ADL運動機能計測_前方リーチ>(fileIndex, menuIndex, Side.Left, out ImageSource _imageSource_1, out ImageSource _imageSource_2, out ImageSource _imageSource_3, 1, sit ? 2 : 0);
                    this.Dispatcher.Invoke(() =>
                    {
                        image_1.Source = _imageSource_1;
                        image_2.Source = _imageSource_2;
                        image_3.Source = _imageSource_3;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            if (((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                // Uses the absolute maximum front angle and the maximum sagittal
                                // angle, formatted by the same helpers as the posture tests.
                                double frontAngle = ((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).AbsMaxFrontAngle;
                                textBlock_1.Text = Generate_SpineFrontAngleText(frontAngle);
                                double sideAngle = ((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).MaxSagittalAngle;
                                textBlock_2.Text = Generate_SpineSideAngleText(sideAngle);
                            }

                            // Result.txt holds two lines, front angle first, which the reload
                            // below reads in the same order.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(textBlock_1.Text);
                                sw.WriteLine(textBlock_2.Text);
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    textBlock_1.Text = sr.ReadLine();
                                    textBlock_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Side reach for the given side. GetImages3DFront gets 1, then 2 or 0 depending on sit,
        /// then true, and yields two images. Only the maximum front angle is shown and saved, as a
        /// single line of Result.txt.
        /// </summary>
        private void GenerateContent_ReachSide(int fileIndex, int menuIndex, Side side, System.Windows.Controls.Image image_1, System.Windows.Controls.Image image_2, System.Windows.Controls.TextBlock textBlock_1, bool sit)
        {
            try
            {
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages3DFront<ADL運動機能計測_側方リーチ>(fileIndex, menuIndex, side, out ImageSource _imageSource_1, out ImageSource _imageSource_2, 1, sit ? 2 : 0, true);
                    this.Dispatcher.Invoke(() =>
                    {
                        image_1.Source = _imageSource_1;
                        image_2.Source = _imageSource_2;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            if (((ADL運動機能計測_側方リーチ)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                double frontAngle = ((ADL運動機能計測_側方リーチ)MeasureHelper.measureControlPlay1).MaxFrontAngle;
                                textBlock_1.Text = Generate_SpineFrontAngleText(frontAngle);
                            }

                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(textBlock_1.Text);
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    textBlock_1.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
        /// <summary>
        /// Squat test: three images, plus the maximum knee extension angle for left (txt_SitDown_1)
        /// and right (txt_SitDown_2).
        /// </summary>
        private void GenerateContent_Squat(int fileIndex, int menuIndex)
        {
            try
            {
                if (_controlTime_ForceFinish) return;
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    bool wasGenerated = GetImages<ADL運動機能計測_スクワット>(fileIndex, menuIndex, Side.Left, out ImageSource _imageSource_1, out ImageSource _imageSource_2, out ImageSource _imageSource_3, 0, 2);
                    this.Dispatcher.Invoke(() =>
                    {
                        this.img_SitDown_1.Source = _imageSource_1;
                        this.img_SitDown_2.Source = _imageSource_2;
                        this.img_SitDown_3.Source = _imageSource_3;
                    });
                    this.Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            if (((ADL運動機能計測_スクワット)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                double angle_L = ((ADL運動機能計測_スクワット)MeasureHelper.measureControlPlay1).KneeExtensionAngle_Max_L;
                                double angle_R = ((ADL運動機能計測_スクワット)MeasureHelper.measureControlPlay1).KneeExtensionAngle_Max_R;
                                // "N0" rounds to a whole number; for example, 171.6 shows as
                                // "172".
                                this.txt_SitDown_1.Text = angle_L.ToString("N0");
                                this.txt_SitDown_2.Text = angle_R.ToString("N0");
                            }

                            // Left is written first and right second, matching the reload order.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                sw.WriteLine(this.txt_SitDown_1.Text);
                                sw.WriteLine(this.txt_SitDown_2.Text);
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    this.txt_SitDown_1.Text = sr.ReadLine();
                                    this.txt_SitDown_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    // DoEvents lets queued UI messages run before control returns to the caller.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception exception)
            {
                LogOut.Write(exception, LogOut.LogLevel.Normal);
            }
        }
    }
}
