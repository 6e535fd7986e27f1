// A stand-in for the Unity engine: logging, application paths, JSON, and the plain components
// (camera, renderer, audio, canvas) that the game's scripts touch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Only the exception's type name and message are printed in this stub; Unity's
        /// LogException logs the whole exception with its stack trace.
        /// </summary>
        public static void LogException(Exception exception) { LogError(exception.GetType().Name + ": " + exception.Message); }
    }

    public enum SystemLanguage { English, French, Unknown }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = "";
        public static string streamingAssetsPath { get; set; } = "";
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// These are settable with fixed defaults here, systemLanguage French; in Unity they are
        /// read-only and come from the build and the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.French;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            // Here a SHA-1 hex of the machine name; Unity reads an identifier from the device.
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>The fields the engine serializes: public ones and [SerializeField] ones, in the class and its bases.</summary>
    internal static class Serialization
    {
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) yield return field;
                }
            }
        }
    }

    /// <summary>Hands the work to Newtonsoft.Json, with the engine's rules: fields only, callbacks run.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                bool hasDefault = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                contract.OverrideCreator = null;
                contract.DefaultCreatorNonPublic = false;
                contract.DefaultCreator = () => hasDefault ? Activator.CreateInstance(objectType, true) : RuntimeHelpers.GetUninitializedObject(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
    }

    public class Camera : Behaviour
    {
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;
        public float nearClipPlane = 0.3f;
        /// <summary>
        /// The first enabled camera is taken; Unity's main is the enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        /// <summary>A plain mapping: 100 pixels a world unit, the screen's centre on the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            return transform.position + new Vector3((point.x - pixelWidth / 2f) / 100f, (point.y - pixelHeight / 2f) / 100f, point.z);
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public Bounds bounds { get { return new Bounds(transform.position, size); } }
    }

    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Play does nothing in this stub; Unity's starts the source's clip.
        /// </summary>
        public void Play() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
