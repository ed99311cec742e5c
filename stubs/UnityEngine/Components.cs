// Stand-in for the engine's plain components and services (UnityEngine): Camera, Light, AudioSource
// (no speaker: it plays from Play until Stop, or to the end of a clip that does not loop), Animator,
// renderers, ParticleSystem, Sprite, Input, Screen, Application and JsonUtility (public fields,
// through System.Text.Json). Own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The active camera.</summary>
        public static Camera main
        {
            get { return Engine.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        /// <summary>A top-down view at 10 pixels a unit, centred on the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) * 10f, Screen.height / 2f + (p.z - c.z) * 10f, c.y - p.y);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool played;
        int playFrame;

        /// <summary>Sound time is frames, not slowed by Time.timeScale.</summary>
        public bool isPlaying
        {
            get { return played && clip != null && (loop || (Engine.frameCount - playFrame) * Engine.FrameTime < clip.length); }
        }

        public void Play()
        {
            played = true;
            playFrame = Engine.frameCount;
        }

        public void Stop() { played = false; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f, endWidth = 1f, time = 5f;
    }

    public class ParticleSystem : Component
    {
        /// <summary>The set length of one play.</summary>
        public float duration = 1f;
        public MainModule main { get { return new MainModule { duration = duration }; } }

        public struct MainModule
        {
            public float duration;
        }
    }

    public class Sprite : Object { }

    public static class Input
    {
        static bool held, down, up;
        public static Vector3 mousePosition;
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        /// <summary>Host side: the pointer goes down at a screen point for the next frame.</summary>
        public static void Press(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            held = down = true;
        }

        /// <summary>Host side: the pointer goes up at a screen point for the next frame.</summary>
        public static void Release(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            held = false;
            up = true;
        }

        internal static void EndFrame() { down = up = false; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class Application
    {
        /// <summary>The folder named by PERSISTENT_DATA_PATH, else one under local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GearJump")
                    : path;
            }
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) { return new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty }; }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint)); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, Options(false)); }
    }
}
