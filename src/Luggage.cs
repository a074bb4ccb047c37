/*
 * Defines a kind of luggage and creates its scene objects: a 3D prefab attached to customers, a
 * conveyor prefab, and per-minigame prefabs matched by minigame name. When no representation
 * matches, or the minigame is null, an error popup names the luggage and the minigame, and null is
 * returned.
 */
using System;

using ELRENOR;
using ELRENOR.Core;
using UnityEngine;


public class Luggage : ScriptableObject
{
    public CustomerConstraint luggageType;

    [Tooltip("The 3d object attached to Customers in the scene.")]
    [SerializeField]
    GameObject prefab3D;
    [Tooltip("The 3d object put on rolling bands.")]
    [SerializeField]
    MovingLuggage prefabConveyor;

    [Space(6f)]
    [Tooltip("This will be used for specific minigames.")]
    [SerializeField]    
    MiniGameRepresentation[] miniGames;

#region MiniGames

    public MovingLuggage InstantiateForConveyor(Transform parent)
    {
        return Instantiate(prefabConveyor, parent);
    }

    public GameObject InstantiateForGameIn3D(Transform parent)
    {
        return Instantiate(prefab3D, parent);
    }

    public GameObject InstantiateForMiniGame(Transform parent, MiniGame miniGame)
    {
        if(miniGame != null)
        {
            if (miniGames != null && miniGames.Length > 0)
            {
                foreach (MiniGameRepresentation gameRep in miniGames)
                {
                    // Compares asset names, not references, and returns the first matching entry.
                    if (gameRep.miniGameRef.name == miniGame.name)
                    {
                        return Instantiate(gameRep.prefab, parent);
                    }
                }
            }
        }

        {
            string miniGameName = miniGame != null ? miniGame.name : "null";
            TMPPopupDialog dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            dialog.Init((i)=> dialog.Close(), "Error", "Could not find a luggage representation of " + name + " for minigame " + miniGameName, "Ok");
        }
        return null;
    }

    [Serializable]
    public struct MiniGameRepresentation
    {
        public AssetReferenceByName miniGameRef;
        public GameObject prefab;
    }
#endregion
}
