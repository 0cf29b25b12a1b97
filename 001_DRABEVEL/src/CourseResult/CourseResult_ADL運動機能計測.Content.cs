/*
 * Builds the printed result page for this course. It marks BI check boxes and totals their scores
 * from a Hashtable, and it fills images and measurement text for eleven recorded measurements, one
 * per course folder. GenerateContent drives the run, calling one GenerateContent_* method per
 * measurement in a fixed order and stopping between steps when _controlTime_ForceFinish is set.
 * Each measurement method skips a folder that holds a SKIP marker and renders images through
 * GetImages or GetImages3DFront. It then either computes text from
 * MeasureHelper.measureControlPlay1 and saves it to Result.txt, or restores that text from the
 * file. All control updates go through Dispatcher.Invoke, and image fields filled along the way
 * are reused for the copies at the bottom of the page.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRABEVEL.Measure;
using OpenTK.Graphics.ES10;
using MathNet.Numerics;
using DRABEVEL.Measure.運動機能計測;
using Application = System.Windows.Forms.Application;
using Color = System.Drawing.Color;

namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// CourseResult_ADL運動機能計測.xaml の相互作用ロジック
    /// </summary>
    public partial class CourseResult_ADL運動機能計測 : CourseResult_Base
    {
        #region 機能（小）BI

        /// <summary>
        /// 共通ルールチェック入力
        /// </summary>
        /// <param name="val"></param>
        /// <param name="txt_0"></param>
        /// <param name="txt_5"></param>
        /// <param name="txt_10"></param>
        /// <param name="txt_15"></param>
        private void WriteEvaluationBI_Check(string val, TextBlock txt_0 = null, TextBlock txt_5 = null, TextBlock txt_10 = null, TextBlock txt_15 = null)
        {
            // 説明書「本ルールのチェックは「✓」マーク を記入していただくか、該当する得点を○で囲んでください」

            if (txt_0 != null)
            {
                // Puts a check mark in the passed TextBlock whose value matches val exactly and
                // clears each other passed one, so a re-render never leaves a stale mark; null
                // TextBlocks are skipped. With val "10" and three blocks, txt_10 gets "✔" while
                // txt_0 and txt_5 become empty. A null or unmatched val such as "7" clears all of
                // them, and since the comparison is by string, "10.0" matches nothing.
                txt_0.Text = val == "0" ? "✔" : "";
            }
            if (txt_5 != null)
            {
                txt_5.Text = val == "5" ? "✔" : "";
            }
            if (txt_10 != null)
            {
                txt_10.Text = val == "10" ? "✔" : "";
            }
            if (txt_15 != null)
            {
                txt_15.Text = val == "15" ? "✔" : "";
            }
        }

        /// <summary>
        /// BI評価の記載
        /// </summary>
        /// <param name="hashtable"></param>
        private void WriteEvaluationBI(Hashtable hashtable)
        {
            // The update runs inside Dispatcher.Invoke, which rethrows exceptions from its
            // delegate. An InvalidCastException from a non-string table value therefore comes back
            // out of Invoke and is logged here instead of reaching the caller.
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // An empty table hides both BI print grids, but the code still runs every item
                    // below. With every key missing, all marks are cleared and the total becomes
                    // "0", so hidden grids never keep marks from an earlier fill.
                    if (hashtable.Count == 0)
                    {
                        gridToPrint_BI_1.Visibility = Visibility.Collapsed;
                        gridToPrint_BI_2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        gridToPrint_BI_1.Visibility = Visibility.Visible;
                        gridToPrint_BI_2.Visibility = Visibility.Visible;
                    }

                    // Each item is read by key "BI_1" to "BI_10", and a missing key yields null,
                    // which clears that item's marks and counts as 0 in the sum. Items are wired
                    // to two, three or four boxes. Their highest box values add up to
                    // 10+15+5+10+5+15+10+10+10+10 = 100.
                    string BI_1 = (string)hashtable["BI_1"]; WriteEvaluationBI_Check(BI_1, txt_BI_D1_0, txt_BI_D1_5, txt_BI_D1_10);
                    string BI_2 = (string)hashtable["BI_2"]; WriteEvaluationBI_Check(BI_2, txt_BI_D2_0, txt_BI_D2_5, txt_BI_D2_10, txt_BI_D2_15);
                    string BI_3 = (string)hashtable["BI_3"]; WriteEvaluationBI_Check(BI_3, txt_BI_D3_0, txt_BI_D3_5);
                    string BI_4 = (string)hashtable["BI_4"]; WriteEvaluationBI_Check(BI_4, txt_BI_D4_0, txt_BI_D4_5, txt_BI_D4_10);
                    string BI_5 = (string)hashtable["BI_5"]; WriteEvaluationBI_Check(BI_5, txt_BI_D5_0, txt_BI_D5_5);
                    string BI_6 = (string)hashtable["BI_6"]; WriteEvaluationBI_Check(BI_6, txt_BI_D6_0, txt_BI_D6_5, txt_BI_D6_10, txt_BI_D6_15);
                    string BI_7 = (string)hashtable["BI_7"]; WriteEvaluationBI_Check(BI_7, txt_BI_D7_0, txt_BI_D7_5, txt_BI_D7_10);
                    string BI_8 = (string)hashtable["BI_8"]; WriteEvaluationBI_Check(BI_8, txt_BI_D8_0, txt_BI_D8_5, txt_BI_D8_10);
                    string BI_9 = (string)hashtable["BI_9"]; WriteEvaluationBI_Check(BI_9, txt_BI_D9_0, txt_BI_D9_5, txt_BI_D9_10);
                    string BI_10 = (string)hashtable["BI_10"]; WriteEvaluationBI_Check(BI_10, txt_BI_D10_0, txt_BI_D10_5, txt_BI_D10_10);
                    try
                    {
                        int sum = 0;
                        // Each non-empty value is parsed as decimal and truncated to int, so "7.5"
                        // adds 7. A value outside the box set, such as "20", is still added even
                        // though no mark is shown for it.
                        sum += string.IsNullOrEmpty(BI_1) ? 0 : (int)decimal.Parse(BI_1);
                        sum += string.IsNullOrEmpty(BI_2) ? 0 : (int)decimal.Parse(BI_2);
                        sum += string.IsNullOrEmpty(BI_3) ? 0 : (int)decimal.Parse(BI_3);
                        sum += string.IsNullOrEmpty(BI_4) ? 0 : (int)decimal.Parse(BI_4);
                        sum += string.IsNullOrEmpty(BI_5) ? 0 : (int)decimal.Parse(BI_5);
                        sum += string.IsNullOrEmpty(BI_6) ? 0 : (int)decimal.Parse(BI_6);
                        sum += string.IsNullOrEmpty(BI_7) ? 0 : (int)decimal.Parse(BI_7);
                        sum += string.IsNullOrEmpty(BI_8) ? 0 : (int)decimal.Parse(BI_8);
                        sum += string.IsNullOrEmpty(BI_9) ? 0 : (int)decimal.Parse(BI_9);
                        sum += string.IsNullOrEmpty(BI_10) ? 0 : (int)decimal.Parse(BI_10);
                        // N0 prints the sum with no decimals and the current culture's group
                        // separator, so 85 becomes "85".
                        txt_BI_TOTAL.Text = sum.ToString("N0");
                    }
                    catch
                    {
                        // Any parse or overflow failure, such as "abc", replaces the whole total
                        // with the "ー" placeholder rather than showing a partial sum.
                        txt_BI_TOTAL.Text = "ー";
                    }
                });
            }
            catch (Exception err)
            {
                LogOut.Write(err, LogOut.LogLevel.Normal);
            }
        }
        #endregion

        /// <summary>
        /// 真偽値の取得。
        /// </summary>
        /// <returns></returns>
        private bool Get_BoolValue(Hashtable hashtable, string tagName)
        {
            // A missing tag gives null, and Convert.ToString turns null into an empty string.
            object value = hashtable[tagName];
            // The empty string is mapped to "false", so an absent or empty tag reads as false.
            string str = Convert.ToString(value) == "" ? "false" : Convert.ToString(value);
            // bool.Parse accepts "true" or "false" in any letter case, with surrounding
            // whitespace. It throws FormatException for anything else, such as "1", and that
            // exception is not caught here.
            return bool.Parse(str);
        }


        #region コース結果記述
        /// <summary>
        /// Runs the eleven measurement steps in course order. Step n gets its folder index from
        /// CourseResultHelper.GetFileIndex(n), with n from 1 to 11, and its menu index n-1. The
        /// copy block at the end reads image fields that the sitting, standing and walk steps set.
        /// </summary>
        private void GenerateContent()
        {
            try
            {
                #region 作成
                // Checking the force-finish flag between steps lets a stop request take effect
                // after the current measurement. A return from here still runs the finally block
                // below.
                if (_controlTime_ForceFinish) return;

                // 座位姿勢
                GenerateContent_SittingPosture(CourseResultHelper.GetFileIndex(1), 0);

                if (_controlTime_ForceFinish) return;

                // "上肢挙上能力"
                GenerateContent_UpperLimbs(CourseResultHelper.GetFileIndex(2), 1);

                if (_controlTime_ForceFinish) return;
                // "座位体前屈"
                GenerateContent_ReachFront(CourseResultHelper.GetFileIndex(3), 2, img_SitReach_1, img_SitReach_2, img_SitReach_3, txt_SitReach_1, txt_SitReach_2, true);

                if (_controlTime_ForceFinish) return;
                // "座位体右リーチ"
                GenerateContent_ReachSide(CourseResultHelper.GetFileIndex(4), 3, Side.Right, img_SitReach_Right_1, img_SitReach_Right_2, txt_SitReach_right, true);

                if (_controlTime_ForceFinish) return;
                // "座位体左リーチ"
                GenerateContent_ReachSide(CourseResultHelper.GetFileIndex(5), 4, Side.Left, img_SitReach_Left_1, img_SitReach_Left_2, txt_SitReach_Left, true);

                if (_controlTime_ForceFinish) return;
                // 立位姿勢
                GenerateContent_StandingPosture(CourseResultHelper.GetFileIndex(6), 5);

                if (_controlTime_ForceFinish) return;
                // "立位体前屈"
                GenerateContent_ReachFront(CourseResultHelper.GetFileIndex(7), 6, img_StandReach_1, img_StandReach_2, img_StandReach_3, txt_StandReach_1, txt_StandReach_2, false);

                if (_controlTime_ForceFinish) return;
                // "立位体右リーチ"
                GenerateContent_ReachSide(CourseResultHelper.GetFileIndex(8), 7, Side.Right, img_StandReach_Right_1, img_StandReach_Right_2, txt_StandReach_right, false);

                if (_controlTime_ForceFinish) return;
                // "立位体左リーチ"
                GenerateContent_ReachSide(CourseResultHelper.GetFileIndex(9), 8, Side.Left, img_StandReach_Left_1, img_StandReach_Left_2, txt_StandReach_Left, false);

                if (_controlTime_ForceFinish) return;
                //スクワット部分
                GenerateContent_Squat(CourseResultHelper.GetFileIndex(10), 9);

                if (_controlTime_ForceFinish) return;
                // "歩行計測"
                GenerateContent_Walk(CourseResultHelper.GetFileIndex(11), 10);
                
                // 下部分の画像コピー
                Dispatcher.Invoke(() =>
                {
                    // These copies read fields written by the sitting, standing and walk steps. A
                    // step that was skipped or failed does not assign its field in this run, so
                    // the copy shows whatever the field held.
                    img_ClientCopy_1.Source = _imageSource_車いす座位姿勢_1;
                    img_ClientCopy_2.Source = _imageSource_立位姿勢_1;
                    img_ClientCopy_3.Source = _imageSource_歩行_ALL;
                    // Generate_ScoreChart is called after all measurement steps, on the dispatcher
                    // thread together with the image copies.
                    Generate_ScoreChart();
                });
                #endregion
            }
            catch (Exception error)
            {
                // Each step method catches and logs its own errors, so one failing measurement
                // does not stop the later ones. An exception that reaches this catch, for instance
                // from GetFileIndex or the copy block, skips every remaining step.
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
            finally
            {
                #region デフォルト（座位）
                try
                {
                    // This runs in finally, so it executes even after a force-finish return or an
                    // error above. It selects the sitting-posture recording, menu item 0, in the
                    // player.
                    int sittingPostureIndex = CourseResultHelper.GetFileIndex(1);
                    // A SKIP file in the sitting-posture folder suppresses the video selection,
                    // the same marker each step checks before generating content.
                    if (sittingPostureIndex >= 0 && !File.Exists(_folderCoursePath_Content[sittingPostureIndex] + "\\SKIP"))
                    {
                        // 再生するファイルと状態
                        WorkSpace.myWorkSpace.Dispatcher.Invoke(() =>
                        {
                            CourseResultHelper.SelectedItem = 0;
                            // IsVideoCharged is reset to false before the file is sent. That way
                            // the loop below waits for this selection to load instead of seeing a
                            // flag left true by an earlier video.
                            WorkSpace.workSpace_playerControl1.IsVideoCharged = false;    // ビデオを自動再生する
                            WorkSpace.workSpace_View_Menu1.Force_SendPlayFileSlected(_folderCoursePath_Content[sittingPostureIndex], CourseResultHelper.CourseResult_title);
                        }
                        );

                        // Polls every 10 ms while pumping Windows Forms messages, so queued work
                        // keeps being processed during the wait. The loop ends when the player
                        // exists and reports the video loaded, or when _controlTime_ForceFinish
                        // becomes set; it has no other exit.
                        while (WorkSpace.workSpace_playerControl1 == null || !WorkSpace.workSpace_playerControl1.IsVideoCharged)
                        {
                            System.Threading.Thread.Sleep(10);
                            // DoEvents processes pending Windows Forms messages during each wait
                            // cycle.
                            Application.DoEvents();
                            if (_controlTime_ForceFinish) break;
                        }
                    }
                }
                catch (Exception error)
                {
                    LogOut.Write(error, LogOut.LogLevel.Normal);
                }
                #endregion
            }
        }

        /// <summary>
        /// 座位姿勢
        /// </summary>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        private void GenerateContent_SittingPosture(int fileIndex, int menuIndex)
        {
            try
            {
                // The step runs only when fileIndex is a valid index into
                // _folderCoursePath_Content and that folder has no SKIP marker file. Otherwise the
                // page controls keep their current content.
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 画像の取得
                    bool wasGenerated = GetImages<ADL運動機能計測_座位>(fileIndex, menuIndex, Side.Left, out _imageSource_車いす座位姿勢_1, out _imageSource_車いす座位姿勢_2, out _imageSource_車いす座位姿勢_3, 1, 2);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        // The three images are stored in fields as well as shown here, because
                        // GenerateContent later copies _imageSource_車いす座位姿勢_1 to the bottom of the
                        // page.
                        img_WheelchairSittingPosture_1.Source = _imageSource_車いす座位姿勢_1;
                        img_WheelchairSittingPosture_2.Source = _imageSource_車いす座位姿勢_2;
                        img_WheelchairSittingPosture_3.Source = _imageSource_車いす座位姿勢_3;
                    });
                    // 結果を生成して（できるかできないか）保存して表示する
                    Dispatcher.Invoke(() =>
                    {
                        // Result.txt holds a saved copy of the displayed text. When GetImages
                        // generated results, the text is recomputed and saved; otherwise the file
                        // written by an earlier run is read back.
                        if (wasGenerated)
                        {
                            // The cast requires MeasureHelper.measureControlPlay1 to be an
                            // ADL運動機能計測_座位, or InvalidCastException leaves Invoke and is logged
                            // below. When the body was not tracked, the text blocks keep their
                            // previous text, and that text is what gets saved.
                            if (((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                // 計測結果（前傾と後傾）
                                double spineAngleFront = ((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).FrontAngle;
                                txt_WheelchairSittingPosture_1.Text = Generate_SpineFrontAngleText(spineAngleFront);

                                // 計測結果（左右）
                                double spineAngleSide = ((ADL運動機能計測_座位)MeasureHelper.measureControlPlay1).SideAngle;
                                txt_WheelchairSittingPosture_2.Text = Generate_SpineSideAngleText(spineAngleSide);
                            }

                            // ファイル出力
                            using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                // The line order is the contract with the reader below: front/back
                                // angle text first, then side angle text.
                                sw.WriteLine(txt_WheelchairSittingPosture_1.Text);
                                sw.WriteLine(txt_WheelchairSittingPosture_2.Text);
                            }
                        }
                        else
                        {
                            // With no generated result and no Result.txt, both text blocks stay as
                            // they are. A file with fewer than two lines makes ReadLine return
                            // null for each missing line.
                            if (File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                // ファイルがあったらファイルを優先する
                                using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    txt_WheelchairSittingPosture_1.Text = sr.ReadLine();
                                    txt_WheelchairSittingPosture_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    // Pumps pending Windows Forms messages before the next measurement step
                    // begins.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 上肢
        /// </summary>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        private void GenerateContent_UpperLimbs(int fileIndex, int menuIndex)
        {
            try
            {
                // Returns before any work when a stop was requested, even if the caller did not
                // check.
                if (_controlTime_ForceFinish) return;

                // Same folder and SKIP checks as the sitting step. The images go to the
                // _imageSource_上肢 fields, which this file does not read again after showing them.
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 画像の取得
                    bool wasGenerated = GetImages<ADL運動機能計測_上肢>(fileIndex, menuIndex, Side.Left, out _imageSource_上肢_1, out _imageSource_上肢_2, out _imageSource_上肢_3, 1, 2);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        img_UpperLimb_1.Source = _imageSource_上肢_1;
                        img_UpperLimb_2.Source = _imageSource_上肢_2;
                        img_UpperLimb_3.Source = _imageSource_上肢_3;
                    });

                    // 結果を生成して（できるかできないか）保存して表示する
                    Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            if (((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                // 計測結果
                                double index = ((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).MaxDistY_R;
                                // Shows the value as an explicit sign plus a rounded magnitude, so
                                // 12.6 becomes "+ 13", -3.4 becomes "- 3" and 0 becomes "+ 0". The
                                // sign is chosen before rounding, so -0.2 shows as "- 0".
                                txt_UpperLimb_right.Text = (index >= 0 ? "+ " : "- ") + Math.Abs(index).ToString("N0");
                                double index_2 = ((ADL運動機能計測_上肢)MeasureHelper.measureControlPlay1).MaxDistY_L;
                                txt_UpperLimb_left.Text = (index_2 >= 0 ? "+ " : "- ") + Math.Abs(index_2).ToString("N0");
                            }


                            // ファイル出力
                            using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                // The right value is written before the left, and the reader below
                                // restores them in that order.
                                sw.WriteLine(txt_UpperLimb_right.Text);
                                sw.WriteLine(txt_UpperLimb_left.Text);
                            }
                        }
                        else
                        {
                            // Without generated results the two texts come from a saved Result.txt
                            // if one exists; otherwise both blocks keep their content.
                            if (File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                // ファイルがあったらファイルを優先する
                                using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    txt_UpperLimb_right.Text = sr.ReadLine();
                                    txt_UpperLimb_left.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 立位姿勢
        /// </summary>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        private void GenerateContent_StandingPosture(int fileIndex, int menuIndex)
        {
            try
            {
                // Mirrors the sitting posture step using ADL運動機能計測_立位, but passes 0 and 0 as the
                // last two GetImages arguments instead of 1 and 2.
                if (_controlTime_ForceFinish) return;

                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 画像の取得
                    bool wasGenerated = GetImages<ADL運動機能計測_立位>(fileIndex, menuIndex, Side.Left, out _imageSource_立位姿勢_1, out _imageSource_立位姿勢_2, out _imageSource_立位姿勢_3, 0, 0);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        // _imageSource_立位姿勢_1 is kept in a field because GenerateContent later
                        // copies it to the bottom of the page.
                        img_StandingPosture_1.Source = _imageSource_立位姿勢_1;
                        img_StandingPosture_2.Source = _imageSource_立位姿勢_2;
                        img_StandingPosture_3.Source = _imageSource_立位姿勢_3;
                    });

                    // 結果を生成して（できるかできないか）保存して表示する
                    Dispatcher.Invoke(() =>
                    {
                        if (wasGenerated)
                        {
                            // The front and side angles go through the same
                            // Generate_SpineFrontAngleText and Generate_SpineSideAngleText helpers
                            // as sitting posture, so both pages share one text format.
                            if (((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).IsBodyTracked)
                            {
                                // 計測結果（前傾と後傾）
                                double spineAngleFront = ((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).FrontAngle;
                                txt_StandingPosture_1.Text = Generate_SpineFrontAngleText(spineAngleFront);

                                // 計測結果（左右）
                                double spineAngleSide = ((ADL運動機能計測_立位)MeasureHelper.measureControlPlay1).SideAngle;
                                txt_StandingPosture_2.Text = Generate_SpineSideAngleText(spineAngleSide);
                            }

                            // ファイル出力
                            using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                            {
                                // Written front first, then side, matching the two ReadLine calls
                                // below.
                                sw.WriteLine(txt_StandingPosture_1.Text);
                                sw.WriteLine(txt_StandingPosture_2.Text);
                            }
                        }
                        else
                        {
                            // Only when nothing was generated is the saved file read; a missing
                            // file leaves the blocks unchanged.
                            if (File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                            {
                                // ファイルがあったらファイルを優先する
                                using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                {
                                    txt_StandingPosture_1.Text = sr.ReadLine();
                                    txt_StandingPosture_2.Text = sr.ReadLine();
                                }
                            }
                        }
                    });

                    // Pumps pending Windows Forms messages before returning to GenerateContent.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 歩行
        /// </summary>
        /// <param name="fileIndex"></param>
        /// <param name="menuIndex"></param>
        private void GenerateContent_Walk(int fileIndex, int menuIndex)
        {
            try
            {
                // The walk step writes no Result.txt. Its tables are rebuilt from the folder's
                // score.csv and chart data each time the folder is processed, whether or not
                // images were generated.
                if (_controlTime_ForceFinish) return;

                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 前方のイメージ取得
                    bool wasGenerated = GetImages3DFront<ADL運動機能計測_歩行計測>(fileIndex, menuIndex, Side.Left, out System.Windows.Media.ImageSource imageSource_1, out System.Windows.Media.ImageSource imageSource_2, 0, 0, false);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        // The two front images are held in locals, so only this page shows them;
                        // the composite below is the image reused elsewhere.
                        img_Walk_1.Source = imageSource_1;
                        img_Walk_2.Source = imageSource_2;
                    });

                    // 歩行の重ね画像
                    GetWalkMultiImages(fileIndex, menuIndex, wasGenerated, out _imageSource_歩行_ALL);
                    // GetWalkMultiImages receives wasGenerated and fills _imageSource_歩行_ALL,
                    // which GenerateContent later copies to the bottom of the page.
                    Dispatcher.Invoke(() => { img_Walk_ALL.Source = _imageSource_歩行_ALL; });
                    // Both loaders set TextBlocks, so they run inside Dispatcher.Invoke.
                    // Get_ResultTable reads the CSV from the same folder as the images.
                    Dispatcher.Invoke(() =>
                    {
                        // 左）歩行距離測定の結果（平均値）処理
                        Get_ResultTable(_folderCoursePath_Content[fileIndex]);
                        // 右）歩行距離測定の結果（個人記録）
                        Get_ChartInfo(fileIndex, menuIndex);
                    });

                    // Pumps pending Windows Forms messages after the walk tables are filled.
                    Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// 歩行res記録のチャート
        /// </summary>
        /// <param name="trainingData_FolderPath"></param>
        private void Get_ResultTable(string trainingData_FolderPath)
        {
            try
            {

                // filePath starts empty so that, when no file matches, File.Exists("") returns
                // false and the tables are left untouched.
                string filePath = "";
                // Directory.GetFiles throws if the folder does not exist; the catch below logs
                // that and leaves the tables as they were.
                String[] filename = System.IO.Directory.GetFiles(@trainingData_FolderPath);

                for (int i = 0; i < filename.Length; i++)
                {
                    // Takes the first path that contains "score.csv" and not ".Bak". The test is
                    // case-sensitive and matches anywhere in the full path. GetFiles does not
                    // guarantee an order, so when several files match, any one of them may be
                    // chosen.
                    if (filename[i].Contains("score.csv") && (filename[i].Contains(".Bak") == false))
                    {
                        filePath = @filename[i];
                        break;
                    }
                }

                if (filePath != null && File.Exists(filePath))
                {

                    // The reader is disposed when the block ends, including when an exception
                    // leaves the loop.
                    using (CsvFileReader reader = new CsvFileReader(filePath))
                    {
                    CsvRow row = new CsvRow();

                    // This first ReadRow discards the header line, so count 0 refers to the first
                    // data row.
                    reader.ReadRow(row);

                    int count = 0;
                    while (true)
                    {
                        // The same CsvRow instance is refilled on each read, and the loop ends
                        // when ReadRow returns false.
                        if (!reader.ReadRow(row))
                        {
                            break;
                        }

                        string markerName = row[0];

                        // Each row is first matched by its name in column 0. The left, right and
                        // total average rows fill the average fields, with columns 1 to 3 suffixed
                        // by metres or metres per minute.
                        switch (markerName)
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

                        // Independently of the name, rows are also placed by position: data rows
                        // with count 3 to 12 fill slots 1 to 10. The fourth data row goes to slot
                        // 1, rows after the thirteenth are ignored, and rows 0 to 2 are only
                        // matched by name.
                        switch (count)
                        {
                            case 3:
                                txt_2019Main_Current_Name_1.Text = row[0];
                                // An empty name clears the name cell but leaves that slot's other
                                // four cells with their previous text. Slots past the last row of
                                // the file are not touched at all.
                                if (txt_2019Main_Current_Name_1.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_1.Text = row[1];
                                    txt_2019Main_Current_Separation_1.Text = row[2];
                                    txt_2019Main_Current_Speed_1.Text = row[3];
                                    txt_2019Main_Current_Frame_1.Text = row[4];
                                }
                                break;
                            case 4:
                                txt_2019Main_Current_Name_2.Text = row[0];
                                if (txt_2019Main_Current_Name_2.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_2.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_2.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_2.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_2.Text = row[4];
                                }
                                break;
                            case 5:
                                txt_2019Main_Current_Name_3.Text = row[0];
                                if (txt_2019Main_Current_Name_3.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_3.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_3.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_3.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_3.Text = row[4];
                                }
                                break;
                            case 6:
                                txt_2019Main_Current_Name_4.Text = row[0];
                                if (txt_2019Main_Current_Name_4.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_4.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_4.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_4.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_4.Text = row[4];
                                }
                                break;
                            case 7:
                                txt_2019Main_Current_Name_5.Text = row[0];
                                if (txt_2019Main_Current_Name_5.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_5.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_5.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_5.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_5.Text = row[4];
                                }
                                break;
                            case 8:
                                txt_2019Main_Current_Name_6.Text = row[0];
                                if (txt_2019Main_Current_Name_6.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_6.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_6.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_6.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_6.Text = row[4];
                                }
                                break;
                            case 9:
                                txt_2019Main_Current_Name_7.Text = row[0];
                                if (txt_2019Main_Current_Name_7.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_7.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_7.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_7.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_7.Text = row[4];
                                }
                                break;
                            case 10:
                                txt_2019Main_Current_Name_8.Text = row[0];
                                if (txt_2019Main_Current_Name_8.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_8.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_8.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_8.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_8.Text = row[4];
                                }
                                break;
                            case 11:
                                txt_2019Main_Current_Name_9.Text = row[0];
                                if (txt_2019Main_Current_Name_9.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_9.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_9.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_9.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_9.Text = row[4];
                                }
                                break;
                            case 12:
                                txt_2019Main_Current_Name_10.Text = row[0];
                                if (txt_2019Main_Current_Name_10.Text != "")
                                {
                                    txt_2019Main_Current_StrideLength_10.Text = row[1] + "m";
                                    txt_2019Main_Current_Separation_10.Text = row[2] + "m";
                                    txt_2019Main_Current_Speed_10.Text = row[3] + "m/min";
                                    txt_2019Main_Current_Frame_10.Text = row[4];
                                }
                                break;
                        }

                        // count advances once per data row, including rows that also matched an
                        // average name.
                        count += 1;

                    }
                    }

                }
            }
            catch (Exception e)
            {
                LogOut.Write(e, LogOut.LogLevel.Normal);
            }
        }

        private string Check_WalkAverageText(string value)
        {
            // Maps the "ー" placeholder to "_.__" and returns any other value unchanged, null
            // included.
            if ((value == "ー"))
            {
                return "_.__";
            }
            return value;
        }

        /// <summary>
        /// Shared by the sitting and standing forward-reach steps; the caller supplies the target
        /// controls. sit chooses 2 or 0 as the last GetImages argument, and the images stay in
        /// locals, so none are copied to the bottom of the page.
        /// </summary>
        private void GenerateContent_ReachFront(int fileIndex, int menuIndex, Image image_1, Image image_2, Image image_3, TextBlock textBlock_1, TextBlock textBlock_2, bool sit)
        {
            try
            {
                // Returns before any work when a stop was requested.
                if (_controlTime_ForceFinish)
                    return;

                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 画像の取得（今回は正面の画像）
                    bool wasGenerated = GetImages<ADL運動機能計測_前方リーチ>(fileIndex, menuIndex, Side.Left, out System.Windows.Media.ImageSource imageSource_1, out System.Windows.Media.ImageSource imageSource_2, out System.Windows.Media.ImageSource imageSource_3, 1, sit ? 2 : 0);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        // The three images go to whichever controls the caller passed, so one
                        // method can fill the sitting or the standing section.
                        image_1.Source = imageSource_1;
                        image_2.Source = imageSource_2;
                        image_3.Source = imageSource_3;
                    });

                    // 結果を生成して（できるかできないか）保存して表示する
                    Dispatcher.Invoke(() =>
                     {
                         if (wasGenerated)
                         {
                             // AbsMaxFrontAngle feeds the first text and MaxSagittalAngle the
                             // second, formatted by the same helpers as the posture steps. Without
                             // body tracking the previous texts are saved as they are.
                             if (((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).IsBodyTracked)
                             {
                                 // 計測結果（前傾と後傾）
                                 double spineAngleFront = ((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).AbsMaxFrontAngle;
                                 textBlock_1.Text = Generate_SpineFrontAngleText(spineAngleFront);

                                 // 計測結果（矢状面）
                                 double spineAngleSide = ((ADL運動機能計測_前方リーチ)MeasureHelper.measureControlPlay1).MaxSagittalAngle;
                                 textBlock_2.Text = Generate_SpineSideAngleText(spineAngleSide);
                             }

                             // ファイル出力
                             using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                             {
                                 // Both lines are written in the order that the reader below
                                 // restores them.
                                 sw.WriteLine(textBlock_1.Text);
                                 sw.WriteLine(textBlock_2.Text);
                             }

                         }
                         else
                         {
                             // Only when nothing was generated does the saved file replace the
                             // texts; a missing file leaves them unchanged.
                             if (File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                             {
                                 // ファイルがあったらファイルを優先する
                                 using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                                 {
                                     textBlock_1.Text = sr.ReadLine();
                                     textBlock_2.Text = sr.ReadLine();
                                 }
                             }
                         }
                     }
                    );

                    // Pumps pending Windows Forms messages before the next step.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        /// <summary>
        /// Shared by the four lateral-reach steps, right and left for both sitting and standing.
        /// side goes straight to GetImages3DFront, and the final argument here is true where the
        /// walk step passes false. Only one text block is filled, from MaxFrontAngle.
        /// </summary>
        private void GenerateContent_ReachSide(int fileIndex, int menuIndex, Side side, Image image_1, Image image_2, TextBlock textBlock_1, bool sit)
        {
            try
            {
                if (_controlTime_ForceFinish) return;

                // Same bounds and SKIP-marker checks as the other steps.
                if (fileIndex >= 0 && _folderCoursePath_Content.Length > fileIndex && !File.Exists(_folderCoursePath_Content[fileIndex] + "\\SKIP"))
                {
                    // 正面のイメージ取得
                    bool wasGenerated = GetImages3DFront<ADL運動機能計測_側方リーチ>(fileIndex, menuIndex, side, out System.Windows.Media.ImageSource imageSource_1, out System.Windows.Media.ImageSource imageSource_2, 1, sit ? 2 : 0, true);

                    // 画像をメインスレッドでセットする
                    Dispatcher.Invoke(() =>
                    {
                        // Two images come back from the 3D front rendering and are shown in the
                        // caller's controls only.
                        image_1.Source = imageSource_1;
                        image_2.Source = imageSource_2;
                    });

                    // 結果を生成して（できるかできないか）保存して表示する
                    Dispatcher.Invoke(() =>
                   {
                       // When generated but not tracked, the block's existing text is saved
                       // unchanged.
                       if (wasGenerated)
                       {
                           if (((ADL運動機能計測_側方リーチ)MeasureHelper.measureControlPlay1).IsBodyTracked)
                           {
                               // 計測結果（前傾と後傾）
                               double spineAngleFront = ((ADL運動機能計測_側方リーチ)MeasureHelper.measureControlPlay1).MaxFrontAngle;
                               textBlock_1.Text = Generate_SpineFrontAngleText(spineAngleFront);
                           }

                           // ファイル出力
                           using (StreamWriter sw = new StreamWriter(_folderCoursePath_Content[fileIndex] + "\\Result.txt", false))
                           {
                               // Result.txt holds a single line for this step.
                               sw.WriteLine(textBlock_1.Text);
                           }
                       }
                       else
                       {
                           if (File.Exists(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                           {
                               // ファイルがあったらファイルを優先する
                               using (StreamReader sr = new StreamReader(_folderCoursePath_Content[fileIndex] + "\\Result.txt"))
                               {
                                   // The single saved line is restored into the one text block, or
                                   // null if the file is empty.
                                   textBlock_1.Text = sr.ReadLine();
                               }
                           }
                       }
                   });

                    // Pumps pending Windows Forms messages before returning to GenerateContent.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception error)
            {
                LogOut.Write(error, LogOut.LogLevel.Normal);
            }
        }

        #endregion
    }
}
