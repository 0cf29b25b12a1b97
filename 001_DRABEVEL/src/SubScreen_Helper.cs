/*
 * Tracks the display layout and drives one shared secondary window, SubDisplay, that shows images,
 * guide text and log messages for screen 1 and screen 2. Get_TotalDisplay has to run first. It
 * sets the multi-display flag and picks SubMonitor, and the IsSendScreen1 and IsSendScreen2
 * setters do nothing unless that flag is true. The two setters share one SubDisplay instance: the
 * first flag to turn on creates the window and shows it on the other monitor, and the last flag to
 * turn off closes it. While both flags are on, the window uses its two-screen layout. The text and
 * clear methods marshal onto the window's dispatcher and skip the call when no window exists.
 */
using System;
using System.Windows.Forms;
using System.Windows.Media;
using OpenTK;
using System.Windows.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// サブスクリーン（セカンドディスプレイ）に関する操作を付属したクラス
    /// </summary>
    class SubScreen_Helper
    {
       
        #region フィールド・プロパティ変数
        /// <summary>
        /// Monitor that holds the main window, found by Get_TotalDisplay; the class uses it only to
        /// exclude that monitor when choosing SubMonitor.
        /// </summary>
        private static Screen MainMonitor;
        /// <summary>
        /// First monitor in AllScreens order whose device name differs from MainMonitor; it stays
        /// null until a multi-display query finds one, and its WorkingArea places the SubDisplay
        /// window.
        /// </summary>
        private static Screen SubMonitor;

        public static Screen Get_SubMonitor
        {
            get { return SubMonitor; }
        }
        

        /// <summary>
        /// Shared by both send flags; it is set back to null when the window is closed, so a null
        /// here means no window is open.
        /// </summary>
        static SubDisplay subDisplay = null;
        
        //セカンドディスプレイの接続数
        static int totalScreen = -1;

        //複数のディスプレイが接続されていたらtrueそうじゃなかったらfalse
        static bool isMultiDisplay = false;

        //セカンドディスプレイにスクリーン１の出力を送る場合はtrue
        private static bool isSendScreen1 = false;
        //セカンドディスプレイにスクリーン２の出力を送る場合はtrue

        private static bool isSendScreen2 = false;
        #endregion
        /// <summary>
        /// 接続されているディスプレイの数を取得する
        /// </summary>
        /// <returns>接続されているディスプレイの数</returns>
        public static int Get_TotalDisplay()
        {
            Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            
            // Recomputed on every call, so the setters act on the display count from the most
            // recent query.
            if (screens.Length > 1)
            { isMultiDisplay = true; }
            else
            {
                isMultiDisplay = false;
            }
            if (isMultiDisplay)
            {
                // Dispatcher.Invoke runs synchronously on the main window's UI thread, where its
                // handle can be read, so MainMonitor and SubMonitor are set before the count is
                // returned.
                MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                 () =>
                 {
                     // Compares against the monitor hosting the main window, which need not be the
                     // primary one: with the main window on the second of three displays,
                     // SubMonitor becomes the first other display in AllScreens.
                     MainMonitor = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(MainWindow.myMainWindows).Handle);
                     foreach (Screen screen in screens)
                     {
                         // プライマリ以外のものをセットする
                        if (screen.DeviceName != MainMonitor.DeviceName)
                         {
                             SubMonitor = screen;
                             break;
                         }
                     }
                     return;
                 }
            ));
            }
            // Returns the raw count, for example 1 with a single display, in which case SubMonitor
            // keeps whatever value it had before.
            return screens.Length;
        }
        /// <summary>
        /// マルチディスプレイであはtrue
        /// </summary>
        public static bool IsMultiDisplay
        {
            get
            {
                // While totalScreen still holds its initial -1, the getter queries the displays
                // before answering.
                if (totalScreen == -1)
                {
                    Get_TotalDisplay();
                }
                return isMultiDisplay;
            }
        }
        /// <summary>
        /// セカンドディスプレイにスクリーン１を出力するかのセット・ゲット
        /// 出力する場合はtrue
        /// </summary>
        public static bool IsSendScreen1
        {
            get { return isSendScreen1; }
            set
            {
                // Setting the current value again returns at once, so one state never creates or
                // closes the window twice.
                if (isSendScreen1 == value)
                { return; }
                // Without multiple displays the request is dropped and the flag keeps its old
                // value, so the getter still reads false after setting true.
                if (isMultiDisplay)
                {
                    isSendScreen1 = value;

                    if (isSendScreen1)
                    {
                        // Only the first flag to turn on creates the window; if screen 2 is
                        // already sending, the existing window is reused.
                        if (subDisplay == null)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                               subDisplay = new SubDisplay();

                               // Top and Left take effect because WindowStartupLocation is Manual;
                               // they put the window at the top-left corner of the other monitor's
                               // working area.
                               System.Drawing.Rectangle workingRect = SubMonitor.WorkingArea;

                                subDisplay.Top = workingRect.Top;
                                subDisplay.Left = workingRect.Left;
                                subDisplay.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                                subDisplay.Show();
                            }));
                        }
                        // Both screens now send, so the shared window switches to its two-screen
                        // layout.
                        if (isSendScreen2)
                        {
                            subDisplay.IsTwoScreen = true; ;
                        }
                    }
                    else
                    {
                        // The window closes only when screen 2 is not using it; otherwise it stays
                        // open and goes back to the single-screen layout.
                        if (!isSendScreen2 && subDisplay != null)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                subDisplay.Close();
                                subDisplay = null;
                            }));
                        }
                        else
                        {
                            subDisplay.IsTwoScreen = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// セカンドディスプレイにスクリーン２を出力するかのセット・ゲット
        /// 出力する場合はtrue
        /// </summary>
        public static bool IsSendScreen2
        {
            get { return isSendScreen2; }
            set
            {
                if (isSendScreen2 == value)
                { return; }
                if (isMultiDisplay)
                {
                    isSendScreen2 = value;

                    if (isSendScreen2)
                    {
                        if (subDisplay == null)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                 subDisplay = new SubDisplay();
                                System.Drawing.Rectangle workingRect = SubMonitor.WorkingArea;

                                subDisplay.Top = workingRect.Top;
                                subDisplay.Left = workingRect.Left;
                                subDisplay.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                                // Unlike the screen 1 path, this one makes the main window the
                                // owner of the new window.
                                subDisplay.Owner = MainWindow.myMainWindows;
                                subDisplay.Show();
                            }));
                        }
                        if (isSendScreen1)
                        {
                            subDisplay.IsTwoScreen = true; ;
                        }
                    }
                    else
                    {
                        if (!isSendScreen1 && subDisplay != null)
                        {
                            MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                subDisplay.Close();
                                subDisplay = null;
                            }));
                        }
                        else
                        {
                            subDisplay.IsTwoScreen = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When true, SendImageToSubdisplay passes a null image along with the title, so the screen
        /// is blanked instead of updated.
        /// </summary>
        public static bool BlockRefresh = false;
        /// <summary>
        /// セカンドディスプレイにスクリーン１に画像を送る
        /// </summary>
        /// <param name="numScreen">スクリーン１か２か</param>
        /// <param name="image">送る画像</param>
        /// <param name="title">送る画像のスクリーン名</param>
        public static void SendImageToSubdisplay(byte numScreen, ImageSource image, string title)
        {
            // A null image returns without touching the window, so this method never clears a
            // screen; ClearImage does that.
            if (image == null)
                return;
            // A numScreen value other than 1 or 2 is ignored.
            if (numScreen == 1)
            {
                if (BlockRefresh)
                {
                    subDisplay.SetImage1(null, title);
                }
                else
                {
                    subDisplay.SetImage1(image, title);
                }
            }
            else if(numScreen == 2)
            {
                if (BlockRefresh)
                {
                    subDisplay.SetImage2(null, title);
                }
                else
                {
                    subDisplay.SetImage2(image, title);
                }
            }
        }
        /// <summary>
        /// セカンドディスプレイのガイドにテキストを送る
        /// </summary>
        /// <param name="text">ガイドに送りたいテキスト</param>
        public static void SetGuideText(string text)
        {
            if (subDisplay != null)
            {
                subDisplay.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    subDisplay.SetGuideInfo(text);
                }));
            }
        }
        /// <summary>
        /// セカンドディスプレイのログにテキストを送る
        /// </summary>
        /// <param name="message">ログに送りたいテキスト</param>
        public static void SetMessageText(string message)
        {
            if (subDisplay != null)
            {
                subDisplay.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Splits at the last newline: "A\nB\nC" gives the main part "A\nB" and the sub
                    // part "C"; TrimStart with an empty array strips leading whitespace from the
                    // sub part.
                    int num = message.LastIndexOf("\n");
                    // With no newline, or a newline as the last character (for "Done\n" num is 4
                    // and 5 > 5 fails), the whole message goes out as main text with no sub text.
                    if (num >= 0 && message.Length > num + 1)
                    {
                        string mainMessage = message.Substring(0, num);
                        string subMessage = message.Substring(num + 1, message.Length - (num + 1)).TrimStart(new char[] { });
                        subDisplay.SetMessage1(mainMessage, subMessage);
                    }
                    else
                    {
                        subDisplay.SetMessage1(message, null);
                    }
                }));
            }
        }
        /// <summary>
        /// セカンドディスプレイのログを削除する
        /// </summary>
        public static void ClearMessageText()
        {
            if (subDisplay != null)
            {
                subDisplay.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    subDisplay.ClearMessage1();
                }));
            }
        }
        /// <summary>
        /// セカンドディスプレイの指定したスクリーンの画像を消す
        /// </summary>
        public static void ClearImage(int numScreen)
        {
            if (subDisplay != null)
            {
                subDisplay.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // Any value other than 1 clears screen 2, and the stored WorkSpace image is
                    // dropped together with the displayed one.
                    if (numScreen == 1)
                    {
                        WorkSpace.image_SubScreen1 = null;
                        subDisplay.SetImage1(null, null);
                    }
                    else
                    {
                        WorkSpace.image_SubScreen2 = null;
                        subDisplay.SetImage2(null, null);
                    }
                }));
            }
        }

    }
}
