/*
 * Gives subclasses control over a child PlayableDirector whose asset is a TimelineAsset, addressed
 * through the names of its signal markers. Start finds the director, indexes the SignalEmitter
 * markers of the timeline's marker track by name and switches the director to manual time updates.
 * GotoAndStop jumps straight to a marker's time and evaluates that frame, while PlayUntilMarker
 * starts a coroutine that moves the time toward the marker by the frame time at each end of frame,
 * forward or backward, evaluating as it goes. During that stepping, HandleSignals pushes each
 * marker crossed to its output, and the optional callback gets the marker's name at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Events;

/// <summary>
/// Handle playable with specific signal markers
/// </summary>
public class TimelineObject : MonoBehaviour
{

    private PlayableDirector director;
    private TimelineAsset timeline;

    /// <summary>
    /// Overrides must call base.Start, or no markers are indexed and every marker name later only
    /// logs a warning.
    /// </summary>
    protected virtual void Start()
    {
        director = GetComponentInChildren<PlayableDirector>();
        // Without a director, or when its asset is not a TimelineAsset, nothing is set up.
        if (director)
        {
            var asset = director.playableAsset;
            if (asset is TimelineAsset)
            {
                timeline = (TimelineAsset)asset;
                InitTimeline();
            }
        }
    }

    private void InitTimeline()
    {
        // The signal emitters on the timeline's marker track, if it has one, are keyed by name;
        // two markers with one name make Add throw.
        foreach (SignalEmitter marker in timeline.markerTrack?.GetMarkers().OfType<SignalEmitter>() ?? Enumerable.Empty<SignalEmitter>())
        {
            Signals.Add(marker.name, marker);
            SignalNames.Add(marker.name);
        }
        //Set manual tick to true
        director.timeUpdateMode = DirectorUpdateMode.Manual;

        director.paused += OnTimelinePaused;
        director.stopped += OnTimelinePaused;
    }

    private void OnTimelinePaused(PlayableDirector director)
    {
        
    }

    protected void GotoAndStop(string markerName)
    {   
        if (Signals.TryGetValue(markerName, out SignalEmitter signal))
        {
            // Sets the time and evaluates that single frame; the director is not played and
            // HandleSignals is not called, so no markers are pushed.
            director.time = signal.time;
            director.Evaluate();
        } else
        {
            Debug.LogWarningFormat("No signal named '{0}' found in timeline on gameObject '{1}'", markerName, gameObject.name);
        }
    }

    /// <summary>
    /// Play timeline until specific marker
    /// </summary>
    protected void PlayUntilMarker(string markerName, UnityAction<string> onCompleteCallback = null)
    {
        if (Signals.TryGetValue(markerName, out SignalEmitter signal))
        {
            StartCoroutine(PlayTimeline(signal, onCompleteCallback));
        }
        else
        {
            Debug.LogWarningFormat("No signal named '{0}' found in timeline on gameObject '{1}'", markerName, gameObject.name);
        }
        
    }

    void HandleSignals(double oldTime, double time)
    {
        // Does nothing unless the graph exists and time is advanced by hand.
        if(director == null || !director.playableGraph.IsValid() || director.timeUpdateMode != DirectorUpdateMode.Manual) return;

        for (int i = 0; i < director.playableGraph.GetOutputCount(); i++)
        {
            var output = director.playableGraph.GetOutput(i);
            var scriptPlayable = output.GetSourcePlayable();
            var inputPlayable = scriptPlayable.GetInput(i);

            var track = output.GetReferenceObject() as TrackAsset;

            if (track == null)
                track = ((TimelineAsset)director.playableAsset).markerTrack;

            foreach (var marker in track.GetMarkers())
            {
                var signal = marker as INotification;
                // Forward windows include the old time and exclude the new one, backward windows
                // the reverse: stepping from 2.0 to 2.5 pushes a marker at 2.0 but not one at 2.5.
                if (signal != null && ((marker.time >= oldTime && marker.time < time) || (marker.time > time && marker.time <= oldTime)))
                {
                    output.PushNotification(inputPlayable, signal);
                }
            }
        }
    }

    IEnumerator PlayTimeline(SignalEmitter signal, UnityAction<string> onCompleteCallback)
    {
        double targetTime = signal.time;
        double oldTime;
        director.Evaluate();

        // Remove delay to resync UI Text as soon as possible
        yield return _frameWait;

        // Float copy of the director's time that counts the steps, while director.time itself is a
        // double.
        float dt = (float)director.time;
        
        // A target earlier than the current time plays backward.
        if (targetTime < director.time)
        {
            oldTime = director.time;
            while (dt > targetTime)
            {
                // Steps back by the frame time without passing the target: from 3.0 to 1.0 at 0.5
                // s per frame it visits 2.5, 2.0, 1.5 and 1.0.
                dt = dt - Time.deltaTime;
                director.time = Mathf.Max(dt, (float)targetTime);

                HandleSignals(oldTime, director.time);

                director.Evaluate();

                oldTime = director.time;

                yield return _frameWait;
            }
        }
        else
        {
            oldTime = director.time;
            while (dt < targetTime)
            {
                dt = dt + Time.deltaTime;
                // The forward mirror of the backward loop, capped at the target by Min.
                director.time = Mathf.Min(dt, (float)targetTime);

                HandleSignals(oldTime, director.time);

                director.Evaluate();

                oldTime = director.time;

                yield return _frameWait;
            }
        }

        // Runs once the target time is reached, with the marker's name.
        onCompleteCallback?.Invoke(signal.name);
    }

    Dictionary<string, SignalEmitter> Signals = new Dictionary<string, SignalEmitter>();
    /// <summary>
    /// Marker names in marker track order, for subclasses; Signals holds the same markers for
    /// lookup.
    /// </summary>
    protected List<string> SignalNames = new List<string>();
    /// <summary>
    /// One shared WaitForEndOfFrame serves every yield in every instance, so no new object is made
    /// per step.
    /// </summary>
    private static readonly WaitForEndOfFrame _frameWait = new WaitForEndOfFrame();
}
