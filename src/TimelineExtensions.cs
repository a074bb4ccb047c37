/*
 * Extension method that rebinds each output track of a director's Timeline to a scene object with
 * the same name as the track's parent. Candidates come from RebindTracksObjectList, keyed by name,
 * with GameObject.Find as a fallback. Each track is then bound to either the GameObject or the
 * component that its TrackBindingTypeAttribute names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public static class TimelineExtensions
{
    public static void RebindTracks(this PlayableDirector director)
    {
        Debug.Log("PlayableDirector.RebindTracks");
        var asset = director.playableAsset as TimelineAsset;
        if (asset == null)
        {
            Debug.Log("Timeline asset is null");
            return;
        }
        
        // Add throws if two rebindable objects share a name.
        var dictObjects = new Dictionary<string, GameObject>();

        foreach (var go in RebindTracksObjectList.GetAllRebindableObjects())
            dictObjects.Add(go.name, go);
	    
        foreach (var track in asset.GetOutputTracks())
        {
            // A cached object that has been destroyed compares as null in Unity, so it is treated
            // as missing and looked up again.
            if(dictObjects.TryGetValue(track.parent.name, out var go) && !go)
                Debug.LogWarning("Found an old object for " + track.parent.name + " in dictionnary");
            
            // If object is not in the cache, get lost
            if (!go)
            {
                Debug.Log(track.parent.name + " not in dictionnary");
                // Find returns only active objects, and a hit is cached for later tracks with the
                // same parent.
                go = GameObject.Find(track.parent.name);
                if (go && go.name != track.parent.name)
                    Debug.LogError("What ? looking for " + track.parent.name + " found " + go.name + " UR KIDDIN UNITY ?");

                if(go)
                {
                    Debug.Log("Added " + go + " in dictionnary");
                    dictObjects[track.parent.name] = go;
                }
            }

            if (!go)
            {
                Debug.LogError("Director controller couldn't find an object named '" + track.parent.name + "'");
                continue;
            }
            
            var attributes = track.GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true).FirstOrDefault() as TrackBindingTypeAttribute;
            if (attributes != null)
            {
                // The track is asking for a component on the object
                if (attributes.type != typeof(GameObject))
                {
                    // GetComponent returns null when the object lacks the requested type, and the
                    // track is then bound to null.
                    director.SetGenericBinding(track, go.GetComponent(attributes.type));
                }
                else
                    director.SetGenericBinding(track, go);
            }
            else
                Debug.LogWarning("Couldn't rebind track with name : " + track.name);
        }
    }
}
