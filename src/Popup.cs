/*
 * Starts a panel transparent, fades it in on Start, and when the close button is pressed fades it
 * out before passing itself to the callbacks given through OnClose; PopupManager destroys it
 * there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup : MonoBehaviour
{
    [SerializeField]
    private Button CloseButton;

    private Action<Popup> CloseCallback;

    void Awake()
    {
        GetComponent<CanvasGroup>().alpha=0;
    }

    void Start(){
        CloseButton.onClick.AddListener(Close);
        GetComponent<CanvasGroup>().DOFade(1,0.3f).SetEase(Ease.InOutQuint);
    }


    void Close(){
        GetComponent<CanvasGroup>().DOFade(0,0.3f).SetEase(Ease.InOutQuint).OnComplete(OnClosed);
    }

    void OnClosed(){
        CloseCallback(this);
    }

    public void OnClose(Action<Popup> callback){
       CloseCallback+=callback; 
    }
}
