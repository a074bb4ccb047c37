using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene objects timeline tracks can be bound to (characters, camera groups, cameras), each
/// name once, the first found winning.
/// </summary>
public static class RebindTracksObjectList
{
    public static IEnumerable<GameObject> GetAllRebindableObjects()
    {
        var names = new HashSet<string>();
        var result = new List<GameObject>();
        void AddAll<T>() where T : Component
        {
            foreach (T component in Object.FindObjectsOfType<T>())
            {
                if (component && names.Add(component.gameObject.name))
                {
                    result.Add(component.gameObject);
                }
            }
        }

        AddAll<CharacterBehaviour>();
        AddAll<CameraGroup>();
        AddAll<Camera>();
        return result;
    }
}
