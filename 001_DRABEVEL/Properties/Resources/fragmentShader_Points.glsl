#version 330
in vec4 fColor;
out vec4 outColor;
void main()
{
    outColor = fColor;
}
