using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DRABEVEL
{
    /// <summary>
    /// Prints the frames marked on one player ("Print frame marks" of the file menu): the player
    /// goes to the first marked frame and the usual print window opens for it; when that window
    /// closes, the next marked frame follows, in frame order. With no marks it prints the current
    /// frame like PrintDialog.
    /// </summary>
    public class PrintDialog_FrameMark : PrintDialog
    {
        private readonly byte numFileSide;
        private readonly List<long> frameMarks;
        private readonly int markIndex;

        public PrintDialog_FrameMark(byte numFileSide) : this(numFileSide, GetFrameMarks(numFileSide), 0)
        {
        }

        // The player goes to the mark before the base constructor reads its frame information.
        private PrintDialog_FrameMark(byte numFileSide, List<long> frameMarks, int markIndex) : base(GoToMark(numFileSide, frameMarks, markIndex))
        {
            this.numFileSide = numFileSide;
            this.frameMarks = frameMarks;
            this.markIndex = markIndex;
            this.Closed += PrintDialog_FrameMark_Closed;
        }

        private static byte GoToMark(byte numFileSide, List<long> frameMarks, int markIndex)
        {
            if (markIndex < frameMarks.Count)
            {
                // Paused first, as the print window pauses a running player, so that it stays on the
                // mark; GoToFrame only asks the player thread, so wait (running the UI thread's work)
                // until the player reports the mark or the take is closed, at most 30 s as the print
                // window's own wait for its images (a Theora take decodes a block that is not
                // buffered first; a frame that cannot be read is never reported).
                WorkSapace_PlayerControl player = GetPlayer(numFileSide);
                if (!player.pause)
                {
                    player.Button_Click(null, null);
                }
                player.GoToFrame(frameMarks[markIndex]);
                Stopwatch waited = Stopwatch.StartNew();
                while (waited.Elapsed < TimeSpan.FromSeconds(30) && player.IsVideoCharged && player.NumFrame != frameMarks[markIndex])
                {
                    Thread.Sleep(10);
                    player.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                }
            }
            return numFileSide;
        }

        private static WorkSapace_PlayerControl GetPlayer(byte numFileSide)
        {
            return numFileSide == 1 ? WorkSpace.workSpace_playerControl1 : WorkSpace.workSpace_playerControl2;
        }

        private static List<long> GetFrameMarks(byte numFileSide)
        {
            WorkSapace_PlayerControl player = GetPlayer(numFileSide);
            List<long> marks = player == null ? new List<long>() : player.FrameMark_GetList();
            marks.Sort();
            return marks;
        }

        private void PrintDialog_FrameMark_Closed(object sender, EventArgs e)
        {
            if (markIndex + 1 < frameMarks.Count)
            {
                PrintDialog_FrameMark next = new PrintDialog_FrameMark(numFileSide, frameMarks, markIndex + 1);
                next.Height = this.Height;
                next.Width = this.Width;
                next.Top = this.Top;
                next.Left = this.Left;
                next.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                next.Owner = this.Owner;
                next.ShowDialog();
            }
        }
    }
}
