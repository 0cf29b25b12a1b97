using System;
using System.Collections.Generic;
using System.Windows;

namespace DRABEVEL
{
    /// <summary>
    /// Collects the texts a view shows in one frame (coordinates, angles, distances). Flush ends
    /// the frame: when CopyToclipBoard was set, the collected texts go to the clipboard.
    /// </summary>
    public class _2DTextDisplay_ClipBoardManage
    {
        private readonly List<string> texts = new List<string>();
        private readonly object textsLock = new object();

        public bool CopyToclipBoard { get; set; } = false;

        public void Add(string text)
        {
            lock (textsLock)
            {
                texts.Add(text);
            }
        }

        public void Flush()
        {
            string all;
            lock (textsLock)
            {
                all = string.Join(Environment.NewLine, texts);
                texts.Clear();
            }
            if (!CopyToclipBoard)
            {
                return;
            }
            CopyToclipBoard = false;
            try
            {
                // The clipboard needs the UI thread; Flush may run on the drawing thread.
                Application.Current.Dispatcher.Invoke(new Action(() => Clipboard.SetText(all)));
            }
            catch (Exception e)
            {
                LogOut.WriteLine(e.Message + Environment.NewLine + e.StackTrace, LogOut.LogLevel.Debug);
            }
        }
    }
}
