// Stand-in for OpenTK's WinForms GLControl (assembly OpenTK.GLControl), the control the 3D views render
// into. When its window handle is made, it makes an OpenTK GraphicsContext on that handle (Windows only,
// OpenTK's native backend), makes it current and loads the GL entry points. Where no context can be
// made, Load and Paint are not raised, so no GL call is made without one.
using System;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        IGraphicsContext context;
        IWindowInfo window;

        public GLControl()
        {
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public IGraphicsContext Context => context;

        public void MakeCurrent() => context?.MakeCurrent(window);

        public void SwapBuffers() => context?.SwapBuffers();

        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                if (Configuration.RunningOnWindows)
                {
                    Toolkit.Init(new ToolkitOptions { Backend = PlatformBackend.PreferNative });
                    window = Utilities.CreateWindowsWindowInfo(Handle);
                    context = new GraphicsContext(GraphicsMode.Default, window);
                    context.MakeCurrent(window);
                    context.LoadAll();
                }
            }
            catch (Exception)
            {
                ReleaseContext();
            }
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            ReleaseContext();
            base.OnHandleDestroyed(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (context != null)
                base.OnLoad(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (context != null)
                base.OnPaint(e);
        }

        void ReleaseContext()
        {
            context?.Dispose();
            window?.Dispose();
            context = null;
            window = null;
        }
    }
}
