/*
 * Replaces the button's click handling so onClick fires only when ClickCount clicks arrive with
 * gaps under 0.3 seconds. A shared coroutine zeroes the running count once a gap runs out, so a
 * single click invokes nothing unless ClickCount is 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultipleClickButton : Button
{

    public int ClickCount;
    private float interval = 0.3f;

    private int currentCount;

    private Coroutine coroutine;

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        // With ClickCount 3, clicks at 0, 0.2 and 0.4 seconds fire onClick, while a 0.3-second
        // pause first makes counting start again from zero.
        currentCount++;
        if (currentCount < ClickCount)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            coroutine = StartCoroutine(CancelInterval());
        }
        else if (currentCount == ClickCount)
        {
            // The count is not reset here; clicks after the target do nothing until the window,
            // started again here, runs out.
            coroutine = StartCoroutine(CancelInterval());
            onClick.Invoke();
        }
    }

    private IEnumerator CancelInterval()
    {
        yield return new WaitForSeconds(interval);
        currentCount = 0;
    }
}
