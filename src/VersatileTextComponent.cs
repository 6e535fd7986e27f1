/*
 * Wraps whichever text component a GameObject has, TextMeshPro UI text or legacy UI Text, and
 * prefers TextMeshPro when both exist. Components are looked up once at construction; when neither
 * exists, reads return an empty string and writes do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VersatileTextComponent
{
    TextMeshProUGUI textComponentTmp;
    Text textComponent;

    public VersatileTextComponent(GameObject go)
    {
        textComponentTmp = go.GetComponent<TextMeshProUGUI>();
        textComponent = go.GetComponent<Text>();
    }

    public string text
    {
        get { return GetText(); }
        set
        {
            if(textComponentTmp != null)
            {
                textComponentTmp.text = value;
            }
            else if (textComponent != null)
            {
                textComponent.text = value;
            }
        }
    }

    private string GetText()
    {
        if(textComponentTmp != null)
        {
            return textComponentTmp.text;
        }
        else if (textComponent != null)
        {
            return textComponent.text;
        }

        return "";
    }
}
