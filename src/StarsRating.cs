/*
 * Shows a rating as child star images: the first _rate children in hierarchy order get
 * ActiveSprite and the rest get InactiveSprite. The display is redrawn on Start, on each editor
 * change and whenever Rate is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarsRating : MonoBehaviour
{
    [SerializeField] private Sprite ActiveSprite;
    [SerializeField] private Sprite InactiveSprite;

    [SerializeField] private int _rate;
    
    public int Rate
    {
        get
        {
            return _rate;
        }
        
        set
        {
            _rate = value;
            InitRating();
        }
    }

    private void Start()
    {
        InitRating();
    }
    
    private void OnValidate()
    {
        InitRating();
    }

    private void InitRating()
    {
        int index = 0;
        foreach (Transform uiStar in transform)
        {
            // Rate 3 with five stars gives three active and two inactive. Zero or a negative value
            // leaves all inactive, and a value above the child count makes all active.
            if (index < _rate)
            {
                uiStar.GetComponent<Image>().sprite = ActiveSprite;
            }
            else
            {
                uiStar.GetComponent<Image>().sprite = InactiveSprite;
            }

            index++;
        }
    }
}
