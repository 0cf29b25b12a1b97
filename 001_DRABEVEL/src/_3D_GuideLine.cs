using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace DRABEVEL
{
    /// <summary>
    /// Draws semi-transparent reference grids on one of the three axis planes through a given
    /// centre point.
    /// </summary>
    class _3D_GuideLine
    {
        /// <summary>
        /// Draws a XY Plane
        /// </summary>
        /// <param name="center_position">The center coords of plane (x,y,z)</param>
        /// <param name="inter_distance">The distance between two adjacent lines of plane (centimeter)</param>
        /// <param name="num_lines">The number of lines</param>
        /// <param name="width_line">The width of plane's lines</param>
        /// <param name="alpha_line">The alpha value of plane's lines [0 : 1]</param>
        /// <param name="colorR_line">The R value of plane's lines</param>
        /// <param name="colorG_line">The G value of plane's lines</param>
        /// <param name="colorB_line">The B value of plane's lines</param>
        public static void DrawXY(
            OpenTK.Vector3 center_position,
            int inter_distance = 100,
            int num_lines = 21,
            float width_line = 2.0f,
            float alpha_line = 0.5f,
            byte colorR_line = 255,
            byte colorG_line = 255,
            byte colorB_line = 255
            )
        {
            // The line count is forced to be odd and at least 1 so that one line passes exactly
            // through the centre, e.g. 4 becomes 5.
            if (num_lines < 1) num_lines = 1;

            if (num_lines % 2 == 0) num_lines++;

            // Paired with PopMatrix at the end so the matrix stack stays balanced for the caller.
            GL.PushMatrix();

            GL.Enable(EnableCap.Blend);
            // Blending is enabled so that alpha_line makes the grid translucent; it is disabled
            // again after drawing.
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            // Spacing in scene units is inter_distance / 100, e.g. 100 gives 1.0 and 50 gives 0.5.
            float scale_lines = (float)inter_distance / 100.0f;

            GL.Color4(colorR_line, colorG_line, colorB_line, alpha_line);         
            GL.LineWidth(width_line);

            GL.Begin(PrimitiveType.Lines);

            // Full side length, e.g. 21 lines at spacing 1.0 give 20 units.
            float X_length = (1.0f * scale_lines) * (num_lines - 1);
            float Y_length = (1.0f * scale_lines) * (num_lines - 1);

            // The grid starts num_lines / 2 steps below the centre, e.g. 21 lines start 10 steps
            // back, so the grid spans centre ±10.
            float start_X = center_position.X - ((1.0f * scale_lines) * (int)(num_lines / 2));
            float start_Y = center_position.Y - ((1.0f * scale_lines) * (int)(num_lines / 2));

            float X_pos = start_X;
            float Y_pos = start_Y;
            // Each pass emits two vertex pairs under PrimitiveType.Lines: one line along each axis
            // of the plane, at the same offset.
            for (int i = 0; i < num_lines; i++)
            {
                //dọc
                GL.Vertex3(X_pos, start_Y + Y_length, center_position.Z);
                GL.Vertex3(X_pos, start_Y, center_position.Z);

                //ngang
                GL.Vertex3(start_X, Y_pos, center_position.Z);
                GL.Vertex3(start_X + X_length, Y_pos, center_position.Z);


                X_pos += scale_lines;
                Y_pos += scale_lines;
            }
            GL.End();
            GL.Disable(EnableCap.Blend);
            // The line width is restored to 1 so later drawing is not affected by width_line.
            GL.LineWidth(1.0f);
            GL.PopMatrix();
        }


        /// <summary>
        /// Draws a YZ Plane
        /// </summary>
        /// <param name="center_position">The center coords of plane (x,y,z)</param>
        /// <param name="inter_distance">The distance between two adjacent lines of plane (centimeter)</param>
        /// <param name="num_lines">The number of lines</param>
        /// <param name="width_line">The width of plane's lines</param>
        /// <param name="alpha_line">The alpha value of plane's lines [0 : 1]</param>
        /// <param name="colorR_line">The R value of plane's lines</param>
        /// <param name="colorG_line">The G value of plane's lines</param>
        /// <param name="colorB_line">The B value of plane's lines</param>
        public static void DrawYZ(
            OpenTK.Vector3 center_position,
            int inter_distance = 100,
            int num_lines = 21,
            float width_line = 2.0f,
            float alpha_line = 0.5f,
            byte colorR_line = 0,
            byte colorG_line = 0,
            byte colorB_line = 255
            )
        {
            // The same odd count of at least 1 keeps a centre line; this plane lies at constant X.
            if (num_lines < 1) num_lines = 1;

            if (num_lines % 2 == 0) num_lines++;

            GL.PushMatrix();

            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            float scale_lines = (float)inter_distance / 100.0f;

            GL.Color4(colorR_line, colorG_line, colorB_line, alpha_line);

            GL.LineWidth(width_line);

            GL.Begin(PrimitiveType.Lines);


            // Spans on Z and Y are equal, so the grid is square: (num_lines - 1) × spacing.
            float Z_length = (1.0f * scale_lines) * (num_lines - 1);
            float Y_length = (1.0f * scale_lines) * (num_lines - 1);

            float start_Z = center_position.Z - ((1.0f * scale_lines) * (int)(num_lines / 2));
            float start_Y = center_position.Y - ((1.0f * scale_lines) * (int)(num_lines / 2));

            float Z_pos = start_Z;
            float Y_pos = start_Y;
            for (int i = 0; i < num_lines; i++)
            {
                //dọc
                GL.Vertex3(center_position.X, start_Y + Y_length, Z_pos);
                GL.Vertex3(center_position.X, start_Y, Z_pos);

                //ngang
                GL.Vertex3(center_position.X, Y_pos, start_Z);
                GL.Vertex3(center_position.X, Y_pos, start_Z + Z_length);


                Z_pos += scale_lines;
                Y_pos += scale_lines;
            }
            GL.End();
            GL.Disable(EnableCap.Blend);
            GL.LineWidth(1.0f);
            GL.PopMatrix();
        }



        /// <summary>
        /// Draws a ZX Plane
        /// </summary>
        /// <param name="center_position">The center coords of plane (x,y,z)</param>
        /// <param name="inter_distance">The distance between two adjacent lines of plane (centimeter)</param>
        /// <param name="num_lines">The number of lines</param>
        /// <param name="width_line">The width of plane's lines</param>
        /// <param name="alpha_line">The alpha value of plane's lines [0 : 1]</param>
        /// <param name="colorR_line">The R value of plane's lines</param>
        /// <param name="colorG_line">The G value of plane's lines</param>
        /// <param name="colorB_line">The B value of plane's lines</param>
        public static void DrawXZ(
            OpenTK.Vector3 center_position,
            int inter_distance = 100,
            int num_lines = 21,
            float width_line = 2.0f,
            float alpha_line = 0.5f,
            byte colorR_line = 255,
            byte colorG_line = 0,
            byte colorB_line = 0
            )
        {
            // The same odd count of at least 1 keeps a centre line; this plane lies at constant Y.
            if (num_lines < 1) num_lines = 1;

            if (num_lines % 2 == 0) num_lines++;

            GL.PushMatrix();

            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

            float scale_lines = (float)inter_distance / 100.0f;

            GL.Color4(colorR_line, colorG_line, colorB_line, alpha_line);

            GL.LineWidth(width_line);

            GL.Begin(PrimitiveType.Lines);


            float Z_length = (1.0f * scale_lines) * (num_lines - 1);
            float X_length = (1.0f * scale_lines) * (num_lines - 1);

            float start_Z = center_position.Z - ((1.0f * scale_lines) * (int)(num_lines / 2));
            float start_X = center_position.X - ((1.0f * scale_lines) * (int)(num_lines / 2));

            float Z_pos = start_Z;
            float X_pos = start_X;
            for (int i = 0; i < num_lines; i++)
            {
                //ngang
                GL.Vertex3(start_X + X_length, center_position.Y, Z_pos);
                GL.Vertex3(start_X, center_position.Y, Z_pos);

                //dọc
                GL.Vertex3(X_pos, center_position.Y, start_Z);
                GL.Vertex3(X_pos, center_position.Y, start_Z + Z_length);



                Z_pos += scale_lines;
                X_pos += scale_lines;
            }
            GL.End();
            GL.Disable(EnableCap.Blend);
            GL.LineWidth(1.0f);
            GL.PopMatrix();
        }
    }
}
