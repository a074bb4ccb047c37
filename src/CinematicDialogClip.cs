/*
 * Timeline clip asset for one dialog line. In CreatePlayable the inspector fields are copied onto
 * a new CinematicDialogBehaviour, along with the PlayableDirector found on the owner object. The
 * created behaviour is kept in theBehaviour so other code can reach it. The clip reports a fixed
 * 0.5 second duration and no clip capabilities.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CinematicDialogClip : CharacterClip
{
#pragma warning disable 649
	public string textToDisplay;
	public string localizationId;
	public int pointerIndex = 0;
	public float anchorOffset = 0;
	public string overrideAnchor;
	public bool moveMouthOfCharacter;
	[HideInInspector]
	public CinematicDialogBehaviour theBehaviour;
#pragma warning restore 649
	[Tooltip("in milliseconds.")]
	public int			moveMouthDuration				=	1000;

	public bool upsideDown;
	public bool doesntPause = false;
	public bool overrideBalloonType;
	public int balloonPrefabIndex;
	public DialogBalloon balloonPrefab;
	public DialogBalloon.eTypeOfDialog TypeOfDialog;
	public Sprite characterSprite = null;
	public string characterName;
	public string phoneTimeText;
	public TimelineAsset timelineAsset;
	public string hintButtonName;
	/// <summary>
	/// Private and not serialized, so it always starts as a default behaviour; every authored
	/// setting reaches the playable only through the copies in CreatePlayable.
	/// </summary>
	private CinematicDialogBehaviour template = new CinematicDialogBehaviour ();

	// ClipCaps defines what kind of extrapolation options will show up in the timeline
	public ClipCaps clipCaps
	{
		get { return ClipCaps.None; }
	}

	/// <summary>
	/// Timeline uses this as the clip's initial length on the track.
	/// </summary>
	public override double duration { get { return 0.5;} }

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		// instantiate behaviour
		var playable = ScriptPlayable<CinematicDialogBehaviour>.Create(graph, template);
		// keep a link to the instantiated behaviour in theBehaviour
		theBehaviour = playable.GetBehaviour();

		theBehaviour.textToDisplay = textToDisplay;

		// the anchorOffset is the direction and offset from the anchor than can be set in the
		// inspector.
		theBehaviour.anchorOffset = anchorOffset;

		theBehaviour.pointerIndex = pointerIndex;
		theBehaviour.overrideBalloonType = overrideBalloonType;
		theBehaviour.overrideAnchor = overrideAnchor;
		theBehaviour.balloonPrefab = balloonPrefab;
		theBehaviour.balloonPrefabIndex = balloonPrefabIndex;
		theBehaviour.characterName = characterName;
		theBehaviour.characterSprite = characterSprite;
		theBehaviour.phoneTimeText = phoneTimeText;
		theBehaviour.TypeOfDialog = TypeOfDialog;
		theBehaviour.TimelineAsset = timelineAsset;
		theBehaviour.hintButtonName = hintButtonName;
		theBehaviour.localizationID = localizationId;

		theBehaviour.doesntPause = doesntPause;

		theBehaviour.upsideDown = upsideDown;
		// Null if the owner object has no PlayableDirector component.
		theBehaviour.director = owner.GetComponent<PlayableDirector>();
		theBehaviour.overrideMouthMovementOfCharacter = moveMouthOfCharacter;

		if (moveMouthOfCharacter)
			theBehaviour.moveMouthDuration = moveMouthDuration;
		return playable;
	}
}
