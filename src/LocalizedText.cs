/*
 * Puts the localized string for its key into the TextMeshPro or legacy text on the same
 * GameObject. Awake wraps the text component and starts a refresh. Each refresh is a coroutine
 * that waits until LocalizationManager is ready, writes the text and then notifies the registered
 * callback. If the lookup or the write throws, the key itself is shown and the object's path is
 * logged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string localizationKey;

    public string LocalizationKey
    {
        get { return localizationKey; }
    }

    VersatileTextComponent textComponent;

    UnityAction<LocalizedText> TextInvalidatedCallback;

    private void Awake()
    {
        InitTextComponent();

        InvalidateText();
    }

    void InitTextComponent()
    {
        if(textComponent == null)
        {
            textComponent = new VersatileTextComponent(gameObject);
        }
    }

    private void OnValidate()
    {
    }

    public void SetLocalizationKey(string key)
    {
        localizationKey = key;
        InvalidateText();
    }

    /// <summary>
    /// Each call starts its own coroutine; calls made before the manager is ready all wait, then
    /// read the key current at that moment.
    /// </summary>
    public void InvalidateText()
    {
        StartCoroutine(UpdateText());
    }

    IEnumerator UpdateText()
    {
        while (!LocalizationManager.Instance.IsReady())
        {
            yield return null;
        }

        try
        {
            textComponent.text = LocalizationManager.Instance.GetTextForKey(localizationKey);

            if(TextInvalidatedCallback != null)
            {
                TextInvalidatedCallback.Invoke(this);
            }
        }
        catch (System.Exception e)
        {
            SetText(localizationKey);
            Debug.LogWarning("Localization error on GameObject : " + Prilalia.Utils.GetGameObjectPath(gameObject));
            Debug.LogWarning(e.Message);
        }
    }

    private void SetText(string text)
    {
        textComponent.text = text;
    }

    public void OnTextInvalidated(UnityAction<LocalizedText> callback)
    {
        TextInvalidatedCallback -= callback;
        TextInvalidatedCallback += callback;
    }

    /// <summary>
    /// Writes bypass localization, and the next InvalidateText overwrites them.
    /// </summary>
    public string Text
    {
        get { return textComponent.text; }
        set { textComponent.text = value; }
    }
}
