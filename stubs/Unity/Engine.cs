// A stand-in for the Unity engine: the world, the host-side calls (scenes, prefabs, frames, pointer
// input) and the serialized-field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string loadingScene = "";
        static bool loading;
        internal static int frame;
        internal static double time;

        /// <summary>Empties the world: every object is destroyed, the clock starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray().Concat(prefabs.Values)) Kill(root);
            roots.Clear(); prefabs.Clear(); scenes.Clear(); coroutines.Clear(); destroyQueue.Clear(); pendingAwake.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Input.Release();
            frame = 0;
            time = 0;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>An inactive template outside every scene, that Resources.Load finds by its name.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name, typeof(RectTransform)) { template = true };
            roots.Remove(prefab);
            foreach (Type type in components) prefab.AddComponent(type);
            prefabs[name] = prefab;
            return prefab;
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene of that name was registered.");
                return;
            }
            string outerScene = loadingScene;
            bool outerLoading = loading;
            loadingScene = name;
            loading = true;
            try { build(); }
            finally { loadingScene = outerScene; loading = outerLoading; }
            if (loading) return;
            MonoBehaviour[] woken = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (MonoBehaviour behaviour in woken) Wake(behaviour);
        }

        internal static void UnloadScene(string name)
        {
            destroyQueue.AddRange(roots.Where(r => r.scene == name));
        }

        /// <summary>Runs frames for that span of engine time, and on while coroutines wait for a web request or a scene load.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, count = (int)Math.Ceiling(seconds / Step - 1e-4); i < count; i++) Frame();
            for (int i = 0; i < 1000 && coroutines.Any(c => c.WaitsForOperation); i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            // Every frame advances engine time by the fixed Step and runs exactly one FixedUpdate
            // and one Update per behaviour; in Unity frame time varies and a frame may run zero or
            // several FixedUpdates.
            time += Step;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours.Where(Live).Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours) if (Live(b) && b.started) Send(b, "FixedUpdate");
            // No LateUpdate is sent after Update here, unlike Unity, which calls it on each active
            // behaviour once a frame after every Update.
            foreach (MonoBehaviour b in behaviours) if (Live(b) && b.started) Send(b, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray()) coroutine.Resume();
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Update(Step);
            foreach (Object obj in destroyQueue.ToArray()) Kill(obj);
            destroyQueue.Clear();
        }

        static bool Live(MonoBehaviour b) { return b && b.awoken && b.isActiveAndEnabled; }

        /// <summary>Calls the message of that name, whatever its access, and runs an IEnumerator result as a coroutine.</summary>
        public static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(behaviour, null) is IEnumerator routine) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Run();
            return coroutine;
        }

        internal static Component Create(Type type, GameObject owner)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = owner;
            owner.components.Add(component);
            foreach (FieldInfo field in Serialization.Fields(type))
            {
                if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            if (component is MonoBehaviour behaviour) Wake(behaviour);
            return component;
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken || !behaviour || !behaviour.gameObject.activeInHierarchy) return;
            if (loading) { pendingAwake.Add(behaviour); return; }
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void WakeTree(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>()) Wake(behaviour);
        }

        internal static void Detach(Transform transform)
        {
            if (transform.parentTransform != null) transform.parentTransform.children.Remove(transform);
            else roots.Remove(transform.gameObject);
            transform.parentTransform = null;
        }

        /// <summary>
        /// Destroying an object here sends no OnDisable or OnDestroy message, unlike Unity, which
        /// calls OnDestroy on the destroyed behaviours.
        /// </summary>
        internal static void Kill(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject gameObject)
            {
                Detach(gameObject.transform);
                foreach (Transform child in gameObject.transform.children.ToArray()) Kill(child.gameObject);
                foreach (Component component in gameObject.components) component.destroyed = true;
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component))
            {
                foreach (FieldInfo field in Serialization.Fields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                }
            }
            copy.template = false;
            copy.scene = parent != null ? "" : loadingScene;
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType()) { template = parent == null };
            copy.SetActiveQuietly(source.activeSelf);
            if (parent != null) copy.transform.SetParent(parent);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copies[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, copies);
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object obj:
                    return copies.TryGetValue(obj, out Object copy) ? copy : obj;
                case Events.UnityEventBase unityEvent:
                    return unityEvent.Copy();
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, copies));
                    return newList;
                default:
                    return value;
            }
        }

        /// <summary>Host-side pointer input, sent to the first object up from the target that handles it, unless a CanvasGroup up from it blocks no raycasts.</summary>
        public static void Click(GameObject target) { Execute<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e)); }
        public static void PointerEnter(GameObject target) { Execute<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e)); }
        public static void PointerExit(GameObject target) { Execute<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e)); }

        public static void PointerDown(GameObject target)
        {
            Input.Press(target.transform.position);
            Execute<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
            MouseMessage(target, "OnMouseDown");
        }

        public static void PointerUp(GameObject target)
        {
            Input.Release();
            Execute<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
            MouseMessage(target, "OnMouseUp");
        }

        public static void MovePointer(Vector3 position) { Input.mousePosition = position; }

        static void MouseMessage(GameObject target, string message)
        {
            if (target.GetComponent<Collider>() == null) return;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>()) Send(behaviour, message);
        }

        static void Execute<T>(GameObject target, Action<T, PointerEventData> handle)
        {
            for (Transform t = target.transform; t != null; t = t.parent) if (t.GetComponent<CanvasGroup>()?.blocksRaycasts == false) return;
            PointerEventData data = new PointerEventData { pointerEnter = target, position = Input.mousePosition };
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T handler in handlers)
                {
                    try { handle(handler, data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }

    public static class Input
    {
        static bool held;
        static int pressFrame;
        /// <summary>
        /// The setter exists only in this stub; in Unity mousePosition is read-only and follows the
        /// real pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here; Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && pressFrame == Engine.frame; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        internal static void Press(Vector3 position)
        {
            mousePosition = position;
            held = true;
            pressFrame = Engine.frame + 1;
        }

        internal static void Release() { held = false; }
    }
}
