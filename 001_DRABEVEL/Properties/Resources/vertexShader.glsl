#version 330
// Point-cloud mesh: position (attribute 0) and colour (attribute 1) per vertex.
layout(location = 0) in vec3 position;
layout(location = 1) in vec4 color;
uniform mat4 modelViewMatrix;
uniform mat4 projMatrix;
out vec4 vColor;
void main()
{
    vColor = color;
    gl_Position = projMatrix * modelViewMatrix * vec4(position, 1.0);
}
