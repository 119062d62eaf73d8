// Stand-in for the Unity engine: perspective cameras and rays through the screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60; // vertical, degrees
        public float farClipPlane = 1000;

        // The first enabled camera on an active object named "Main Camera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.all)
                    if (go.active && go.name == "Main Camera")
                        foreach (Component c in go.components)
                        {
                            Camera cam = c as Camera;
                            if (cam != null && !cam.destroyed && cam.enabled) return cam;
                        }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // A ray from the camera through viewport point (x, y) in 0..1 from the bottom-left; the camera looks along +z.
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
            Vector3 dir = new Vector3((2 * position.x - 1) * tan * aspect, (2 * position.y - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));
        }
    }
}
