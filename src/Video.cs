/*
 * Plays a video from a URL in a child VideoPlayer and invokes a callback when playback stops.
 * Start caches the player, so Play needs Start to have run. The coroutine waits for preparation or
 * an error, plays without looping, then polls until playing ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class Video : Screen
{
    private VideoPlayer videoPlayer;
    
    protected override void Start()
    {
        base.Start();
        this.videoPlayer = GetComponentInChildren<VideoPlayer>();
    }

    public override void Show()
    {
        base.Show();
    }

    public void Play(string url, UnityAction onVideoFinished)
    {
        Debug.Log("Starting to play video : " + url);
        
        videoPlayer.url = url;
        // Without looping, isPlaying turns false at the end, so the wait below can finish.
        videoPlayer.isLooping = false;
        StartCoroutine(PlayVideo(onVideoFinished));
    }

    private IEnumerator PlayVideo(UnityAction onVideoFinished)
    {
        // A source that can't be read reports an error instead of being prepared, and then does
        // not play.
        bool failed = false;
        VideoPlayer.ErrorEventHandler onError = (source, message) => failed = true;
        videoPlayer.errorReceived += onError;
        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared && !failed)
        {
            yield return null;
        }
        // The handler is removed after each preparation so repeated plays don't pile up handlers.
        videoPlayer.errorReceived -= onError;

        videoPlayer.Play();

        // After a preparation error, this loop ends at once and the callback still runs.
        while (videoPlayer.isPlaying)
        {
            yield return null;
        }

        onVideoFinished.Invoke();
    }
}
