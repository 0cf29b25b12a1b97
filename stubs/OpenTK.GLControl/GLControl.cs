// Stand-in for OpenTK's WinForms GLControl (assembly OpenTK.GLControl), the control the 3D views render
// into. It is a renderer: this stand-in is a plain UserControl that makes no GL context; its Context only
// records whether it was made current, and SwapBuffers has nothing to present.
using System;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        readonly NoGraphicsContext context = new NoGraphicsContext();

        public GLControl()
        {
        }

        public IGraphicsContext Context => context;

        public void MakeCurrent() => context.MakeCurrentOnThisThread();

        public void SwapBuffers() => context.SwapBuffers();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                context.Dispose();
            base.Dispose(disposing);
        }

        sealed class NoGraphicsContext : IGraphicsContext
        {
            [ThreadStatic] static NoGraphicsContext current;

            public bool IsCurrent => current == this;
            public bool IsDisposed { get; private set; }
            public bool VSync { get; set; }
            public int SwapInterval { get; set; }
            public GraphicsMode GraphicsMode => null; // no context, no pixel format
            public bool ErrorChecking { get; set; }

            // Making it current with no window releases the thread's context, as a real context does.
            public void MakeCurrent(IWindowInfo window) => current = window == null ? null : this;
            internal void MakeCurrentOnThisThread() => current = this;
            public void SwapBuffers() { }
            public void Update(IWindowInfo window) { }
            public void LoadAll() { }
            public void Dispose()
            {
                if (IsCurrent)
                    current = null;
                IsDisposed = true;
            }
        }
    }
}
