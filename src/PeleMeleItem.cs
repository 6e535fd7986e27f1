/*
 * A toggle button labelled with its GameObject name: each click flips Active, fades the label to
 * the active or inactive colour and raises OnChange.
 */
using UnityEngine;
using UnityEngine.UI;


public class PeleMeleItem : MonoBehaviour
{

    [SerializeField]
    private Color ActiveColor;
    [SerializeField]
    private Color InactiveColor;
    private bool _active;
    private Text Text;
    public System.Action<PeleMeleItem> OnChange;

    void Start()
    {
        Init();
        GetComponent<Button>().onClick.AddListener(OnBtnClick);
        Text = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Relabels the button in the editor when inspector values change.
    /// </summary>
    private void OnValidate()
    {
        Init();
    }

    private void Init()
    {
        GetComponentInChildren<Text>().text = gameObject.name;
    }

    private void OnBtnClick()
    {
        _active = !_active;
        ChangeTextColor();
        OnChange?.Invoke(this);
    }

    private void ChangeTextColor()
    {
        if(_active)
        {
            // Fades over 0.3 s ignoring time scale, alpha included.
            Text.CrossFadeColor(ActiveColor, 0.3f, true, true);
        }
        else
        {
            Text.CrossFadeColor(InactiveColor, 0.3f, true, true);
        }
    }

    public bool Active => _active;
}
