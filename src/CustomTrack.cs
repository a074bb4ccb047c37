using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Base of the project's timeline tracks; a track binds to the scene object named like its group,
/// or to that object's component of the track's binding type.
/// </summary>
public abstract class CustomTrack : TrackAsset
{
    public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
    {
        base.GatherProperties(director, driver);
    }

    public void Bind(GameObject go, PlayableDirector director)
    {
        if (!go || !director)
        {
            return;
        }
        var binding = GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true).FirstOrDefault() as TrackBindingTypeAttribute;
        if (binding == null || binding.type == typeof(GameObject))
        {
            director.SetGenericBinding(this, go);
            return;
        }

        Component component = go.GetComponentInChildren(binding.type);
        if (!component)
        {
            Debug.LogError("Track " + name + " needs a " + binding.type.Name + " on " + go.name);
        }
        director.SetGenericBinding(this, component);
    }
}
