/*
 * Shows timed text comments while a cinematic plays. Each CinematicCommentsManager asset holds
 * comment lists per timeline. When the editor-pref flag useCinematicComments is set, Play loads
 * every manager from Resources, gathers the comments for the director's timeline into one shared
 * static list and sorts it. Tick compares them with the director's time, displaying and removing
 * each comment once its time has passed, and Stop drops the list. Tick does nothing until Play has
 * found at least one comment.
 */
using System;
using System.Collections.Generic;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CinematicComment : IComparable<CinematicComment>
{
	[SerializeField]
	private	string		_comment;
	public	string		comment {
		get { return _comment; }
	}
	[SerializeField]
	private	double		_time;
	public	double		time {
		get { return _time; }
	}

	[SerializeField]
	private	CinematicCommentsManager	myManager;

	public double Distance(double currentTime)
	{
		return Math.Abs(currentTime - time);
	}

	public CinematicComment(double time, CinematicCommentsManager manager, string comment)
	{
		this.myManager = manager;
		this._time = time;
		this._comment = comment;
	}

	public int CompareTo(CinematicComment other)
	{
		// Times are compared in hundredths truncated to int, so comments less than 0.01 s apart
		// fall back to ordinal text order. Other minus this sorts later times first: this = 2.5,
		// other = 1.0 gives 100 - 250 = -150, so 2.5 comes before 1.0.
		int result = (int)(other.time * 100 - this.time * 100);
		if (result != 0)
			return result;
		return String.CompareOrdinal(this.comment, other.comment);
	}
}

public class CinematicCommentsManager : ScriptableObject
{
	[SerializeField]
	private		List<CommentsForTimeline>			cinematicCommentsList;
	private		CommentsForTimeline					commentsForTimeline;
	private		static List<CinematicComment>		commentsToPlay;
	[ELRENOR.EditorPrefs]
	private		static bool							useCinematicComments;

	private void GetCommentsForTimeline(TimelineAsset timeline)
	{
		if (!timeline)
		{
			this.commentsForTimeline = null;
			return;
		}

		// The previous lookup is reused while the same timeline is requested.
		if (this.commentsForTimeline != null && this.commentsForTimeline.timeLine == timeline)
		{
			return;
		}
		
		this.commentsForTimeline = null;
		// If several entries match the timeline, the last one in the list is kept.
		foreach (CommentsForTimeline commentsForTimeline in this.cinematicCommentsList)
		{
			if (commentsForTimeline.timeLine == timeline)
			{
				this.commentsForTimeline = commentsForTimeline;
			}
		}
	}

	private void GetCommentsToPlay(PlayableDirector director, List<CinematicComment> list)
	{
		GetCommentsForTimeline(director.playableAsset as TimelineAsset);
		if (this.commentsForTimeline != null)
			this.commentsForTimeline.GetComments(list);
	}

	public static void Play(PlayableDirector director)
	{
		if (!useCinematicComments)
		{
			commentsToPlay = null;
			return;
		}
		Stop();
		List<CinematicCommentsManager> commentsManagers = new List<CinematicCommentsManager>();
		// An empty path loads every CinematicCommentsManager asset in any Resources folder.
		commentsManagers = Resources.LoadAll<CinematicCommentsManager>("").ToList();
		commentsToPlay = new List<CinematicComment>();
		for (int i = commentsManagers.Count; --i >= 0;)
		{
			commentsManagers[i].GetCommentsToPlay(director, commentsToPlay);
		}
		// An empty result is stored as null so Tick returns at once.
		if (commentsToPlay.Count > 0)
			commentsToPlay.Sort();
		else
			commentsToPlay = null;
	}

	public static void Tick(PlayableDirector director)
	{
		if (commentsToPlay == null)
			return;
		// Walking backward keeps RemoveAt from skipping entries; with the descending sort, the
		// earliest comments sit at the end.
		for (int i = commentsToPlay.Count; --i >= 0;)
		{
			CinematicComment comment = commentsToPlay[i];
			// Strictly earlier: a comment at 3.0 is shown on the first tick where the director
			// time is above 3.0, then removed so it shows once.
			if (comment.time < director.time)
			{
				ELRENOR.CheatMessages.Display(comment.comment);
				commentsToPlay.RemoveAt(i);
			}
		}
	}
	public static void Stop()
	{
		commentsToPlay = null;
	}
}
