/*
 * Resolves when the selected child items are exactly the GoodItems list. Each toggle updates a
 * count of selected items and, for good items, a count of selected good items, then runs
 * CheckSuccess.
 */
using System.Collections.Generic;
using UnityEngine;

public class PeleMele : ChallengeResolve
{

    [SerializeField]
    private List<PeleMeleItem> GoodItems = new List<PeleMeleItem>();

    private PeleMeleItem[] PeleMeleItems;
    private int SelectedItemsCount;
    private int SelectedGoodItemsCount;

    void Start()
    {
        PeleMeleItems = GetComponentsInChildren<PeleMeleItem>();

        for (int i = 0; i < PeleMeleItems.Length; i++)
        {
            // Whether an item is good is decided once here, by reference to the components in
            // GoodItems.
            if(GoodItems.Contains(PeleMeleItems[i]))
            {
                PeleMeleItems[i].OnChange += OnGoodItemChange;
            }
            else
            {
                PeleMeleItems[i].OnChange += OnItemChange;
            }
        }
    }

    private void OnItemChange(PeleMeleItem peleMeleItem)
    {
        if(peleMeleItem.Active)
        {
            // Counts every selected item, good or not.
            SelectedItemsCount++;
        }
        else
        {
            SelectedItemsCount--;
        }
        CheckSuccess();
    }

    private void OnGoodItemChange(PeleMeleItem peleMeleItem)
    {
        // Counts the good item first, so both CheckSuccess runs for a good item see current counts.
        if (peleMeleItem.Active)
        {
            SelectedGoodItemsCount++;
        }
        else
        {
            SelectedGoodItemsCount--;
        }
        OnItemChange(peleMeleItem);
        CheckSuccess();
    }

    public override bool IsResolved()
    {
        // With 3 good items, selecting those 3 and nothing else gives true; one extra item makes
        // the total 4 and gives false. An empty list resolves while nothing is selected.
        return GoodItems.Count == SelectedGoodItemsCount && GoodItems.Count == SelectedItemsCount;
    }

}
