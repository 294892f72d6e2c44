// Stand-in for Unity's UnityEngine API (Camera, Collider, BoxCollider, Renderer, Animation) for this project.
// They keep their state; nothing is drawn, animated or hit-tested.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The enabled camera named "Main Camera" on an active object, else the first camera.</summary>
        public static Camera mainCamera
        {
            get
            {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                foreach (Camera c in cameras) if (c.enabled && c.name == "Main Camera") return c;
                return cameras.Length > 0 ? (Camera)cameras[0] : null;
            }
        }

        /// <summary>Orthographic view of size 1 centred on the camera: one world unit = half the screen height.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixels = Screen.height / 2f;
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * pixels, Screen.height / 2f + d.y * pixels, d.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    /// <summary>Has no clips; Play starts nothing that could be seen.</summary>
    public class Animation : Behaviour
    {
        public bool Play() { return true; }
    }
}
