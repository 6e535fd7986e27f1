// A stand-in for the Unity engine's scene manager, web requests, video, Timeline and the DOTween
// package, which only exist inside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using UnityEngine;
using UnityEngine.Playables;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>
        /// The mode is ignored and the scene is built at once, so Single unloads no open scene
        /// here, while Unity unloads the other scenes and completes the load in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName); }
        /// <summary>
        /// The scene is built before this returns, unlike Unity, which loads it over later frames
        /// while the operation runs.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName); return new AsyncOperation(); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { Engine.UnloadScene(sceneName); return new AsyncOperation(); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    /// <summary>A real HTTP request through HttpClient, carried out when it is sent.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// A fixed ten-second timeout applies to every request here; a Unity request's timeout
        /// defaults to 0, meaning none.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        string body;

        public string url { get; set; }
        public string method { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, method = "GET" }; }
        public static UnityWebRequest Put(string uri, string bodyData) { return new UnityWebRequest { url = uri, method = "PUT", body = bodyData }; }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null)
            {
                request.Content = new StringContent(body);
                if (headers.TryGetValue("Content-Type", out string contentType)) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            foreach (KeyValuePair<string, string> header in headers.Where(h => h.Key != "Content-Type")) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            // The send blocks until the response arrives, so the request is finished when
            // SendWebRequest returns; in Unity it returns at once and the request runs in the
            // background.
            try
            {
                using HttpResponseMessage response = client.Send(request);
                downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is IOException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation();
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Plays nothing: prepared once a file is at url, then playing for PlaySeconds of engine time; no file is an error.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;
        public const float PlaySeconds = 1f;
        public string url;
        public bool isLooping;
        bool preparing;
        double playStart = -1;

        public void Prepare()
        {
            preparing = true;
            if (!File.Exists(url)) errorReceived?.Invoke(this, "Cannot read file " + url);
        }
        public bool isPrepared { get { return preparing && File.Exists(url); } }
        public void Play() { if (File.Exists(url)) playStart = Engine.time; }
        public bool isPlaying { get { return playStart >= 0 && (isLooping || Engine.time < playStart + PlaySeconds); } }
    }
}

namespace UnityEngine.Playables
{
    public interface INotification { }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }
    public class PlayableAsset : Object { }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        public double time;
        public DirectorUpdateMode timeUpdateMode;
#pragma warning disable CS0067 // the stand-in never pauses nor stops a timeline
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;
#pragma warning restore CS0067
        /// <summary>
        /// Does nothing here, while Unity's Evaluate applies the timeline at the director's current
        /// time.
        /// </summary>
        public void Evaluate() { }
        public PlayableGraph playableGraph { get { return new PlayableGraph(this); } }
    }

    /// <summary>One output, for the timeline's marker track.</summary>
    public struct PlayableGraph
    {
        readonly PlayableDirector director;
        internal PlayableGraph(PlayableDirector director) { this.director = director; }
        public bool IsValid() { return director && director.playableAsset is Timeline.TimelineAsset; }
        public int GetOutputCount() { return IsValid() ? 1 : 0; }
        public PlayableOutput GetOutput(int index) { return new PlayableOutput(((Timeline.TimelineAsset)director.playableAsset).markerTrack); }
    }

    public struct Playable
    {
        public Playable GetInput(int index) { return default(Playable); }
    }

    public struct PlayableOutput
    {
        readonly Object reference;
        internal PlayableOutput(Object reference) { this.reference = reference; }
        public Playable GetSourcePlayable() { return default(Playable); }
        public Object GetReferenceObject() { return reference; }
        /// <summary>
        /// Drops the notification, where Unity passes it to the receivers of the output.
        /// </summary>
        public void PushNotification(Playable origin, INotification notification) { }
    }
}

namespace UnityEngine.Timeline
{
    public interface IMarker { double time { get; } }

    public class TrackAsset : PlayableAsset
    {
        readonly List<IMarker> markers = new List<IMarker>();
        public IEnumerable<IMarker> GetMarkers() { return markers; }
        public T CreateMarker<T>(double time) where T : Marker, new()
        {
            T marker = new T { time = time };
            markers.Add(marker);
            return marker;
        }
    }

    public class MarkerTrack : TrackAsset { }
    public class Marker : Object, IMarker { public double time { get; set; } }
    public class SignalEmitter : Marker, INotification { }

    public class TimelineAsset : PlayableAsset
    {
        public MarkerTrack markerTrack { get; } = new MarkerTrack();
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutCubic, InOutCubic, InOutQuint }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    /// <summary>Moves a value from its value at the start (after any delay) to the end, linearly over engine time.</summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        bool started;
        TweenCallback onComplete;

        /// <summary>
        /// The ease is ignored and every tween here moves linearly; DOTween applies the chosen
        /// ease, OutQuad by default.
        /// </summary>
        public Tween SetEase(Ease ease) { return this; }
        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        public abstract Tween From();
        internal abstract void Begin();
        internal abstract void Apply(float progress);

        /// <summary>True once the tween has ended, or its target was destroyed.</summary>
        internal bool Update(float deltaTime)
        {
            if (!target) return true;
            elapsed += deltaTime;
            if (elapsed < delay) return false;
            if (!started) { started = true; Begin(); }
            float progress = duration <= 0 ? 1 : Mathf.Clamp((elapsed - delay) / duration, 0, 1);
            Apply(progress);
            if (progress < 1) return false;
            try { onComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    sealed class Tweener<T> : Tween
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        T start, end;
        bool reversed;

        public Tweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.lerp = lerp; this.end = end; this.duration = duration;
            DOTween.tweens.Add(this);
        }

        public override Tween From()
        {
            start = end;
            end = getter();
            reversed = true;
            setter(start);
            return this;
        }

        internal override void Begin() { if (!reversed) start = getter(); }
        internal override void Apply(float progress) { setter(lerp(start, end, progress)); }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray()) if (tween.Update(deltaTime)) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.alpha, v => target.alpha = v, Lerp, endValue, duration);
        }

        public static Tween DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.color.a, v => target.color.a = v, Lerp, endValue, duration);
        }

        public static Tween DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            return new Tweener<Color>(target, () => target.color, v => target.color = v, Color.Lerp, endValue, duration);
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.localScale.x, v => target.localScale = new Vector3(v, v, v), Lerp, endValue, duration);
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), Lerp, endValue, duration);
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return new Tweener<float>(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), Lerp, endValue, duration);
        }
    }
}
