/*
 * Draws two independent buffer sets with OpenGL, each a vertex array object holding position,
 * color and index buffers, through either a triangle program with a geometry stage or a point
 * program. InitShader must run first on a current GL context; it compiles and links both programs
 * from embedded resources and creates and configures the buffers. Callers then fill a set with the
 * Update methods, push matrices with SettMatrix, and draw with Render or Render2. The polygonModo
 * flag picks the program at each step. The update methods set the draw counts that the render
 * methods read, so the last update decides how many elements are drawn.
 */
using System;
using System.Text;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using DRABEVEL.Properties;
using OpenTK;

namespace DRABEVEL.Shader
{
    public class Helper
    {
        /// <summary>
        /// First buffer set, drawn by Render. vbo[0] holds positions as 3 floats per vertex, vbo[1]
        /// holds colors as 4 floats per vertex, and vbo[2] holds the uint indices; CreateBuffer
        /// generates all three.
        /// </summary>
        uint vao;
        uint[] vbo;

        /// <summary>
        /// Second buffer set with the same layout, filled by the methods ending in 2 and drawn by
        /// Render2.
        /// </summary>
        uint vao2;
        uint[] vbo2;

        /// <summary>
        /// Program ids stay 0 until InitShader creates them; SettMatrix and SetAttributes test for
        /// a value above 0 to skip a program that does not exist yet.
        /// </summary>
        int shaderProgram, shaderProgramPoint;

        /// <summary>
        /// nIndices is the count for the first buffer set, drawn by Render, and nIndices2 the count
        /// for the second buffer set, drawn by Render2.
        /// </summary>
        int nIndices;
        int nIndices2;

        /// <summary>
        /// Every later method uses the program, vertex array and buffer ids created here, so this
        /// must run once, with a current GL context, before anything else.
        /// </summary>
        public void InitShader()
        {
            shaderProgram = GL.CreateProgram();
            int vertexShader = CreateShader(Resources.vertexShader, ShaderType.VertexShader);
            GL.AttachShader(shaderProgram, vertexShader);

            int geometryShader = CreateShader(Resources.geometryShader, ShaderType.GeometryShader);
            GL.AttachShader(shaderProgram, geometryShader);

            int fragmentShader = CreateShader(Resources.fragmentShader, ShaderType.FragmentShader);
            GL.AttachShader(shaderProgram, fragmentShader);

            // The triangle program chains vertex, geometry and fragment stages. The point program
            // below has no geometry stage, so its vertices go straight from the vertex shader to
            // rasterization.
            GL.LinkProgram(shaderProgram);
            GL.UseProgram(shaderProgram);

            // Resetting the first set's count means a Render before any update draws nothing.
            nIndices = 0;
            CreateBuffer();

            // Attribute layout belongs to the vertex array objects rather than to a program, so
            // the layout set here also serves the point program.
            SetAttributes();
            GL.UseProgram(0);


            shaderProgramPoint = GL.CreateProgram();
            int vertexShader2 = CreateShader(Resources.vertexShader_Points , ShaderType.VertexShader);
            GL.AttachShader(shaderProgramPoint, vertexShader2);

            int fragmentShader2 = CreateShader(Resources.fragmentShader_Points , ShaderType.FragmentShader);
            GL.AttachShader(shaderProgramPoint, fragmentShader2);

            GL.LinkProgram(shaderProgramPoint);
            GL.UseProgram(shaderProgramPoint);
            GL.UseProgram(0);
        }

        /// <summary>
        /// Decodes the embedded bytes as ASCII text, compiles them and returns the shader id. The
        /// info log is printed to the console, so compile errors and warnings appear there, and the
        /// id is returned whatever the compile status is.
        /// </summary>
        int CreateShader(byte[] content, ShaderType type)
        {
            string source = Encoding.ASCII.GetString(content);
            int shader = GL.CreateShader(type);
            GL.ShaderSource(shader, source);
            GL.CompileShader(shader);

            int isCompiled, maxLength;
            GL.GetShader(shader, ShaderParameter.CompileStatus, out isCompiled);
            GL.GetShader(shader, ShaderParameter.InfoLogLength, out maxLength);

            Console.WriteLine(GL.GetShaderInfoLog(shader));
            if (maxLength > 1)
            {
                var points = GL.GetShaderInfoLog(shader);
            }

            
            return shader;
        }

        /// <summary>
        /// Uploads both matrices only to the program chosen by the static
        /// MainWindow.pointCloudGpuPolygonModo flag. A program must be in use for UniformMatrix4 to
        /// reach it, hence the bind around each pair; the values stay in the program after
        /// UseProgram(0), so a later Render uses them. A name that is not an active uniform gets
        /// location -1, and OpenGL ignores that upload.
        /// </summary>
        public void SettMatrix(Matrix4 projectionMatrix ,Matrix4 modelMatrix)
        {
            if (shaderProgram > 0 && MainWindow.pointCloudGpuPolygonModo)
            {
                GL.UseProgram(shaderProgram);
                GL.UniformMatrix4(GL.GetUniformLocation(shaderProgram, "modelViewMatrix"), false, ref modelMatrix);
                GL.UniformMatrix4(GL.GetUniformLocation(shaderProgram, "projMatrix"), false, ref projectionMatrix );
                GL.UseProgram(0);
            }

            if (shaderProgramPoint > 0 && !MainWindow.pointCloudGpuPolygonModo)
            {
                GL.UseProgram(shaderProgramPoint );
                GL.UniformMatrix4(GL.GetUniformLocation(shaderProgramPoint, "modelViewMatrix"), false, ref modelMatrix);
                GL.UniformMatrix4(GL.GetUniformLocation(shaderProgramPoint, "projMatrix"), false, ref projectionMatrix);
                GL.UseProgram(0);
            }
        }

        /// <summary>
        /// Generates two vertex array objects and three buffers for each; the buffers have no
        /// storage until an Update method fills them.
        /// </summary>
        public void CreateBuffer()
        {
            vao = (uint)GL.GenVertexArray();
            vao2 = (uint)GL.GenVertexArray();
            vbo = new uint[3];
            vbo2 = new uint[3];
            GL.GenBuffers(3, vbo);
            GL.GenBuffers(3, vbo2);

            GL.BindVertexArray(vao);
            GL.BindVertexArray(vao2);
        }

        /// <summary>
        /// In each vertex array, points attribute 0 at the position buffer (3 floats, tightly
        /// packed because the stride is 0) and attribute 1 at the color buffer (4 floats). This
        /// state is recorded in whichever vertex array object is bound, so each group must start
        /// with BindVertexArray.
        /// </summary>
        void SetAttributes()
        {
            if (shaderProgram > 0)
            {
                GL.UseProgram(shaderProgram);

                GL.BindVertexArray(vao);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[0]);
                GL.EnableVertexAttribArray(0);
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[1]);
                GL.EnableVertexAttribArray(1);
                GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, 0, 0);

                GL.BindVertexArray(vao2);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[0]);
                GL.EnableVertexAttribArray(0);
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[1]);
                GL.EnableVertexAttribArray(1);
                GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, 0, 0);
            }

            // Repeats the same layout; it only takes effect if the point program already exists
            // when this runs.
            if (shaderProgramPoint > 0)
            {
                GL.UseProgram(shaderProgramPoint );

                GL.BindVertexArray(vao);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[0]);
                GL.EnableVertexAttribArray(0);
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[1]);
                GL.EnableVertexAttribArray(1);
                GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, 0, 0);


                GL.BindVertexArray(vao2);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[0]);
                GL.EnableVertexAttribArray(0);
                GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[1]);
                GL.EnableVertexAttribArray(1);
                GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, 0, 0);
            }
        }

        public int IndexBufferHeight { get; set; }
        public int IndexBufferWidth { get; set; }
        public int IndexBufferHeight2 { get; set; }
        public int IndexBufferWidth2 { get; set; }

        /// <summary>
        /// Replaces the first set's indices and sets its triangle draw count to their number. For
        /// example, 2 triangles give 6 indices, a count of 6 and 24 bytes uploaded.
        /// </summary>
        public void UpdateIndexBuffer(uint[] indices , bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else 
            {
                GL.UseProgram(shaderProgramPoint);
            }

            nIndices = indices.Length;
            // The element array binding is stored in the bound vertex array object, so binding vao
            // first attaches vbo[2] to it. DrawElements in Render then reads indices from offset
            // zero of that buffer.
            GL.BindVertexArray(vao);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, vbo[2]);

            GL.BufferData(BufferTarget.ElementArrayBuffer,
                             (IntPtr)(indices.Length * 4), //sizeof(uint) = 4
                            indices,
                             BufferUsageHint.DynamicDraw);

            // Unbinding the vertex array keeps later element array binds made elsewhere from
            // replacing this set's index buffer.
            GL.BindVertexArray(0);
            GL.UseProgram(0);
        }
        /// <summary>
        /// Replaces the first set's colors at 4 floats per vertex to match attribute 1. For
        /// example, 10 vertices need 40 floats, which is 160 bytes. No draw count changes here.
        /// </summary>
        public void UpdateColorBuffer(float[] colors , bool polygonModo = true)
        {

            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
            }

            GL.BindVertexArray(vao);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[1]);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(colors.Length * 4), //sizeof(float) = 4
                colors,
                BufferUsageHint.DynamicDraw);

            GL.BindVertexArray(0);

            GL.UseProgram(0);
        }
        /// <summary>
        /// Replaces the first set's positions at 3 floats per vertex. In point mode it also sets
        /// the draw count to the vertex count, so 30 floats give 10 points; in polygon mode the
        /// count is left to UpdateIndexBuffer.
        /// </summary>
        public void UpdateVertexBuffer(float[] points , bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
                // nIndices is shared with UpdateIndexBuffer, so whichever of the two runs last
                // sets what Render draws.
                nIndices = points.Length / 3;
            }

            GL.BindVertexArray(vao);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo[0]);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(points.Length * 4), //sizeof(float) = 4
                points,
                BufferUsageHint.DynamicDraw);

            GL.BindVertexArray(0);

            GL.UseProgram(0);
        }

        /// <summary>
        /// Mirrors UpdateIndexBuffer for the second set, attaching vbo2[2] to vao2 while it is
        /// bound.
        /// </summary>
        public void UpdateIndexBuffer2(uint[] indices, bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
            }

            // This stores the count of the second buffer set only.
            nIndices2 = indices.Length;
            GL.BindVertexArray(vao2);

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, vbo2[2]);

            GL.BufferData(BufferTarget.ElementArrayBuffer,
                             (IntPtr)(indices.Length * 4), //sizeof(uint) = 4
                            indices,
                             BufferUsageHint.DynamicDraw);

            GL.BindVertexArray(0);
            GL.UseProgram(0);
        }
        /// <summary>
        /// Mirrors UpdateColorBuffer for the second set, writing vbo2[1].
        /// </summary>
        public void UpdateColorBuffer2(float[] colors, bool polygonModo = true)
        {

            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
            }

            GL.BindVertexArray(vao2);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[1]);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(colors.Length * 4), //sizeof(float) = 4
                colors,
                BufferUsageHint.DynamicDraw);

            GL.BindVertexArray(0);

            GL.UseProgram(0);
        }
        /// <summary>
        /// Mirrors UpdateVertexBuffer for the second set, writing vbo2[0]; in point mode, 30 floats
        /// give Render2 a count of 10 points.
        /// </summary>
        public void UpdateVertexBuffer2(float[] points, bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
                // This stores the vertex count of the second set.
                nIndices2 = points.Length / 3;
            }

            GL.BindVertexArray(vao2);

            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo2[0]);
            GL.BufferData(BufferTarget.ArrayBuffer,
                (IntPtr)(points.Length * 4), //sizeof(float) = 4
                points,
                BufferUsageHint.DynamicDraw);

            GL.BindVertexArray(0);

            GL.UseProgram(0);
        }
        

        /// <summary>
        /// Draws the first set. In polygon mode it draws indexed triangles from nIndices indices;
        /// in point mode it draws nIndices unindexed points starting at vertex 0. The count means
        /// indices in one mode and vertices in the other, so it fits only when the last update used
        /// the same mode.
        /// </summary>
        public void Render(bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
                GL.BindVertexArray(vao);
                // Forces filled triangles on both faces, so a wireframe or point polygon mode set
                // elsewhere does not carry into this draw.
                GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                GL.DrawElements(PrimitiveType.Triangles, nIndices,
                       DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.UseProgram(0);

            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
                GL.BindVertexArray(vao);
                // Lets the point vertex shader set each point's size through gl_PointSize instead
                // of the fixed GL point size.
                GL.Enable(EnableCap.ProgramPointSize);
                GL.DrawArrays(PrimitiveType.Points, 0, nIndices);
                GL.UseProgram(0);
            }
        }

        /// <summary>
        /// Mirrors Render for the second set, drawing through vao2 with the count in nIndices2.
        /// </summary>
        public void Render2(bool polygonModo = true)
        {
            if (polygonModo)
            {
                GL.UseProgram(shaderProgram);
                GL.BindVertexArray(vao2);
                GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                // The count comes from the index or vertex update of the second buffer set that ran
                // last.
                GL.DrawElements(PrimitiveType.Triangles, nIndices2,
                       DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.UseProgram(0);

            }
            else
            {
                GL.UseProgram(shaderProgramPoint);
                GL.BindVertexArray(vao2);
                GL.Enable(EnableCap.ProgramPointSize);
                GL.DrawArrays(PrimitiveType.Points, 0, nIndices2);
                GL.UseProgram(0);
            }
        }
    }
}
