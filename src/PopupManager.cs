/*
 * Runs a singleton queue of popups in which only the head is on screen. Adding to an empty queue
 * shows the overlay CanvasGroup and instantiates the head. The head's close callback destroys it,
 * drops it from the queue, and then shows the next popup or hides the overlay.
 */
using System.Collections.Generic;
using DG.Tweening;
using Prilalia.DesignPatterns;
using UnityEngine;

public class PopupManager : Singleton<PopupManager>
{
    [SerializeField]
    private GameObject BasicPopup;

    List<PopupItem> Popups = new List<PopupItem>();

    // Start is called before the first frame update
    void Start()
    {
        // A popup queued before Start keeps the overlay shown.
        if (Popups.Count == 0)
        {
            Hide();
        }
    }

    public void AddPopup(string description)
    {
        PopupItem popup = new PopupItem(BasicPopup,description);
        RegisterPopup(popup);
    }

    public void AddPopup(GameObject popupPrefab)
    {
        PopupItem popup = new PopupItem(popupPrefab,null);
        RegisterPopup(popup);
    }

    public void RegisterPopup(PopupItem popup)
    {
        Popups.Add(popup);
        // A count of one means the queue was empty, so nothing is displayed yet; later additions
        // wait their turn.
        if (Popups.Count == 1)
        {
            Show();
            ShowPopup();
        }
    }
    private void ShowPopup()
    {
        GameObject popup = Instantiate(Popups[0].prefab, transform);

        Popups[0].Init(popup);

        popup.GetComponent<Popup>().OnClose(OnPopupClosed);
    }

    private void OnPopupClosed(Popup popup)
    {
        Destroy(popup.gameObject);
        // Index 0 is always the displayed popup, so removing it exposes the next one.
        Popups.RemoveAt(0);
        if (Popups.Count > 0)
        {
            ShowPopup();
        }
        else
        {
            Hide();
        }
    }

    private void Show()
    {
        GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetEase(Ease.InOutQuint);
        // interactable and blocksRaycasts follow visibility, so a hidden overlay does not catch
        // clicks.
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    private void Hide()
    {
        GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetEase(Ease.InOutQuint);
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }
}
