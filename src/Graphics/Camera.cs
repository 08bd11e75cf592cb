/*
 * One player's view: CreateLookAt sets the view matrix from a position and a target, and with it
 * the camera's position, its forward and right vectors and its frustum. CameraUp is the up
 * direction the view is built around; it stays world up unless a caller sets another (the
 * waypoint editor looks straight down with (0, 0, -1)). The projection is the one Game1.SetupViews
 * builds.
 */
using Microsoft.Xna.Framework;

namespace NightOfDoom2.Graphics
{
    class Camera
    {
        public int playernumber;
        public Vector3 CameraPosition = Vector3.Zero;
        public Vector3 CameraForward = Vector3.Forward;
        public Vector3 CameraRight = Vector3.Right;
        public Vector3 CameraUp = Vector3.Up;
        public Matrix view = Matrix.Identity;
        public Matrix projection = Game1.projectionMatrix;
        public BoundingFrustum Frustum;

        public Camera()
        {
            Frustum = new BoundingFrustum(view * projection);
        }

        public void CreateLookAt(Vector3 Position, Vector3 Target)
        {
            CameraPosition = Position;
            CameraForward = Vector3.Normalize(Target - Position);
            CameraRight = Vector3.Normalize(Vector3.Cross(CameraForward, CameraUp));
            view = Matrix.CreateLookAt(Position, Target, CameraUp);
            Frustum.Matrix = view * projection;
        }

        public Matrix GetViewMatrix()
        {
            return view;
        }
    }
}
