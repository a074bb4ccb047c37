// Game class (was missing from the tree): the timed notes written for one timeline, shown by
// CinematicCommentsManager while it plays.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;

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
