/*
 * Resolves when the child wheels' steps, joined in hierarchy order, equal the serialized code;
 * every wheel change runs CheckSuccess.
 */
using UnityEngine;

public class MultipleSlotWheels : ChallengeResolve
{

    [SerializeField]
    private string code = "";

    private SlotWheel[] SlotWheels;


    void Start()
    {
        SlotWheels = GetComponentsInChildren<SlotWheel>();
        for (int i = 0; i < SlotWheels.Length; i++)
        {
            SlotWheels[i].OnChange += OnWheelChanged;
        }
    }

    private void OnWheelChanged(SlotWheel slotWheel)
    {
        CheckSuccess();
    }

    public override bool IsResolved()
    {
        string currentCode = "";
        for (int i = 0; i < SlotWheels.Length; i++)
        {
            // Steps 0, 7 and 3 build 073, so leading zeros count.
            currentCode += SlotWheels[i].GetStep().ToString();
        }
        return currentCode == code;
    }
}
