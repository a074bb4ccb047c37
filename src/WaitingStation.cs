/*
 * A seat for waiting customers. It hosts no simple games, is never open to heroes, passes hover
 * only to an occupant, has no error blink or click sound, and uses the sit icon.
 */
using UnityEngine;

public class WaitingStation : Station
{
    protected override bool CanHostSimpleGames()
    {
        return false;
    }

    public override bool AccessibleByHero()
    {
        return false;
    }

    public override void OnPointerEnter()
    {
        if (IsOccupied())
            occupant.OnPointerEnter();
    }

    public override void OnPointerExit()
    {
        if (IsOccupied())
            occupant.OnPointerExit();
    }

    public override void ErrorBlink()
    {
        
    }

    protected override void OnClickedSFX()
    {
        
    }
    
    public override string treatmentIcon()
    {
        return "sit";
    }
}
