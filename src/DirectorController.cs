using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Owns a PlayableDirector and binds its timeline's tracks to the scene objects named like the
/// track groups.
/// </summary>
[RequireComponent(typeof(PlayableDirector))]
public class DirectorController : MonoBehaviour
{
    private PlayableDirector _director;

    public PlayableDirector Director
    {
        get
        {
            if (!_director)
            {
                _director = GetComponent<PlayableDirector>();
            }
            return _director;
        }
    }

    public void RebindTracks()
    {
        Director.RebindTracks();
    }
}
