/*
 * Base class for screens. Show and Hide toggle every active child Canvas and GraphicRaycaster, and
 * the action methods dispatch navigation events. SetState moves the timeline to a named marker and
 * reports the state through OnStateChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class Screen : TimelineObject
{
    [SerializeField] private bool ForceDebug;
    /// <summary>
    /// Index into SignalNames of the current state.
    /// </summary>
    private int CurrentState = 0;

    #region Screen actions
    public virtual void ValidateScreen()
    {
        EventManager.instance.DispatchEvent(EventType.ON_VALIDATE_SCREEN, null);
    }

    public virtual void CancelScreen()
    {
        EventManager.instance.DispatchEvent(EventType.ON_CANCEL_SCREEN, null);
    }

    public virtual void GotoScreen(Screen screen)
    {
        // The screen travels as the event payload, which ScreenManager casts back to Screen.
        EventManager.instance.DispatchEvent(EventType.ON_GOTO_SCREEN, screen);
    }

    public bool IsForced()
    {
        return ForceDebug;
    }

    public virtual void Show()
    {
        SetInteractivity(true);
    }

    public virtual void Hide()
    {
        SetInteractivity(false);
    }

    private void SetInteractivity(bool state)
    {
        // GetComponentsInChildren skips inactive objects, so only active children are toggled.
        foreach (Canvas c in GetComponentsInChildren<Canvas>())
        {
            c.enabled = state;
        }

        foreach (GraphicRaycaster raycaster in GetComponentsInChildren<GraphicRaycaster>())
        {
            raycaster.enabled = state;
        }
    }
    #endregion

    #region Translation update
    public virtual void SetState(string state)
    {
        if (state != SignalNames[CurrentState])
        {
            // The lookup is skipped when re-entering the current state, which still replays to its
            // marker.
            CurrentState = SignalNames.IndexOf(state);
        }
        
        PlayUntilMarker(SignalNames[CurrentState], OnStateChanged);
    }
    
    public virtual void Back()
    {
        // Steps to the previous marker; calling this on the first state gives index -1.
        SetState(SignalNames[CurrentState - 1]);
    }
    
    protected virtual void OnStateChanged(string state) { }
    #endregion
}
