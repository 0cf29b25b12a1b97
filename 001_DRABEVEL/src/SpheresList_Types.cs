using System;
using OpenTK;

namespace DRABEVEL
{
    /// <summary>Which spheres of a SpheresList a getter returns.</summary>
    public enum FilterType
    {
        All,
        Coordinate,
        DeltaAngle,
        Trace
    }

    /// <summary>
    /// The ray under the mouse in a 3D view: SetMouse unprojects the window point through the
    /// view's model-view and projection matrices; Distance is a point's distance from that ray.
    /// </summary>
    public class RayPick
    {
        private Vector3 origin;
        private Vector3 direction = new Vector3(0, 0, -1);

        public void SetMouse(int x, int y, int _width, int _height, Matrix4 _modelView, Matrix4 _projection)
        {
            // Window point to normalised device coordinates (y grows upward).
            float ndcX = (2.0f * x) / _width - 1.0f;
            float ndcY = 1.0f - (2.0f * y) / _height;
            Matrix4 inverse = Matrix4.Invert(_modelView * _projection);
            Vector3 near = Unproject(new Vector4(ndcX, ndcY, -1.0f, 1.0f), inverse);
            Vector3 far = Unproject(new Vector4(ndcX, ndcY, 1.0f, 1.0f), inverse);
            origin = near;
            direction = Vector3.Normalize(far - near);
        }

        private static Vector3 Unproject(Vector4 point, Matrix4 inverse)
        {
            Vector4 world = Vector4.Transform(point, inverse);
            if (Math.Abs(world.W) > float.Epsilon)
            {
                world /= world.W;
            }
            return new Vector3(world.X, world.Y, world.Z);
        }

        public float Distance(Vector3 point)
        {
            return Vector3.Cross(direction, point - origin).Length;
        }
    }
}
