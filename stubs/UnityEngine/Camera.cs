// Stand-in for the Unity engine: Camera (main camera lookup, background colour, screen-to-world), kept plain.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }

        // The first enabled camera on an active scene object tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                foreach (var camera in Host.Live<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        // Plain mapping: one screen unit is one world unit, offset by the camera's position (no projection).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var origin = transform.position;
            return new Vector3(position.x + origin.x, position.y + origin.y, position.z + origin.z);
        }
    }
}
