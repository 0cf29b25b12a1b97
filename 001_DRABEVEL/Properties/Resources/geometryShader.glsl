#version 330
// Passes each triangle of the mesh on with its vertex colours.
layout(triangles) in;
layout(triangle_strip, max_vertices = 3) out;
in vec4 vColor[];
out vec4 fColor;
void main()
{
    for (int i = 0; i < 3; i++)
    {
        fColor = vColor[i];
        gl_Position = gl_in[i].gl_Position;
        EmitVertex();
    }
    EndPrimitive();
}
