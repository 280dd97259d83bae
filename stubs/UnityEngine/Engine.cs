// Stand-in for the rest of the Unity engine that the game's scripts call: time, input, the
// orthographic camera, sprites and renderers, sound, levels and the scripting attributes. Art and
// sound are placeholders with a name (and a sprite's size); nothing is drawn or heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>The level loads at the end of the frame, through Runtime.SceneLoader.</summary>
        public static void LoadLevel(int index)
        {
            Runtime.pendingLevel = index;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 800; }
        }

        public static int height
        {
            get { return 600; }
        }
    }

    /// <summary>The host moves the pointer and holds the left button.</summary>
    public static class Input
    {
        private static bool _leftButton;

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool held)
        {
            if (button == 0)
                _leftButton = held;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _leftButton;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2 + Screen.width / 2f,
                (p.y - c.y) / orthographicSize * Screen.height / 2 + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
                c.y + (p.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + p.z);
        }
    }

    public class Sprite : Object
    {
        internal readonly Vector2 size;

        /// <summary>A placeholder for art: its name and its size in world units.</summary>
        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
        }
    }

    public class Renderer : Component
    {
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>Whether the main camera's view takes in any of the bounds.</summary>
        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                if (cam == null || !gameObject.activeInHierarchy)
                    return false;
                var view = cam.transform.position;
                var b = bounds;
                var w = cam.orthographicSize * cam.aspect;
                var h = cam.orthographicSize;
                return b.max.x >= view.x - w && b.min.x <= view.x + w && b.max.y >= view.y - h && b.min.y <= view.y + h;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public override Bounds bounds
        {
            get
            {
                var size = sprite == null ? new Vector2(0, 0) : sprite.size;
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)));
            }
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioClip : Object
    {
        /// <summary>A placeholder for a sound: its name.</summary>
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public static class Gizmos
    {
        /// <summary>Editor drawing: nothing to do in a player.</summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class UnityException : Exception
    {
    }
}
