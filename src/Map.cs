/*
 * Drives the map screen. Start gathers one CanvasGroup per child of the tooltip container and
 * hides them all, and Show queues the map popup. OpenMapDetails looks up a challenge, hands its
 * password to the child PatternUnlock and shows its title. StartChallenge passes that remembered
 * challenge to the callback registered through OnChallengeSelected. Tooltips are stepped through
 * one at a time by index, and once Start has run, Hide resets them and returns to the
 * "MapOverview" state.
 */
using DG.Tweening;
using Prilalia.DesignPatterns;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Map : Screen
{
    [SerializeField] private GameObject Popup;
    [SerializeField] private GameObject TooltipContainer;
    [SerializeField] private TextMeshProUGUI ChallengeTitle;

    private List<CanvasGroup> Tooltips = new List<CanvasGroup>();
    private int CurrentTooltipIndex;
    /// <summary>
    /// Set at the end of Start, so Hide calls that arrive earlier skip the tooltip reset and the
    /// state change.
    /// </summary>
    private bool ready;
    private ChallengeData ClickedChallenge;

    // Callback to be called when a challenge is selected
    private UnityAction<ChallengeData> SelectedChallengeCallback;

    protected override void Start()
    {
        base.Start();

        // Init tooltips
        for (int i = 0; i < TooltipContainer.transform.childCount; i++)
        {
            Tooltips.Add(TooltipContainer.transform.GetChild(i).GetComponent<CanvasGroup>());
        }

        // Passing false still fades, over 0.3 s.
        CloseTooltips(false);

        SetState("MapOverview");
        ready = true;
    }

    #region ScreenBehaviour
    public override void Show()
    {
        base.Show();
        // The popup is added again on every Show.
        Singleton<PopupManager>.Instance.AddPopup(Popup);
    }

    public override void Hide()
    {
        base.Hide();

        if (ready)
        {
            CloseTooltips(false);
            SetState("MapOverview");
        }
    }

    public override void SetState(string state)
    {
        base.SetState(state);
    }
    #endregion

    public void OpenMapDetails(string challengeId)
    {
        ChallengeData selectedChallenge = Singleton<DataManager>.Instance.Data.GetChallengeById(challengeId);

        // When the lookup gives null, the earlier ClickedChallenge and title stay.
        if (selectedChallenge != null)
        {
            GetComponentInChildren<PatternUnlock>().password = selectedChallenge.Password;

            this.ClickedChallenge = selectedChallenge;

            ChallengeTitle.text = ClickedChallenge.Title.Value;
        }
    }

    #region Tooltips
    public void OpenTooltips()
    {
        TooltipContainer.SetActive(true);
        // Always starts at the first tooltip; an empty container throws here.
        ActivateTooltip(Tooltips[0], false);
    }

    public void CloseTooltips(bool noTransition = false)
    {
        for (int i = 0; i < Tooltips.Count; i++)
        {
            DeactivateTooltip(Tooltips[i], noTransition);
        }

        // Resets the index so the next walk through NextTooltip begins at the first tooltip.
        CurrentTooltipIndex = 0;
    }

    /**
     * Activates a UI Element
     * 
     * Activates a UI element by 1. making it interactable and letting it block raycasts
     *                           2. fading in the element
     */
    private void ActivateTooltip(CanvasGroup tooltip, bool noTransition = false)
    {
        // A zero duration sets the alpha with no visible fade.
        tooltip.DOFade(1, noTransition ? 0 : 0.3f);
        tooltip.interactable = true;
        tooltip.blocksRaycasts = true;
    }

    /**
     * Deactivates the given CanvasGroup
     */
    private void DeactivateTooltip(CanvasGroup tooltip, bool noTransition = false)
    {
        tooltip.DOFade(0, noTransition ? 0 : 0.3f);
        tooltip.interactable = false;
        tooltip.blocksRaycasts = false;
    }

    /**
     * This function deactivates the current tooltip and activates the next one
     */
    public void NextTooltip()
    {
        // Callers must stop at the last tooltip, because the next index would read Tooltips[Count]
        // and throw after the current tooltip has already been faded out.
        DeactivateTooltip(Tooltips[CurrentTooltipIndex]);
        CurrentTooltipIndex++;
        ActivateTooltip(Tooltips[CurrentTooltipIndex]);
    }
    #endregion

    public void StartChallenge()
    {
        // Needs OnChallengeSelected to have registered a callback and OpenMapDetails to have set
        // ClickedChallenge.
        SelectedChallengeCallback.Invoke(this.ClickedChallenge);
    }
    
    public void OnChallengeSelected(UnityAction<ChallengeData> callback)
    {
        // Removing before adding keeps the same callback from being registered twice when this is
        // called again.
        this.SelectedChallengeCallback -= callback;
        this.SelectedChallengeCallback += callback;
    } 
}
