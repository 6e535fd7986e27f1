/*
 * Runs one challenge screen. Once the localization and data managers report ready, it loads the
 * ChallengeData for its Id, fills the titled text fields and binds the clue buttons. It then
 * enters the "ChallengeOpen" state, whose handler starts the challenge timer, each clue's timer
 * and an elapsed-time display that updates once per second. Resolving the challenge stops that
 * display loop, ends the data timer and moves to "Congratulations"; a failure only flashes the
 * background. The Id must match a challenge, since every later step dereferences data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Prilalia.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeScreen : Screen
{
    [SerializeField]private LocalizedText TimerText;

    /**
     * The container for all the UI constituting the challenge
     */
    [SerializeField] private GameObject CluesContainer;

    [SerializeField] private RawImage Background;

    // Unique identifier of the Challenge
    [SerializeField] private string Id;

    /// <summary>
    /// Set by InitChallenge and null until both managers are ready, so the public methods here need
    /// it loaded first.
    /// </summary>
    private ChallengeData data;

    /// <summary>
    /// Read by UpdateChallengeTimer on each tick; it must be true before that coroutine starts or
    /// the loop exits at once.
    /// </summary>
    private bool IsPlaying;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(InitChallenge());
    }

    private IEnumerator InitChallenge()
    {
        // Wait for the localization manager to be ready before setting the different translations
        // and for the DataManager
        while (!Singleton<LocalizationManager>.Instance.IsReady() || !Singleton<DataManager>.Instance.IsReady())
        {
            yield return null;
        }
        
        // The lookup comes before InitTextFields and InitClues, which both read data.
        data = Singleton<DataManager>.Instance.Data.GetChallengeById(this.Id);
        
        InitTextFields();
        InitClues();

        SetState("ChallengeOpen");
    }

    public void InitTextFields()
    {
        // Only active child objects are found, and each is matched by its GameObject name; Text
        // objects with other names are left as they are.
        Text[] texts = GetComponentsInChildren<Text>();
        foreach (var text in texts)
        {
            switch (text.gameObject.name)
            {
                case "Title" :
                    text.text = data.Title.Value;
                    break;
                
                case "Subtitle":
                    text.text = data.Subtitle.Value;
                    break;
                
                case "CongratulationsTitle":
                    text.text = data.CongratulationsTitle.Value;
                    break;
                
                case "CongratulationsDescription" :
                    text.text = data.CongratulationsDescription.Value;
                    break;
                
                case "Chapter" :
                    // Index is zero-based, so Index 0 shows as chapter 1.
                    text.text = text.text.Replace("{chapter_index}", (data.Index + 1).ToString());
                    // The callback reapplies the chapter number whenever the localized text is
                    // reset.
                    text.GetComponent<LocalizedText>().OnTextInvalidated(OnChapterTextInvalidated);
                    break;
                
                case "Time":
                    text.GetComponent<LocalizedText>().OnTextInvalidated(OnTimerTextInvalidated);
                    break;
            }
        }
    }

    private void OnChapterTextInvalidated(LocalizedText localizedText)
    {
        localizedText.Text = localizedText.Text.Replace("{chapter_index}", (data.Index + 1).ToString());
    }
    
    private void OnTimerTextInvalidated(LocalizedText localizedText)
    {
        // Shows "00:00" until the next UpdateChallengeTimer tick writes the real elapsed time, at
        // most a second later.
        SetChallengeTime(new TimeSpan());
    }

    public void OnChallengeResolved()
    {
        Debug.Log("OnChallengeResolved");
        // The display loop ends after its current one-second wait.
        this.IsPlaying = false;
        data.EndTimer();
        SetState("Congratulations");
    }

    public void OnChallengeFail()
    {
        Debug.Log("OnChallengeFail");
        // Fades to red over 0.5 s and holds; the delayed tween then fades back to white between 1
        // s and 1.5 s.
        Background.DOColor(Color.red, 0.5f);
        Background.DOColor(Color.white, 0.5f).SetDelay(1);
    }

    protected override void OnStateChanged(string state)
    {
        switch (state)
        {
            case "ChallengeOpen":
                this.IsPlaying = true;
                
                // To be called when ready to play!
                data.StartTimer();
                // The clue coroutines run on this component, so they stop if its GameObject is
                // deactivated or destroyed.
                StartCluesTimer();
                StartCoroutine(UpdateChallengeTimer());
                break;
            
            case "Congratulations":
                
                break;
        }
    }

    public void Close()
    {
        FindObjectOfType<GameManager>().EndChallenge();
    }

    public void ShowClue(int clueIndex)
    {
        // An index outside data.Clues throws.
        Singleton<PopupManager>.Instance.AddPopup(data.Clues[clueIndex].Description.Value);
    }
    
    /**
     * Initialize the clues associated to a Challenge by setting their availability time and the UI
     */
    private void InitClues()
    {
        for (int i = 0; i < data.Clues.Length; i++)
        {
            // The i-th child of CluesContainer is paired with the i-th clue, so the container
            // needs at least as many children, each with a Button; extra children stay unbound.
            data.Clues[i].Init(CluesContainer.transform.GetChild(i).GetComponent<Button>());
        }
    }

    private void StartCluesTimer()
    {
        for (int i = 0; i < data.Clues.Length; i++)
        {
            ClueData clue = data.Clues[i];
            StartCoroutine(clue.StartTimer());
        }
    }

    private IEnumerator UpdateChallengeTimer()
    {
        while (this.IsPlaying)
        {
            DateTime now = DateTime.UtcNow;
            // StartDate holds Unix seconds, read as UTC clock time like now.
            DateTime startDate = Prilalia.Utils.DateFromTimestamp(data.StartDate);
            TimeSpan elapsedTime = now - startDate;

            // Example: StartDate 1000 and now 1125 in Unix seconds give 125 s, shown as "02:05".
            // The first update happens at once, not after a second.
            SetChallengeTime(elapsedTime);

            yield return new WaitForSeconds(1);
        } 
    }

    private void SetChallengeTime(TimeSpan elapsedTime)
    {
        // The template is fetched again from the localization key each time, so "{timer}" is still
        // present to replace on every tick.
        TimerText.Text = Singleton<LocalizationManager>.Instance.GetTextForKey(TimerText.LocalizationKey).Replace("{timer}", elapsedTime.ToString("mm\\:ss"));
    }
}
