/*
 * Opens and closes the conversion progress window and turns its closing into the
 * sendConverterFinish event. Start shows the window centred on screen, with its bar range taken
 * from BodyFile.converterMaxFrame, and hooks Closed to clear Popup and raise the event; Stop
 * closes the window if one is open.
 */
using System;
using System.Windows;
using System.Windows.Threading;


namespace DRABEVEL
{
    public class VideoConvertProgressHandler
    {
        VideoConvertProgress Popup;

        //　ハンドル用デリゲート
        public delegate void ConverterFinish();
        /// <summary>
        /// メッセージハンドラ
        /// </summary>
        public event ConverterFinish sendConverterFinish;

        /// <summary>
        /// Wait表示
        /// </summary>
        public void Start()
        {
            try
            {
                Popup = new VideoConvertProgress(BodyFile.converterMaxFrame);
                Popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Popup.Show();

                // Closed fires whether the window closes itself from its polling loop or is closed
                // by Stop, so listeners hear of the finish in both cases.
                Popup.Closed += (lsender, le) =>
                {
                    Popup = null;
                    if (sendConverterFinish != null)
                    {
                        sendConverterFinish();
                    }
                };
            }
            catch (Exception e)
            {
                // A failure to create or show the window is only logged at Debug level, so the
                // caller gets no exception.
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Wait非表示
        /// </summary>
        public void Stop()
        {
            if (Popup != null)
            {
                // The local copy is needed because the Closed handler sets Popup to null; the
                // queued BeginInvoke still closes the window that was open here.
                VideoConvertProgress popup = Popup;
                popup.Dispatcher.BeginInvoke(new Action(() =>
                {
                    popup.Close();
                }));

                if (!Comment.IsOpen)
                {
                    MainWindow.myMainWindows.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MainWindow.myMainWindows.Activate();
                        MainWindow.myMainWindows.Focus();

                    }));
                }
            }
        }
    }
}
