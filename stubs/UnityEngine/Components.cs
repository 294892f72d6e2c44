// Stand-in for Unity's UnityEngine API (Camera, Collider, BoxCollider, Renderer, Animation) for this project.
// They keep their state; nothing is drawn, animated or hit-tested.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public float depth;
        public int cullingMask = -1;

        /// <summary>The camera tagged "MainCamera" or named "Main Camera" on an active object, else the first camera.</summary>
        public static Camera main
        {
            get
            {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                foreach (Camera c in cameras) if (c.enabled && (c.tag == "MainCamera" || c.name == "Main Camera")) return c;
                return cameras.Length > 0 ? (Camera)cameras[0] : null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        /// <summary>Orthographic view centred on the camera: orthographicSize world units = half the screen height.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixels = Screen.height / 2f / (orthographicSize == 0f ? 1f : orthographicSize);
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * pixels, Screen.height / 2f + d.y * pixels, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float units = (orthographicSize == 0f ? 1f : orthographicSize) / (Screen.height / 2f);
            return transform.position + new Vector3((position.x - Screen.width / 2f) * units, (position.y - Screen.height / 2f) * units, position.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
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

    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        string playing;

        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string name) { return playing == name; }
        public bool Play() { playing = name; return true; }
        public bool Play(string animation) { playing = animation; return true; }
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing == name) playing = null; }
    }
}
