/*
 * Keeps a singleton stack of notifications on an overlay canvas it builds in Start, instantiating
 * each one from the Notification resource prefab. Each item's list index is its slot, and removal
 * uses the item's stored slot, destroys it and renumbers the rest so they slide up.
 */
using Prilalia.DesignPatterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotificationManager : Singleton<NotificationManager>
{
    private List<Notification> notifications = new List<Notification>();
    private void Start()
    {
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // A high sorting order draws these notifications above overlay canvases with lower orders,
        // and the GraphicRaycaster lets their buttons receive clicks.
        canvas.sortingOrder = 3000;
        gameObject.AddComponent<GraphicRaycaster>();
    }

    public void AddNotification(string description, string closeBtnText = null)
    {
        GameObject notification = Instantiate(Resources.Load<GameObject>("Notification"), transform);
        // The current count is the new slot: with two shown, the new one gets slot 2, below them.
        notification.GetComponent<Notification>().InitNotification(notifications.Count, description, closeBtnText);
        StoreNotification(notification.GetComponent<Notification>());
    }

    public void AddNotification(string description, string callbackBtnText, UnityAction callback, string closeBtnText = null)
    {
        GameObject notification = Instantiate(Resources.Load<GameObject>("Notification"), transform);
        notification.GetComponent<Notification>().InitNotification(notifications.Count, description, callbackBtnText, callback, closeBtnText);
        StoreNotification(notification.GetComponent<Notification>());
    }

    public void AddNotification(string description, string callbackBtnText, UnityAction callback, string closeBtnText, UnityAction callbackClose)
    {
        GameObject notification = Instantiate(Resources.Load<GameObject>("Notification"), transform);
        notification.GetComponent<Notification>().InitNotification(notifications.Count, description, callbackBtnText, callback, closeBtnText, callbackClose);
        StoreNotification(notification.GetComponent<Notification>());
    }

    private void StoreNotification(Notification notification)
    {
        notifications.Add(notification);
    }

    public void RemoveNotification(Notification notification)
    {
        notifications.RemoveAt(notification.GetPositionInList());
        Destroy(notification.gameObject);
        UpdateNotificationList();
    }

    public void UpdateNotificationList()
    {
        // Removing slot 0 of three turns the former slots 1 and 2 into 0 and 1, which keeps slot
        // and list index equal.
        for(int i=0; i < notifications.Count; i++)
        {
            notifications[i].UpdatePositionInList(i);
        }
    }
}
