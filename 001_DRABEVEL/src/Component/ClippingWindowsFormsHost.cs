using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DRABEVEL.Component {
    /// <summary>
    /// 호스트된 WinForms 컨트롤의 창 영역을 최상위 ScrollViewer 의 뷰포트에 맞게 잘라낸다.
    /// </summary>
    public class ClippingWindowsFormsHost : System.Windows.Forms.Integration.WindowsFormsHost {
        /// <summary>
        /// Zero-interval timer at Render priority defers the region update to the next dispatcher
        /// pass; each tick stops it, so it fires once per Start.
        /// </summary>
        private readonly DispatcherTimer _updateTimer;
        private Rect _bounds;
        /// <summary>
        /// Stays null until the host is attached to a presentation source; every update path
        /// returns early while it is null.
        /// </summary>
        private PresentationSource _source;

        /// <summary>
        /// 창 영역을 ScrollViewer 뷰포트로 잘라낼지 여부.
        /// true 일 경우 최상위 ScrollViewer 의 뷰포트로, false 일 경우 컨트롤 자신의 크기로
        /// <c>SetWindowRgn</c> 를 호출하여 영역을 설정한다.
        /// </summary>
        public bool ClippingEnable { get; set; } = true;

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetWindowRgn", SetLastError = true)]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
        private static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        public ClippingWindowsFormsHost() {
            // The source is only known once the host joins a visual tree, so it is captured
            // through this handler rather than in the constructor.
            PresentationSource.AddSourceChangedHandler(this, this._sourceChangedEventHandler);
            this._updateTimer = new DispatcherTimer(DispatcherPriority.Render) {
                Interval = TimeSpan.FromMilliseconds(0)
            };

            this._updateTimer.Tick += this._updateTick;
        }

        private void _updateTick(object sender, EventArgs e) {
            // Stopping first makes the tick a one-shot, including when called directly from the
            // position-change path.
            this._updateTimer.Stop();
            if (this._source == null)
                return;
            Rect scrollRect;

            // 위젯 영역 강제수정
            if (ClippingEnable == false || this._getTopScrollViewer() == null) {
                Point pt = this.PointToScreen(new Point(0.0, 0.0));
                Point end = this.PointToScreen(new Point(ActualWidth, ActualHeight));
                int sx = 0, sy = 0;
                // The region is relative to the hosted window; its size comes from PointToScreen
                // in device pixels.
                int ex = (int) (end.X - pt.X), ey = (int) (end.Y - pt.Y);

                SetWindowRgn(Handle, CreateRectRgn(sx, sy, ex, ey), true);
                return;
            }

            scrollRect = this._getScrollRect();
            // The rect comes from PointToScreen and is already in device pixels.
            if (scrollRect.Width > 0 && scrollRect.Height > 0) {
                int sx, sy, ex, ey;
                // Ceiling rounds each edge up, so 10.2 gives 11 and 110.7 gives 111.
                sx = (int) Math.Ceiling(scrollRect.X);
                sy = (int) Math.Ceiling(scrollRect.Y);
                ex = (int) Math.Ceiling(scrollRect.Right);
                ey = (int) Math.Ceiling(scrollRect.Bottom);

                SetWindowRgn(this.Handle, CreateRectRgn(sx, sy, ex, ey), true);
            }
            else {
                // An empty region hides the hosted window entirely when the scroll viewport has no
                // visible area.
                SetWindowRgn(this.Handle, CreateRectRgn(0, 0, 0, 0), true);
            }
        }

        protected override void OnWindowPositionChanged(Rect rcBoundingBox) {
            base.OnWindowPositionChanged(rcBoundingBox);
            this._updateClipping(rcBoundingBox);
        }

        private void _updateClipping(Rect bounds) {
            // Skips the work when the bounds are unchanged or before a source exists, so repeated
            // position notifications with the same box cause no region update.
            if ((this._source == null) || (this._bounds == bounds))
                return;
            this._bounds = bounds;
            this._updateTick(null, null);
        }

        private Rect _getScrollRect() {
            ScrollViewer scrollViewer = this._getTopScrollViewer();
            // Scrolling area rect on screen.
            Point topLeft = scrollViewer.PointToScreen(new Point(0.0, 0.0));
            Point bottomRight = scrollViewer.PointToScreen(new Point(scrollViewer.ViewportWidth, scrollViewer.ViewportHeight));
            Rect result = new Rect(topLeft, bottomRight);

            // ClippingWindowsFormsHost rect on screen. Used for offset.
            Point offsetOrigin = PointToScreen(new Point(0.0, 0.0));

            // The region is relative to the hosted window, so the viewport is moved into the
            // host's own coordinates.
            result.Offset(-offsetOrigin.X, -offsetOrigin.Y);

            return result;
        }

        private ScrollViewer _getTopScrollViewer() {
            DependencyObject parent = this;
            ScrollViewer lastScrollViewer = null;

            // Walks to the root without stopping, so the outermost ScrollViewer wins over any
            // nearer one.
            while ((parent = VisualTreeHelper.GetParent(parent)) != null) {
                if (parent is ScrollViewer scrollViewer) lastScrollViewer = scrollViewer;
            }

            // Null when no ScrollViewer is an ancestor; the update then uses the host's own size.
            return lastScrollViewer;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (disposing) {
                this._updateTimer.Stop();
                PresentationSource.RemoveSourceChangedHandler(this, this._sourceChangedEventHandler);
            }
        }

        private void _sourceChangedEventHandler(object sender, SourceChangedEventArgs e) {
            // A pending update is dropped on source change so it cannot run against the old
            // source.
            this._updateTimer.Stop();
            this._source = e.NewSource;
        }
    }
}
