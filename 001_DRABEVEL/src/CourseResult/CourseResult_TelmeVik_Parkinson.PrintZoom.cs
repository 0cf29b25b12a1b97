/*
 * Drives the result window's page navigation, printing, zoom preview, timeout handling and
 * closing. The scroll value picks which page grids are visible: 1 shows grid1–grid3 and 2 shows
 * grid4–grid5. The mouse wheel steps that value. Print and zoom share one pipeline: pin the five
 * grids to a fixed page size, write both page groups into an XPS file by switching the scroll
 * value between them, restore auto sizing and the earlier scroll value, then pass the open
 * XpsDocument to a dialog. Closing is deferred on a short background thread, and on close the
 * workspace view menus return to the screen types held in the originalScreenType fields.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Xps.Packaging;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;



using Newtonsoft.Json.Converters;

using System.Windows.Forms.DataVisualization;
using System.Windows.Forms.DataVisualization.Charting;


namespace DRABEVEL.CourseResult
{
    /// <summary>
    /// courseresult_telmevik_parkinson.xaml 的互動邏輯
    /// </summary>
    public partial class CourseResult_TelmeVik_Parkinson : Window
    {
        /// <summary>
        /// The value is cast to int, so 1.7 acts as 1. Any value other than 1 or 2, such as the 3
        /// the wheel handler can set, leaves visibility as it was.
        /// </summary>
        private void printScroll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            switch ((int)printScroll.Value)
            {
                case 1:
                    grid1.Visibility = System.Windows.Visibility.Visible;
                    grid2.Visibility = System.Windows.Visibility.Visible;
                    grid3.Visibility = System.Windows.Visibility.Visible;
                    grid4.Visibility = System.Windows.Visibility.Collapsed;
                    grid5.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 2:
                    grid1.Visibility = System.Windows.Visibility.Collapsed;
                    grid2.Visibility = System.Windows.Visibility.Collapsed;
                    grid3.Visibility = System.Windows.Visibility.Collapsed;
                    grid4.Visibility = System.Windows.Visibility.Visible;
                    grid5.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// A positive Delta (wheel up) steps the value back one page and a negative or zero Delta
        /// steps it forward. The value only moves between 1, 2 and 3. For example, a Delta of -120
        /// at value 3 matches no branch and leaves it at 3.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //變大
            if (e.Delta > 0)
            {
                //第二頁變第一頁
                if ((int)printScroll.Value == 2)
                {
                    printScroll.Value = 1;
                }
                //第三頁變第二頁
                else if ((int)printScroll.Value == 3)
                {
                    printScroll.Value = 2;
                }
            }
            //變小
            else
            {
                //第一頁變第二頁
                if ((int)printScroll.Value == 1)
                {
                    printScroll.Value = 2;
                }
                //第二頁變第三頁
                else if ((int)printScroll.Value == 2)
                {
                    printScroll.Value = 3;
                }
            }
        }

        //控制模式-時間到 強制關閉
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Runs when the control-mode time runs out. The flag is set first, before any window
            // or player state is touched.
            controlTime_ForceFinish = true;
            //強制開啟此視窗的使用
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.IsEnabled = true;
            }));

            // The player control may not exist. When it does, it is rewound to the first frame on
            // its own dispatcher.
            if (WorkSpace.workSpace_playerControl1 != null)
            {
                WorkSpace.workSpace_playerControl1.Dispatcher.Invoke((Action)(() =>
                {
                    WorkSpace.workSpace_playerControl1.GoToFrame(0);
                }));
            }


            // Stopping the timer keeps this tick from running again while the wait dialog and
            // windows are being torn down.
            dispatcherTimer.Stop();
            //close wait dialog
            waitDialog.Close();

            this.Dispatcher.Invoke((Action)(() =>
            {
                this.IsEnabled = true;
            }));
            //開啟主視窗的使用
            MainWindow.myMainWindows.Dispatcher.Invoke((Action)(() =>
            {
                MainWindow.myMainWindows.IsEnabled = true;
            }));

            // The close is deferred by about 100 ms on another thread, so the alert dialog below
            // is shown before this window actually closes.
            btnClose_Click(null, null);

            //show error dialog
            new AlertDialog(System.Windows.Application.Current.TryFindResource("CourseResult_Error_Title").ToString(), System.Windows.Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();

        }

        /// <summary>
        /// Disables the window for the whole export; the finally block re-enables it. The close and
        /// the switch back to real-time view sit outside the try, so they run even when the export
        /// fails and is only logged.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            try
            {
                // Saved so the on-screen page can be restored after the export has switched the
                // scroll value to 1 and then 2.
                int orginalPrintScrollValue = (int)printScroll.Value;

                //let print use a4-paper size
                grid1.Width = 794;
                // 794 × 1123 device-independent pixels is A4 at 96 DPI: 210 mm / 25.4 × 96 ≈ 794
                // and 297 mm / 25.4 × 96 ≈ 1123.
                grid1.Height = 1123;
                grid2.Width = 794;
                grid2.Height = 1123;
                grid3.Width = 794;
                grid3.Height = 1123;
                grid4.Width = 794;
                grid4.Height = 1123;
                grid5.Width = 794;
                grid5.Height = 1123;
                this.InvalidateVisual();
                // Pumps the message loop so the new sizes are laid out and rendered before the
                // visuals are captured.
                System.Windows.Forms.Application.DoEvents();

                // Any existing out.xps in the course folder is deleted, so the package is created
                // fresh rather than opened with old content.
                string xpsFile = this.folderCoursePath + @"\out.xps";
                if (File.Exists(xpsFile))
                {
                    File.Delete(xpsFile);
                }

                #region -write xps-
                using (XpsDocument doc = new XpsDocument(xpsFile, FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter xpsd = XpsDocument.CreateXpsDocumentWriter(doc);

                    #region -page print-
                    // The collator places several visuals in one document. Each Write between
                    // BeginBatchWrite and EndBatchWrite adds a page, giving five pages in this
                    // order.
                    System.Windows.Documents.Serialization.SerializerWriterCollator collwriter = xpsd.CreateVisualsCollator();
                    collwriter.BeginBatchWrite();
                    #region -print grid1 or grid2 or grid3-
                    // Setting 1 makes grid1–grid3 visible through the ValueChanged handler, and
                    // DoEvents lets them render before they are written. Setting 2 below does the
                    // same for grid4 and grid5.
                    printScroll.Value = 1;
                    System.Windows.Forms.Application.DoEvents();
                    collwriter.Write(gridToPrint_Vertical);
                    collwriter.Write(gridToPrint_Vertical2);
                    collwriter.Write(gridToPrint_Vertical3);
                    #endregion
                    #region -print grid4 or grid5-
                    printScroll.Value = 2;
                    System.Windows.Forms.Application.DoEvents();
                    collwriter.Write(gridToPrint_Vertical4);
                    collwriter.Write(gridToPrint_Vertical5);
                    #endregion

                    collwriter.EndBatchWrite();
                    #endregion
                    //set it back!
                    grid1.Width = double.NaN;
                    // NaN returns Width and Height to Auto, undoing the fixed page size for
                    // on-screen display.
                    grid1.Height = double.NaN;
                    grid2.Width = double.NaN;
                    grid2.Height = double.NaN;
                    grid3.Width = double.NaN;
                    grid3.Height = double.NaN;
                    grid4.Width = double.NaN;
                    grid4.Height = double.NaN;
                    grid5.Width = double.NaN;
                    grid5.Height = double.NaN;
                    this.InvalidateVisual();
                    // Restoring the saved value re-runs the visibility switch. A saved value of 3
                    // matches no case, so grid4 and grid5 stay visible from the export pass.
                    printScroll.Value = orginalPrintScrollValue;
                    System.Windows.Forms.Application.DoEvents();

                    #region -open print dialog-
                    // The dialog runs while the XpsDocument is still open inside the using block.
                    // The document is disposed only after the dialog returns.
                    PrintDialog_ResultPage printDialog = new PrintDialog_ResultPage(doc);
                    printDialog.ShowDialog();
                    #endregion
                }
                #endregion
            }
            catch (Exception exp)
            {
                // Errors are logged with their stack trace and not rethrown; the finally block
                // still re-enables the window.
                LogOut.WriteLine(exp.Message + Environment.NewLine + exp.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }

            //close this window
            btnClose_Click(null, null);

            //關閉結果並將viewmenu1切回realtime
            CourseResultHelper.Close_CourseResult();
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }
        /// <summary>
        /// Follows the same export pipeline as printing but opens the zoom view. Unlike printing,
        /// it leaves this window and the current result open afterwards.
        /// </summary>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            try
            {
                int orginalPrintScrollValue = (int)printScroll.Value;

                //let print use a4-paper size
                grid1.Width = 794;
                grid1.Height = 1123;
                grid2.Width = 794;
                grid2.Height = 1123;
                grid3.Width = 794;
                grid3.Height = 1123;
                grid4.Width = 794;
                grid4.Height = 1123;
                grid5.Width = 794;
                grid5.Height = 1123;
                this.InvalidateVisual();
                System.Windows.Forms.Application.DoEvents();

                // Writes the same out.xps path as printing, so each zoom or print replaces the
                // previous file.
                string xpsFile = this.folderCoursePath + @"\out.xps";
                if (File.Exists(xpsFile))
                {
                    File.Delete(xpsFile);
                }

                #region -write xps-
                using (XpsDocument doc = new XpsDocument(xpsFile, FileAccess.ReadWrite))
                {
                    System.Windows.Xps.XpsDocumentWriter xpsd = XpsDocument.CreateXpsDocumentWriter(doc);

                    #region -page print-
                    System.Windows.Documents.Serialization.SerializerWriterCollator collwriter = xpsd.CreateVisualsCollator();
                    collwriter.BeginBatchWrite();
                    #region -print grid1 or grid2 or grid3-
                    printScroll.Value = 1;
                    System.Windows.Forms.Application.DoEvents();
                    collwriter.Write(gridToPrint_Vertical);
                    collwriter.Write(gridToPrint_Vertical2);
                    collwriter.Write(gridToPrint_Vertical3);
                    #endregion
                    #region -print grid4 or grid5-
                    printScroll.Value = 2;
                    System.Windows.Forms.Application.DoEvents();
                    collwriter.Write(gridToPrint_Vertical4);
                    collwriter.Write(gridToPrint_Vertical5);
                    #endregion

                    collwriter.EndBatchWrite();
                    #endregion
                    //set it back!
                    grid1.Width = double.NaN;
                    grid1.Height = double.NaN;
                    grid2.Width = double.NaN;
                    grid2.Height = double.NaN;
                    grid3.Width = double.NaN;
                    grid3.Height = double.NaN;
                    grid4.Width = double.NaN;
                    grid4.Height = double.NaN;
                    grid5.Width = double.NaN;
                    grid5.Height = double.NaN;
                    this.InvalidateVisual();
                    printScroll.Value = orginalPrintScrollValue;
                    System.Windows.Forms.Application.DoEvents();

                    #region -open zoom view-
                    ResultPage_ZoomView printDialog = new ResultPage_ZoomView(doc);
                    printDialog.ShowDialog();
                    #endregion
                }
                #endregion
            }
            catch (Exception exp)
            {
                LogOut.WriteLine(exp.Message + Environment.NewLine + exp.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }
        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from the refresh are only logged, at Debug level, so a failed refresh
                // leaves the window as it was.
                CourseResultHelper.Refresh_ResultScreenAndScore();
            }
            catch (Exception exp)
            {
                LogOut.WriteLine(exp.Message + Environment.NewLine + exp.StackTrace, LogOut.LogLevel.Debug);
            }
        }
        /// <summary>
        /// Returns at once. After a 100 ms sleep, the background thread marshals Close back onto
        /// the window's dispatcher, so callers finish their remaining steps before the window
        /// closes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.Close();
                }));
            })).Start();

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing resets the workspace tool-panel flag and restores both view menus before the
            // window goes away.
            WorkSpace.NotShow_ToolPanel = false;
            this.BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The sub-screen refresh block is cleared only once the window has fully closed.
            SubScreen_Helper.BlockRefresh = false;
        }


        #region -common-
        /// <summary>
        /// Runs on the workspace dispatcher and handles each view menu independently. The 3D case
        /// passes back the stored angles. A stored screen type outside the three listed leaves that
        /// menu unchanged.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke((Action)(() =>
            {
                if (this.originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                }
                else if (this.originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                }
                else if (this.originalScreenType == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(this.originalAngleX, this.originalAngleY, true);
                }

                if (this.originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                }
                else if (this.originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                }
                else if (this.originalScreenType2 == WorkSpace.ScreenType._3D)
                {
                    WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(this.originalAngleX2, this.originalAngleY2, true);
                }
            }));
        }
        #endregion
    }
}
