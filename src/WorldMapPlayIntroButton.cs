/*
 * Exposes a button-press handler whose body performs no action.
 */
using UnityEngine;

public class WorldMapPlayIntroButton : MonoBehaviour
{
    public void OnButtonPressed()
    {
    
    }
}
