/*
 * Mortar that accepts a herb dropped within 1.5 units of it and remembers it until OnHerbDone
 * clears it.
 */
using UnityEngine;

public class Motar : MinigameBehaviour<GrindHerbsMinigame>
{
    private Herb CurrentHerb { get; set; }

    public void OnHerbDone()
    {
        CurrentHerb = null;
    }


    public bool CanSettle(Herb herb)
    {
        if (Vector3.Distance(transform.position, herb.transform.position) < 1.5f)
        {
            CurrentHerb = herb;
            return true;
        }
        
        return false;
    }
}
