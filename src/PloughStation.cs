/*
 * Station whose occupant, an ox, pulls a plough after each finished gesture of the station's
 * simple game. The OxWalk coroutine attaches the plough prop and rope tip to bones found by path
 * on the occupant, then walks the ox left for a set distance and turns it around. It next returns
 * the rope tip, hides the plough and walks the ox right for another distance. Finally it stops the
 * plough animation and resets the ox's local position.
 */
using System.Collections;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class PloughStation : Station {
	[BoxGroup("PloughStuff")] [SerializeField] private Transform _plough3DProp;
	[BoxGroup("PloughStuff")] [SerializeField] private Transform _ploughRopeTip;
	[BoxGroup("PloughStuff")] [BoxGroup("PloughStuff")] [SerializeField] private SimpleGame _ploughSimpleGame;
	[BoxGroup("PloughStuff")] [SerializeField] private TimedAnimation _oxPloughAnimation;
	/// <summary>
	/// Both paths are relative to the occupant's transform and passed to Transform.Find, which
	/// returns null for a path that doesn't match the hierarchy.
	/// </summary>
	[BoxGroup("PloughStuff")] [SerializeField] private string _oxPloughAnker = "Character/PloughAnchor";
	[BoxGroup("PloughStuff")] [SerializeField] private string _oxRopeAnchor = "Character/OX_Rig_Group/Root_JNT/Root_JNT 1/Spine_1_JNT/Spine_2_JNT/Spine_3_JNT/Chest_JNT/Head_JNT/PullingHorn_JNT";
	[BoxGroup("PloughStuff")] [SerializeField] private float _oxWalkSpeed;
	/// <summary>
	/// Distances in world units along x, covered at _oxWalkSpeed times the level delta time per
	/// frame.
	/// </summary>
	[BoxGroup("PloughStuff")] [SerializeField] private int _oxWalkDistanceLeft;
	[BoxGroup("PloughStuff")] [SerializeField] private int _oxWalkDistanceRight;
	[BoxGroup("PloughStuff")] [SerializeField] private GameObject _deactivatePloughProp;

	private SpriteRenderer _spriteRenderer;
	
	protected override void OnEnable() {
		base.OnEnable();
		GameEventSystem.Events.simpleGameGestureFinished.AddListener(OnSimpleGameGestureFinished,context: this);
	}

	protected override void OnDisable() {
		base.OnDisable();
		GameEventSystem.Events.simpleGameGestureFinished.RemoveListener(OnSimpleGameGestureFinished);
	}

	private void OnSimpleGameGestureFinished(SimpleGame arg0) {
		// Only gestures of this station's own plough game start a walk, and only while an occupant
		// is present.
		if(arg0 != _ploughSimpleGame || occupant == null) return;
		StartCoroutine("OxWalk");
	}

	IEnumerator OxWalk() {
		EnableHitbox(false);
		// Saved so the rope tip can go back under its original parent after the left walk.
		var ropeTipParent = _ploughRopeTip.parent;
		
		_deactivatePloughProp.SetActive(false);
		
		//unparent plough from station -> parent it to ox
		_plough3DProp.parent = occupant.transformCached.Find(_oxPloughAnker);
		_plough3DProp.localPosition = Vector3.zero;
		_plough3DProp.localRotation = Quaternion.identity;
		_plough3DProp.localScale = Vector3.one;
		_ploughRopeTip.parent = occupant.transformCached.Find(_oxRopeAnchor);
		
		_plough3DProp.gameObject.SetActive(true);

		this.DelayExec(0.3f, () => {
			_oxPloughAnimation.StartPlayOn(occupant.Character);
		});

		var walkedDistance = 0f;
		var ox = occupant.Character.characterTransform;
		
		// A look-at target far along negative x, matching the direction of the left walk.
		occupant.Character.lookAtTarget = new Vector3(-100,0,0);
		
		while (walkedDistance < _oxWalkDistanceLeft) {
			yield return null;
			// The step is negative to move left, and walkedDistance adds its size. Example: speed
			// 2 and delta 0.5 add 1 per frame, so a left distance of 3 takes three frames.
			var dist = -_oxWalkSpeed * LevelScheduler.floatLevelDeltaTime;
			
			walkedDistance += -dist;
			
			ox.position = ox.position.AddX(dist);
		}

		walkedDistance = 0;
		// Turns the ox 180 degrees around y before the walk back.
		ox.localEulerAngles += new Vector3(0,180,0);
		
		occupant.Character.lookAtTarget = new Vector3(100,0,0);

		//unparent plough from ox -> parent it to station
		_ploughRopeTip.parent = ropeTipParent;
		
		// Unparented to the scene root and hidden, so the plough no longer follows the ox.
		_plough3DProp.parent = null;
		_plough3DProp.gameObject.SetActive(false);

		while (walkedDistance < _oxWalkDistanceRight) {
			yield return null;
			var dist = _oxWalkSpeed * LevelScheduler.floatLevelDeltaTime;
			
			walkedDistance += dist;
			
			ox.position = ox.position.AddX(dist);
		}
		
		_oxPloughAnimation.StopPlayOn(occupant.Character, false);
		
		// Returns the ox to its parent's origin, cancelling the x offset left by the two walks.
		ox.localPosition = Vector3.zero;
	}




	void Awake() {
		_spriteRenderer = this.GetComponent<SpriteRenderer>();
	}
}
