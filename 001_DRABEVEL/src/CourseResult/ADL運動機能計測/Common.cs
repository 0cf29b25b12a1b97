/*
 * Static helpers shared by the ADL evaluation screens. They write key/value rows to CSV, read a
 * course-folder CSV into a Hashtable keyed by its first column, search the WPF visual tree for
 * descendants or a named ancestor, bring the main window to the front, and open the result screen
 * on a background thread before running a UI action. Get_CsvFilePath roots every file name in
 * CourseResultHelper.GetCourseFolderPath, so ReadData and its callers resolve files against the
 * same folder. OpenResultThread depends on MainWindow.myMainWindows's dispatcher and may fill in
 * CourseResultHelper.myCourseResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DRABEVEL.CourseResult.ADL運動機能計測
{
    internal static class Common
    {
        /// <summary>
        /// Carries ExportTime out of a DataChanged handler; the raiser reads it back after the
        /// event returns and passes it to the report export.
        /// </summary>
        public class myCustomeEventArgs : EventArgs
        {
            public DateTime ExportTime
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Writes a two-column row holding the key and infoData[key] as text; infoData must contain
        /// the key because its value is converted with ToString.
        /// </summary>
        public static void WriteLineInfo(CsvFileWriter writer, Hashtable infoData, string key)
        {
            CsvRow line = new CsvRow();
            line.Add(key);
            line.Add(infoData[key].ToString());
            // Only the patient comment goes through WriteRow_MultiLinesSupport; every other key
            // uses WriteRow.
            if (key == "PatientInfo_Comment")
            {
                writer.WriteRow_MultiLinesSupport(line);
            }
            else
            {
                writer.WriteRow(line);
            }
        }

        /// <summary>
        /// Writes a three-column row in the same ID, name, value shape that
        /// InputEvaluationBI.SaveData writes.
        /// </summary>
        public static void WriteLineInfo(CsvFileWriter writer, string dataID, string dataName, string dataValue)
        {
            CsvRow line = new CsvRow();
            line.Add(dataID);
            line.Add(dataName);
            line.Add(dataValue);
            writer.WriteRow(line);
        }

        /// <summary>
        /// Runs on the main window's UI thread so it can be called from any thread; any exception
        /// is swallowed.
        /// </summary>
        public static void FocusedMainWindow()
        {
            try
            {
                MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                {
                    Keyboard.Focus(MainWindow.myMainWindows);
                    MainWindow.myMainWindows.Activate();
                    // Setting Topmost on and then off lifts the window above others without
                    // leaving it pinned on top.
                    MainWindow.myMainWindows.Topmost = true;
                    MainWindow.myMainWindows.Topmost = false;
                    MainWindow.myMainWindows.Focus();
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk of obj's whole visual subtree that returns every descendant
        /// of type T, matches nested inside matches included, in tree order. For example, a panel
        /// holding Border &gt; TextBox and then a second TextBox gives both TextBoxes, in that
        /// order. An element with no visual children gives an empty list.
        /// </summary>
        public static List<T> FindChild<T>(DependencyObject obj) where T : DependencyObject
        {
            var result = new List<T>();
            var count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; i++)
            {
                var vChild = VisualTreeHelper.GetChild(obj, i);
                if (vChild != null && vChild is T)
                    result.Add((T)vChild);
                var vRet = FindChild<T>(vChild);
                if (vRet.Count != 0)
                    result.AddRange(vRet);
            }
            return result;
        }

        /// <summary>
        /// Starts at obj's visual parent, so obj itself is never matched, and climbs until it finds
        /// a T whose Name equals name, returning null at the root. Callers pass StackPanel, so the
        /// FrameworkElement cast holds.
        /// </summary>
        public static T FindParent<T>(DependencyObject obj, string name) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(obj);
            do
            {
                if (parent is T && ((FrameworkElement)parent).Name == name)
                {
                    var typedParent = (T)parent;
                    return typedParent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            } while (parent != null);
            return null;
        }

        public static string Get_CsvFilePath(string fileName)
        {
            string folderPath = CourseResultHelper.GetCourseFolderPath;
            return System.IO.Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// Maps column 0 to column val_pos for each data row, and a row too short for val_pos maps
        /// to "". A later duplicate key overwrites an earlier one, and a missing file gives an
        /// empty table. Example: the row BI_1,食事,10 gives "10" with val_pos 2 and "食事" with val_pos
        /// 1.
        /// </summary>
        public static Hashtable ReadData(string fileName, byte val_pos)
        {
            var data = new Hashtable();

            string filePath = Get_CsvFilePath(fileName);
            if (File.Exists(filePath))
            {
                using (var reader = new CsvFileReader(filePath))
                {
                    var row = new CsvRow();
                    reader.ReadRow(row);  // skip first line.
                    while (reader.ReadRow2(row))
                    {
                        var key = Convert.ToString(row[0]);
                        var value = val_pos < row.Count ? Convert.ToString(row[val_pos]) : "";
                        data[key] = value;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Runs on a new background thread. If no result screen exists yet, it opens one on the UI
        /// thread and waits for it to finish loading, then marshals actionAfterOpen back to the UI
        /// thread. If actionAfterOpen throws, the error is logged and the window is enabled again.
        /// </summary>
        public static void OpenResultThread(Action actionAfterOpen, Window window)
        {
            // 結果画面未表示の場合は表示してから以下処理を行う
            new System.Threading.Thread(delegate ()
            {
                // The result screen is created on the UI thread through Invoke, and this
                // background thread then polls Finished every 100 ms. As a result, actionAfterOpen
                // runs only after the screen has finished loading.
                if (CourseResultHelper.myCourseResult == null)
                {
                    var courseName = CourseResultHelper.ShowCourseXml.courseInfo.CourseName;
                    MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                    {
                        CourseResultHelper.ShowResultScreen(courseName, CourseResultHelper.GetCourseFolderPath, out CourseResultHelper.myCourseResult, false, false);
                    }));
                    // The course ID decides which result class the screen is cast to; both are
                    // waited on in the same way.
                    if (CourseResultHelper.ShowCourseXml.courseInfo.CourseID == "NEDO002")
                    {
                        var result = (CourseResult_ADL運動機能計測)(object)CourseResultHelper.myCourseResult;
                        while (result != null && !result.Finished) { System.Threading.Thread.Sleep(100); }
                    }
                    else
                    {
                        var result = (CourseResult_ADL運動機能計測_OnlyGait)(object)CourseResultHelper.myCourseResult;
                        while (result != null && !result.Finished) { System.Threading.Thread.Sleep(100); }
                    }
                }
                // UIスレッドに移動して開く
                MainWindow.myMainWindows.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        actionAfterOpen();
                    }
                    catch (Exception ex)
                    {
                        LogOut.Write(ex, LogOut.LogLevel.Normal);
                        window.IsEnabled = true;
                    }
                }));
            }).Start();
        }
    }
}
