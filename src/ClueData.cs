using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Prilalia;

[Serializable]
public class ClueData
{
    public string Id;
    public LocalizationField Description;
    public float TriggerDelay;

    public long OpenedDate;

    private Button Button;

    /// <summary>
    /// Must be called before StartTimer. Activate uses this button, and the clue stays locked and
    /// unopened until the delay ends.
    /// </summary>
    public void Init(Button button)
    {
        OpenedDate = 0;
        Button = button;
        Button.interactable = false;
        Button.onClick.AddListener(Open);
    }

    public IEnumerator StartTimer()
    {
        // TriggerDelay is in seconds of scaled time. It must run as a coroutine on a
        // MonoBehaviour.
        yield return new WaitForSeconds(TriggerDelay);
        Activate();
    }

    void Activate()
    {
        Button.interactable = true;
    }

    void Open()
    {
        // Each click overwrites the date, so only the last opening is kept.
        OpenedDate = Utils.GetTimestamp();
    }
}
