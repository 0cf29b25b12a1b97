using System;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL
{
    /// <summary>
    /// The direction pad drawn over a 3D view (a square of 3x3 cells at x, y of the view):
    /// the edge cells pan the camera while held, the centre resets it to the selected view
    /// (each press steps FRONT, RIGHT, BACK, LEFT, TOP, BOTTOM), the top-right corner switches
    /// the up-down camera. Camera_Selected follows the view angles (UpdateCameraFromAngle).
    /// </summary>
    public class HudDirectionControl
    {
        public enum Camera { UNDEFINED, FRONT, BACK, LEFT, RIGHT, TOP, BOTTOM }
        public enum Interaction { NONE, UP, DOWM, LEFT, RIGHT, UP_DOWN, RESET }

        /// <summary>Hides every pad (nothing drawn, no click taken).</summary>
        public static bool IsHide = false;

        private readonly ushort x, y, size;
        private int resolution_w, resolution_h;
        private int displayList = 0;

        public Interaction State { get; private set; } = Interaction.NONE;
        public Camera Camera_Selected { get; private set; } = Camera.FRONT;
        public bool MoveUpDown_flag { get; private set; } = false;

        public HudDirectionControl(ushort x, ushort y, ushort size, int resolution_w, int resolution_h)
        {
            this.x = x;
            this.y = y;
            this.size = Math.Max((ushort)3, size);
            this.resolution_w = resolution_w;
            this.resolution_h = resolution_h;
        }

        public void stateReset()
        {
            State = Interaction.NONE;
        }

        public void forceResetState()
        {
            State = Interaction.NONE;
            MoveUpDown_flag = false;
        }

        /// <summary>The camera preset that the angles show (the mirror view swaps left and right).</summary>
        public void UpdateCameraFromAngle(ushort angleX, ushort angleY, bool kagami)
        {
            if (State == Interaction.RESET)
            {
                return;     // the preset chosen on the pad is applied first
            }
            if (angleY == 270) { Camera_Selected = Camera.TOP; return; }
            if (angleY == 90) { Camera_Selected = Camera.BOTTOM; return; }
            if (angleY != 0) { Camera_Selected = Camera.UNDEFINED; return; }
            switch (angleX)
            {
                case 0: Camera_Selected = Camera.FRONT; break;
                case 180: Camera_Selected = Camera.BACK; break;
                case 90: Camera_Selected = kagami ? Camera.LEFT : Camera.RIGHT; break;
                case 270: Camera_Selected = kagami ? Camera.RIGHT : Camera.LEFT; break;
                default: Camera_Selected = Camera.UNDEFINED; break;
            }
        }

        /// <summary>
        /// A press at mouseX, mouseY of a view width x height: sets State and returns the cell
        /// hit (1..9), or 0 when the press is outside the pad.
        /// </summary>
        public int checkInteraction(ushort mouseX, ushort mouseY, int width, int height)
        {
            if (IsHide || width <= 0 || height <= 0)
            {
                return 0;
            }
            resolution_w = width;
            resolution_h = height;
            int cell = size / 3;
            int col = (mouseX - x) / cell;
            int row = (mouseY - y) / cell;
            if (mouseX < x || mouseY < y || col > 2 || row > 2)
            {
                return 0;
            }
            switch (row * 3 + col)
            {
                case 1: State = Interaction.UP; break;
                case 7: State = Interaction.DOWM; break;
                case 3: State = Interaction.LEFT; break;
                case 5: State = Interaction.RIGHT; break;
                case 2:
                    MoveUpDown_flag = !MoveUpDown_flag;
                    State = Interaction.UP_DOWN;
                    break;
                case 4:
                    Camera_Selected = NextCamera(Camera_Selected);
                    State = Interaction.RESET;
                    break;
                default:
                    State = Interaction.NONE;
                    break;
            }
            return row * 3 + col + 1;
        }

        private static Camera NextCamera(Camera camera)
        {
            switch (camera)
            {
                case Camera.FRONT: return Camera.RIGHT;
                case Camera.RIGHT: return Camera.BACK;
                case Camera.BACK: return Camera.LEFT;
                case Camera.LEFT: return Camera.TOP;
                case Camera.TOP: return Camera.BOTTOM;
                default: return Camera.FRONT;
            }
        }

        /// <summary>The pad's arrows are kept in a GL display list, made anew with each GL context.</summary>
        public void LoadTextures()
        {
            DeleteTexture();
            float c = size / 3f;
            displayList = GL.GenLists(1);
            GL.NewList(displayList, ListMode.Compile);
            GL.Begin(PrimitiveType.Triangles);
            // up, down, left, right arrows in their cells
            GL.Vertex2(1.5f * c, 0.2f * c); GL.Vertex2(1.2f * c, 0.8f * c); GL.Vertex2(1.8f * c, 0.8f * c);
            GL.Vertex2(1.5f * c, 2.8f * c); GL.Vertex2(1.2f * c, 2.2f * c); GL.Vertex2(1.8f * c, 2.2f * c);
            GL.Vertex2(0.2f * c, 1.5f * c); GL.Vertex2(0.8f * c, 1.2f * c); GL.Vertex2(0.8f * c, 1.8f * c);
            GL.Vertex2(2.8f * c, 1.5f * c); GL.Vertex2(2.2f * c, 1.2f * c); GL.Vertex2(2.2f * c, 1.8f * c);
            GL.End();
            GL.EndList();
        }

        public void DeleteTexture()
        {
            if (displayList != 0)
            {
                GL.DeleteLists(displayList, 1);
                displayList = 0;
            }
        }

        /// <summary>
        /// Draws the pad over the view; with guideLines, also numLines guide lines across the
        /// view each way, in the given width, alpha and colour.
        /// </summary>
        public void Draw(bool guideLines, int numLines, float lineWidth, float alpha, byte r, byte g, byte b)
        {
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, resolution_w, resolution_h, 0, -1, 1);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.PushAttrib(AttribMask.EnableBit | AttribMask.LineBit | AttribMask.CurrentBit);
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Lighting);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            if (guideLines && numLines > 0)
            {
                GL.LineWidth(lineWidth);
                GL.Color4(r / 255f, g / 255f, b / 255f, alpha);
                GL.Begin(PrimitiveType.Lines);
                for (int i = 1; i <= numLines; i++)
                {
                    float px = resolution_w * i / (float)(numLines + 1);
                    float py = resolution_h * i / (float)(numLines + 1);
                    GL.Vertex2(px, 0); GL.Vertex2(px, resolution_h);
                    GL.Vertex2(0, py); GL.Vertex2(resolution_w, py);
                }
                GL.End();
            }

            if (!IsHide)
            {
                float c = size / 3f;
                GL.Translate(x, y, 0);
                GL.Color4(0.2f, 0.2f, 0.2f, 0.4f);
                GL.Begin(PrimitiveType.Quads);
                GL.Vertex2(0, 0); GL.Vertex2(size, 0); GL.Vertex2(size, size); GL.Vertex2(0, size);
                GL.End();
                // the centre cell, lit while a preset is being applied
                GL.Color4(1f, 1f, 1f, State == Interaction.RESET ? 0.9f : 0.5f);
                GL.Begin(PrimitiveType.Quads);
                GL.Vertex2(1.2f * c, 1.2f * c); GL.Vertex2(1.8f * c, 1.2f * c); GL.Vertex2(1.8f * c, 1.8f * c); GL.Vertex2(1.2f * c, 1.8f * c);
                GL.End();
                // the up-down switch, lit while on
                GL.Color4(1f, 1f, 1f, MoveUpDown_flag ? 0.9f : 0.3f);
                GL.Begin(PrimitiveType.Quads);
                GL.Vertex2(2.3f * c, 0.3f * c); GL.Vertex2(2.7f * c, 0.3f * c); GL.Vertex2(2.7f * c, 0.7f * c); GL.Vertex2(2.3f * c, 0.7f * c);
                GL.End();
                GL.Color4(1f, 1f, 1f, 0.8f);
                if (displayList == 0)
                {
                    LoadTextures();
                }
                GL.CallList(displayList);
            }

            GL.PopAttrib();
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }
    }
}
