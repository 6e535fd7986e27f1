/*
 * Drives one stacked notification: an InitNotification overload places it in a vertical slot and
 * fills its text and buttons, and Start slides it in from the right. Closing, by a button or by
 * the timer that only the callback-free overload starts, fades the CanvasGroup and then asks
 * NotificationManager to remove it. The manager then reassigns slots through UpdatePositionInList,
 * and the closing flag keeps the removal to one call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class Notification : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private Button callbackBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private float CloseDuration;
    [SerializeField]
    private float OpenDuration;
    [SerializeField]
    private float lifeTime;

    /// <summary>
    /// Slot index; the manager removes by this value, so it must match the notification's index in
    /// the manager's list.
    /// </summary>
    private int positionInList;

    private bool closing;

    public void InitNotification(int positionIndex, string description, string closeBtnText = null)
    {
        SetInitPosition(positionIndex);
        text.text = description;
        InitButtons(null, closeBtnText);
        // Only this overload starts the lifetime timer, so notifications with a callback button
        // stay until a button is pressed.
        StartCoroutine(AutoClose());
    }

    public void InitNotification(int positionIndex, string description, string callbackBtnText, UnityAction callback, string closeBtnText = null)
    {
        SetInitPosition(positionIndex);
        text.text = description;
        InitButtons(callbackBtnText, closeBtnText);
        // The caller's callback is added before the close listener, so it runs first on each
        // click.
        callbackBtn.onClick.AddListener(callback);
        callbackBtn.onClick.AddListener(OnCallbackButtonClick);
    }

    public void InitNotification(int positionIndex, string description, string callbackBtnText, UnityAction callback, string closeBtnText, UnityAction callbackClose)
    {
        InitNotification(positionIndex, description, callbackBtnText, callback, closeBtnText);
        closeBtn.onClick.AddListener(callbackClose);
    }

    private void SetInitPosition(int positionIndex)
    {
        positionInList = positionIndex;
        // Slot index times the item's own height, downward: index 2 with height 60 sits at y =
        // -120.
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,
            -positionIndex * gameObject.GetComponent<RectTransform>().rect.height,
            0);
    }

    public int GetPositionInList()
    {
        return positionInList;
    }

    public void UpdatePositionInList(int positionIndex)
    {
        positionInList = positionIndex;
        // Tweens to the new slot over CloseDuration instead of jumping.
        gameObject.GetComponent<RectTransform>().DOAnchorPosY(
        -positionIndex * gameObject.GetComponent<RectTransform>().rect.height,
        CloseDuration).SetEase(Ease.InOutQuad);
    }

    private void InitButtons(string callbackBtnText, string closeBtnText)
    {
        if(callbackBtnText == null && closeBtnText == null)
        {
            // With neither text given, the whole Btns child is hidden; otherwise each null text
            // hides only its own button.
            transform.Find("Btns").gameObject.SetActive(false);
            return;
        }
        SetButtonText(callbackBtnText, callbackBtn);
        SetButtonText(closeBtnText, closeBtn);
    }

    private void SetButtonText(string text, Button button)
    {
        if(text == null)
        {
            button.gameObject.SetActive(false);
            return;
        }
        button.GetComponentInChildren<Text>().text = text;
    }

    // Start is called before the first frame update
    void Start()
    {
        closeBtn.onClick.AddListener(OnCloseButtonClick);
        // From() makes the tween start at x equal to the rect's width and end at the current x, so
        // the item slides in from the right.
        gameObject.GetComponent<RectTransform>().DOAnchorPosX(
           gameObject.GetComponent<RectTransform>().rect.width,
           OpenDuration).SetEase(Ease.OutQuad).From();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(lifeTime);
        Close(true);
    }

    private void Close(bool hideAnimation = false)
    {
        // Only the first close counts, so the notification is removed once.
        if (closing)
        {
            return;
        }
        closing = true;
        if(hideAnimation){
            gameObject.GetComponent<RectTransform>().DOAnchorPosX(
               gameObject.GetComponent<RectTransform>().rect.width,
               CloseDuration).SetEase(Ease.InQuad);
        }
        // OnClosed runs only after the fade, so the object is destroyed once it is invisible.
        gameObject.GetComponent<CanvasGroup>().DOFade(0, CloseDuration).OnComplete(OnClosed);
    }

    private void OnClosed()
    {
        NotificationManager.Instance.RemoveNotification(this);
    }

    void OnCallbackButtonClick()
    {
        Close(false);
    }

    void OnCloseButtonClick()
    {
        Close(false);
    }
}
