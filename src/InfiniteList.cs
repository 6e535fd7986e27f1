/*
 * Resolves when the steps of its child list items, joined in hierarchy order, spell the serialized
 * code; any item's change runs CheckSuccess.
 */
using UnityEngine;

public class InfiniteList : ChallengeResolve
{

    [SerializeField]
    private string code = "";

    private string currentCode = "";
    private InfiniteListItem[] Lists;

    private void Start()
    {
        // The order of this array is the digit order of the built code.
        Lists = GetComponentsInChildren<InfiniteListItem>();
        for (int i = 0; i < Lists.Length; i++)
        {
            Lists[i].OnChange += OnListChanged;
        }
    }

    private void OnListChanged(InfiniteListItem ListItem)
    {
        CheckSuccess();
    }

    public override bool IsResolved()
    {
        currentCode = "";
        for(int i = 0; i < Lists.Length; i++)
        {
            // Steps 1, 4 and 2 build 142, which is compared as text with code.
            currentCode += Lists[i].Step.ToString();
        }
        return currentCode == code;
    }

    public void TestSuccess()
    {
        Debug.Log("Success " + currentCode);
    }

    public void TestFail()
    {
        Debug.Log("Fail " + currentCode);
    }

}
