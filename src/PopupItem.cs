/*
 * Pairs a popup prefab with optional text. Init writes non-null text into the instance's
 * Description child through its TextMeshProUGUI, and custom prefabs pass null to skip that.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupItem
{
    public GameObject prefab;

    public string Description;

    public PopupItem(GameObject prefab, string Description)
    {
        this.prefab = prefab;
        this.Description = Description;
    }

    public void Init(GameObject instance)
    {
        if(this.Description!=null){
            Transform DescriptionTransform = instance.transform.Find("Description");
            DescriptionTransform.GetComponent<TextMeshProUGUI>().text = this.Description;
        }
        
    }

}
