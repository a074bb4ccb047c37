/*
 * Loot that raises a cooking-ready event instead of a loot event, and that can only execute while
 * some cooker in the scene can cook and has a process for it.
 */
using ELRENOR;
using UnityEngine;

[System.Serializable]
public class CookingItem : LootObject
{
    SelfCookingItemButton[] cookers;

    public override bool CanExecute()
    {
        // The cookers are looked up once on the first call and then reused, so cookers created
        // later are not seen.
        if (cookers == null)
            cookers = GameObject.FindObjectsOfType<SelfCookingItemButton>();
        foreach (SelfCookingItemButton sib in cookers)
        {
            if (sib.CanCook())
            {
                SelfCookingItemButton.CookingProcess process = null;
                int processIndex = -1;
                sib.GetCookingProcess(this, ref process , ref processIndex);
                if (process != null)
                    return true;
            }
        }
        return false;
    }

    public override void Execute()
    {
        GameEventSystem.Events.cookingItemReady.Invoke(this);
    }
}
