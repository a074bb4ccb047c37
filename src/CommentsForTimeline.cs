using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// The timed notes written for one timeline, shown by CinematicCommentsManager while it plays.
/// </summary>
[Serializable]
public class CommentsForTimeline
{
    public TimelineAsset timeLine;
    [SerializeField] private List<CinematicComment> comments = new List<CinematicComment>();

    public void GetComments(List<CinematicComment> list)
    {
        if (comments != null)
        {
            list.AddRange(comments);
        }
    }
}
