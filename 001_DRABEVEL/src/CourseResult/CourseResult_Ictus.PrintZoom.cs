/*
 * Pages through, exports and closes a course result window that lays its report out on eight
 * grids. The integer value of printScroll picks which grids are shown: 1 shows grids 1–3, 2 shows
 * grids 4–6, 3 shows grids 7–8, and the mouse wheel steps that value. Print and zoom share one
 * routine: size every grid to 794 by 1123, switch page by page while each grid is written into
 * out.xps under folderCoursePath, restore auto size and the page the user was on, then hand the
 * still-open XpsDocument to a modal dialog. Closing is deferred through btnClose_Click. Closing
 * then clears the tool panel flag and restores both workspace views to the screen types stored in
 * originalScreenType and originalScreenType2.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace DRABEVEL.CourseResult
{
    public partial class CourseResult_Ictus : Window
    {
        /// <summary>
        /// The slider value is truncated to int, so 1.7 counts as page 1. Values outside 1–3 match
        /// no case and leave every grid's visibility as it was. Page 3 holds only two grids.
        /// </summary>
        private void printScroll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            switch ((int)printScroll.Value)
            {
                case 1:
                    grid1.Visibility = Visibility.Visible;
                    grid2.Visibility = Visibility.Visible;
                    grid3.Visibility = Visibility.Visible;
                    grid4.Visibility = Visibility.Collapsed;
                    grid5.Visibility = Visibility.Collapsed;
                    grid6.Visibility = Visibility.Collapsed;
                    grid7.Visibility = Visibility.Collapsed;
                    grid8.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    grid1.Visibility = Visibility.Collapsed;
                    grid2.Visibility = Visibility.Collapsed;
                    grid3.Visibility = Visibility.Collapsed;
                    grid4.Visibility = Visibility.Visible;
                    grid5.Visibility = Visibility.Visible;
                    grid6.Visibility = Visibility.Visible;
                    grid7.Visibility = Visibility.Collapsed;
                    grid8.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    grid1.Visibility = Visibility.Collapsed;
                    grid2.Visibility = Visibility.Collapsed;
                    grid3.Visibility = Visibility.Collapsed;
                    grid4.Visibility = Visibility.Collapsed;
                    grid5.Visibility = Visibility.Collapsed;
                    grid6.Visibility = Visibility.Collapsed;
                    grid7.Visibility = Visibility.Visible;
                    grid8.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Wheel up (positive Delta) moves one page back and wheel down moves one page forward.
        /// There is no branch past page 1 or page 3, so the page stops at those ends. Setting
        /// printScroll.Value raises the slider's ValueChanged event.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                if ((int)printScroll.Value == 2) printScroll.Value = 1;
                else if ((int)printScroll.Value == 3) printScroll.Value = 2;
            }
            else
            {
                if ((int)printScroll.Value == 1) printScroll.Value = 2;
                else if ((int)printScroll.Value == 2) printScroll.Value = 3;
            }
        }

        /// <summary>
        /// Sets controlTime_ForceFinish before anything else, so code checking that flag sees the
        /// forced finish. It then re-enables the windows, rewinds the player and tears down the
        /// wait dialog. Finally it closes this window and reports an error.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            controlTime_ForceFinish = true;

            Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        IsEnabled = true;
                        // The player is optional; the rewind is skipped when
                        // workSpace_playerControl1 is null.
                        if (WorkSpace.workSpace_playerControl1 != null)
                        {
                            //再生座標を先頭に戻しておく
                            WorkSpace.workSpace_playerControl1.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(() => { WorkSpace.workSpace_playerControl1.GoToFrame(0); }));
                        }

                        //WaitDialogを閉じて
                        dispatcherTimer.Stop();
                        // The timer is stopped before the wait dialog closes, so this tick does
                        // not run a second time against an already closed dialog.
                        waitDialog.Close();
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { IsEnabled = true; }));
                        // The main window is re-enabled too, since it stays disabled until this
                        // point.
                        MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { MainWindow.myMainWindows.IsEnabled = true; }));
                    }));

            // btnClose_Click only schedules Close about 100 ms later, so the alert below is
            // created and shown while this window still exists. The alert is non-modal, so this
            // handler returns at once.
            btnClose_Click(null, null);
            new AlertDialog(Application.Current.TryFindResource("CourseResult_Error_Title").ToString(),
                Application.Current.TryFindResource("CourseResult_Error_Message").ToString(), AlertDialog.typeButton.OK, false).Show();
        }

        /// <summary>
        /// Builds out.xps from the eight report grids and shows it in PrintDialog_ResultPage.
        /// Exceptions are logged and swallowed. Because of that, the steps after the try block
        /// always run: the window closes, CourseResultHelper closes the course result, and the
        /// workspace is asked to redraw in real-time mode.
        /// </summary>
        private void btPrint_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the window blocks user input while the grids are resized and paged. The
            // finally block re-enables it even if writing fails.
            IsEnabled = false;
            try
            {
                {
                    // The current page is kept so the user is returned to it after all three pages
                    // have been shown for capture.
                    int original = (int)printScroll.Value;
                    // Fixed sizes make every grid render at the same page size, whatever the
                    // current window size is. They are reset to NaN after writing.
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
                    grid6.Width = 794;
                    grid6.Height = 1123;
                    grid7.Width = 794;
                    grid7.Height = 1123;
                    grid8.Width = 794;
                    grid8.Height = 1123;
                    InvalidateVisual();
                    // Pumps pending messages so the new sizes can be laid out and rendered before
                    // the grids are written.
                    System.Windows.Forms.Application.DoEvents();

                    //印刷照合
                    if (File.Exists(folderCoursePath + "\\" + "out.xps"))
                    {
                        File.Delete(folderCoursePath + "\\" + "out.xps");
                    }
                    // The using block keeps the package open until the modal dialog below returns.
                    // It is disposed only after the dialog is finished with it.
                    using (XpsDocument xDoc = new XpsDocument(folderCoursePath + "\\" + "out.xps", FileAccess.ReadWrite))
                    {
                        XpsDocumentWriter xwDoc = XpsDocument.CreateXpsDocumentWriter(xDoc);
                        // The collator collects the visuals written between BeginBatchWrite and
                        // EndBatchWrite into one document, one visual per page. Here that gives
                        // eight pages in grid order.
                        var wdoc = xwDoc.CreateVisualsCollator();
                        wdoc.BeginBatchWrite();
                        // Each page is selected before its grids are written, so the grids being
                        // captured are the visible ones.
                        printScroll.Value = 1;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical);
                        wdoc.Write(gridToPrint_Vertical2);
                        wdoc.Write(gridToPrint_Vertical3);
                        printScroll.Value = 2;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical4);
                        wdoc.Write(gridToPrint_Vertical5);
                        wdoc.Write(gridToPrint_Vertical6);
                        printScroll.Value = 3;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical7);
                        wdoc.Write(gridToPrint_Vertical8);
                        wdoc.EndBatchWrite();


                        // NaN returns Width and Height to automatic sizing, which undoes the fixed
                        // sizes set before writing.
                        grid1.Width = Double.NaN;
                        grid1.Height = Double.NaN;
                        grid2.Width = Double.NaN;
                        grid2.Height = Double.NaN;
                        grid3.Width = Double.NaN;
                        grid3.Height = Double.NaN;
                        grid4.Width = Double.NaN;
                        grid4.Height = Double.NaN;
                        grid5.Width = Double.NaN;
                        grid5.Height = Double.NaN;
                        grid6.Width = Double.NaN;
                        grid6.Height = Double.NaN;
                        grid7.Width = Double.NaN;
                        grid7.Height = Double.NaN;
                        grid8.Width = Double.NaN;
                        grid8.Height = Double.NaN;

                        InvalidateVisual();

                        // Restoring the saved page goes through ValueChanged, which brings back
                        // the grids the user was viewing.
                        printScroll.Value = original;
                        System.Windows.Forms.Application.DoEvents();

                        // The dialog receives the open XpsDocument itself, not the file path.
                        PrintDialog_ResultPage printDialog_ResultPage = new PrintDialog_ResultPage(xDoc);
                        printDialog_ResultPage.ShowDialog();
                    }

                }
            }

            catch (Exception ex)
            {
                // Only the message and stack trace are logged. The user sees no error, and the
                // closing steps still follow.
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }

            //元の画面に戻す
            btnClose_Click(null, null);
            // Runs right after btnClose_Click has scheduled the delayed Close, so it executes
            // while this window is still open.
            CourseResultHelper.Close_CourseResult();
            //改めてカレントな画面に描き換え要求を出す
            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToRealTime();
        }

        /// <summary>
        /// Builds out.xps with exactly the same steps as btPrint_Click but opens
        /// ResultPage_ZoomView instead. Both methods overwrite the same file. Unlike printing, the
        /// window stays open afterwards.
        /// </summary>
        private void BtZoom_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            try
            {
                {
                    int original = (int)printScroll.Value;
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
                    grid6.Width = 794;
                    grid6.Height = 1123;
                    grid7.Width = 794;
                    grid7.Height = 1123;
                    grid8.Width = 794;
                    grid8.Height = 1123;
                    InvalidateVisual();
                    System.Windows.Forms.Application.DoEvents();

                    //印刷照合
                    if (File.Exists(folderCoursePath + "\\" + "out.xps"))
                    {
                        File.Delete(folderCoursePath + "\\" + "out.xps");
                    }
                    using (XpsDocument xDoc = new XpsDocument(folderCoursePath + "\\" + "out.xps", FileAccess.ReadWrite))
                    {
                        XpsDocumentWriter xwDoc = XpsDocument.CreateXpsDocumentWriter(xDoc);
                        var wdoc = xwDoc.CreateVisualsCollator();
                        wdoc.BeginBatchWrite();
                        printScroll.Value = 1;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical);
                        wdoc.Write(gridToPrint_Vertical2);
                        wdoc.Write(gridToPrint_Vertical3);
                        printScroll.Value = 2;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical4);
                        wdoc.Write(gridToPrint_Vertical5);
                        wdoc.Write(gridToPrint_Vertical6);
                        printScroll.Value = 3;
                        System.Windows.Forms.Application.DoEvents();
                        wdoc.Write(gridToPrint_Vertical7);
                        wdoc.Write(gridToPrint_Vertical8);
                        wdoc.EndBatchWrite();


                        grid1.Width = Double.NaN;
                        grid1.Height = Double.NaN;
                        grid2.Width = Double.NaN;
                        grid2.Height = Double.NaN;
                        grid3.Width = Double.NaN;
                        grid3.Height = Double.NaN;
                        grid4.Width = Double.NaN;
                        grid4.Height = Double.NaN;
                        grid5.Width = Double.NaN;
                        grid5.Height = Double.NaN;
                        grid6.Width = Double.NaN;
                        grid6.Height = Double.NaN;
                        grid7.Width = Double.NaN;
                        grid7.Height = Double.NaN;
                        grid8.Width = Double.NaN;
                        grid8.Height = Double.NaN;

                        InvalidateVisual();

                        printScroll.Value = original;
                        System.Windows.Forms.Application.DoEvents();

                        ResultPage_ZoomView resultPage_ZoomView = new ResultPage_ZoomView(xDoc);
                        resultPage_ZoomView.ShowDialog();
                    }
                }

                // The return happens inside the try block, so the finally block still re-enables
                // the window.
                return;
            }
            catch (Exception ex)
            {
                LogOut.WriteLine(ex.Message + System.Environment.NewLine + ex.StackTrace, LogOut.LogLevel.Normal);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }


        /// <summary>
        /// Both arguments are ignored, so callers pass null. A short-lived thread waits 100 ms and
        /// then marshals Close onto this window's dispatcher. The caller returns at once, so any
        /// code after the call runs before the window actually closes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            new Thread(() =>
            {
                Thread.Sleep(100);
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    () =>
                {
                    Close();
                }));
            }).Start();
        }


        /// <summary>
        /// Closing is never cancelled here. The tool panel flag is cleared first, then the
        /// workspace views are restored.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WorkSpace.NotShow_ToolPanel = false;

            BackToOriginalScreenState();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears SubScreen_Helper.BlockRefresh only once the window has fully closed.
            SubScreen_Helper.BlockRefresh = false;

        }

        /// <summary>
        /// Runs on the workspace dispatcher and restores view 1 and then view 2 from their stored
        /// screen types. A stored type other than VIDEO_COLOR, DEPTH_COLOR or _3D leaves that view
        /// unchanged. For 3D, the saved X and Y angles are passed back together with true.
        /// </summary>
        private void BackToOriginalScreenState()
        {
            WorkSpace.myWorkSpace.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        if (originalScreenType == WorkSpace.ScreenType.VIDEO_COLOR)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToColor();
                        }
                        else if (originalScreenType == WorkSpace.ScreenType.DEPTH_COLOR)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeToDepth();
                        }
                        else if (originalScreenType == WorkSpace.ScreenType._3D)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu1_sendChangeTo3D(originalAngleX, originalAngleY, true);
                        }

                        if (originalScreenType2 == WorkSpace.ScreenType.VIDEO_COLOR)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToColor();
                        }
                        else if (originalScreenType2 == WorkSpace.ScreenType.DEPTH_COLOR)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeToDepth();
                        }
                        else if (originalScreenType2 == WorkSpace.ScreenType._3D)
                        {
                            WorkSpace.myWorkSpace.workSpace_View_Menu2_sendChangeTo3D(originalAngleX2, originalAngleY2, true);
                        }

                    }));
        }

    }

}
