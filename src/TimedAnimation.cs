/*
 * Describes an animation clip played on a Character through a SimpleAnimation component placed on
 * its animator object, with a duration, a crossfade length, a playback speed and prop settings.
 * Every play, stop and scrub method falls back to GameParameters.defaultWork when this value has
 * no clip. PlayOn runs the usual cycle: StartPlayOn crossfades in and attaches props, the
 * character waits the duration in level time, then Stop crossfades back to the Animator's current
 * clip, releases props and disables or destroys the component. SlerpAnim captures skeleton bone
 * poses so that a sampled clip pose can be blended in by a ratio.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

// A class to handle animation prefab attributes
[System.Serializable]
public struct TimedAnimation 
{
	/// <summary>
	/// Uses the same unit as WaitForDurationInLevel, which LoopProp feeds clip seconds times 1000,
	/// so the value is in milliseconds. A value of 0 makes PlayOn skip playing unless
	/// durationOffset makes it positive.
	/// </summary>
	[SerializeField]
	public int duration;
	[PickableAnimation("InGame")]
	[SerializeField]
	private AnimationClip clip;
	/// <summary>
	/// Crossfade time in seconds, which Stop also waits out. The attribute keeps values saved under
	/// the old fadeLength name.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("fadeLength")]
	[SerializeField]
	private float blendLength;
	/// <summary>
	/// Applied as the clip state's playback speed when play starts; SetDefault turns values of 0 or
	/// less into 1.
	/// </summary>
	[SerializeField]
	private float speed;
	[SerializeField]
	private AnimationPropsSettings[] propsSettings;
	[SerializeField]
	[HideInInspector]
	private bool initialized;
	/// <summary>
	/// Holds the loop coroutines started by StartPlayOn. TimedAnimation is a struct, so the list
	/// belongs to the copy that started play, and only RemoveProps on that same copy can stop them.
	/// </summary>
	private Boo.Lang.List<Coroutine> _loopPropCoroutines;

	#region SlerpAnim
	/// <summary>
	/// Lets callers blend toward a sampled pose without access to the private SlerpAnim.
	/// </summary>
	public interface IInterpolable
	{
		void Interpolate( float f );
	}
	
	/// <summary>
	/// Holds one SlerpInfo per transform under the character's Skeleton object, including that
	/// object itself, so a whole pose can be captured and blended.
	/// </summary>
	private class SlerpAnim : IInterpolable
	{
		private readonly SlerpInfo[] list;
		public readonly Character character;
		public SlerpAnim(Character character)
		{
			this.character = character;

			Transform[] transforms = character.transform.FindRecursive("Skeleton").GetComponentsInChildren<Transform>();
			list = new SlerpInfo[transforms.Length];

			for (int i = 0; i < transforms.Length; i++)
			{
				list[i] = new SlerpInfo(transforms[i]);
			}
		}

		public void SetStart ()
		{
			int i = list.Length;
			while (--i >= 0)
				list[i].SetStart();
		}

		/// <summary>
		/// After recording the end poses, snaps the bones back to the start, so the sampled pose is
		/// reached only through Interpolate.
		/// </summary>
		public void SetEnd ()
		{
			int i = list.Length;
			while (--i >= 0)
				list[i].SetEnd();

			Interpolate(0);
		}

		public void Interpolate (float f)
		{
			foreach (var item in list)
				item.Slerp(f);
		}

		/// <summary>
		/// Stored in an array and changed only through list[i], so SetStart and SetEnd update the
		/// element in place. Changes made through a foreach copy would be lost.
		/// </summary>
		private struct SlerpInfo
		{
			public Transform bone;
			public Quaternion startRot, endRot;
			public Vector3 startPos, endPos;
			public bool turned, moved;

			public SlerpInfo(Transform bone)
			{
				this.bone = bone;
				endRot = startRot = bone.localRotation;
				endPos = startPos = bone.localPosition;
				turned = false;
				moved = false;
			}

			public void SetStart ()
			{
				startRot = bone.localRotation;
				startPos = bone.localPosition;
			}

			/// <summary>
			/// Bones whose rotation or position did not change are flagged off, and Slerp leaves
			/// them alone.
			/// </summary>
			public void SetEnd ()
			{
				var currentRot = bone.localRotation;
				turned = currentRot != startRot;
				var currentPos = bone.localPosition;
				moved = currentPos != startPos;

				if(!turned && !moved)
					return;

				if(turned)
					endRot = currentRot;
				if(moved)
					endPos = currentPos;
			}

			public void Slerp (float f)
			{
				// For example, f = 0.5 puts each flagged bone halfway between its start and end.
				if(turned)
					bone.localRotation = Quaternion.Slerp(startRot, endRot, f);
				if(moved)
					bone.localPosition = Vector3.Lerp(startPos, endPos, f);
			}
		}
	}
	
	#endregion
	/// <summary>
	/// Stops at once without waiting. With blending, it crossfades back to the clip the Animator
	/// plays on layer 0 and releases props, leaving the component enabled. Without blending, it
	/// stops only if this clip's state exists.
	/// </summary>
	public void StopPlayOn(Character character, bool ignoreBlend = false)
    {
        // The fallback runs only when defaultWork has a clip, because a defaultWork without a clip
        // would call itself again without end; the other public methods guard the same way.
        if (!clip)
        {
            GameParameters gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParams.defaultWork.clip)
                gameParams.defaultWork.StopPlayOn(character);
            return;
        }

        SimpleAnimation animComp = SimpleAnimation(character);

        if (animComp)
        {
            if (blendLength > 0 && !ignoreBlend)
            {
                AnimatorClipInfo[] animState = character.GetAnimator().GetCurrentAnimatorClipInfo(0);
                if (animState.Length > 0)
                {
                    AnimationClip animClip = animState[0].clip;
                    if (animComp.GetState(animClip.name) == null)
                        animComp.AddClip(animClip, animClip.name);
                    animComp.CrossFade(animClip.name, blendLength);
                    RemoveProps(character);
                }
                else
                {
                    Stop(animComp, character);
                }
            }
            else if (animComp.GetState(clip.name) != null)
            {
                Stop(animComp, character);
            }
        }
    }

	/// <summary>
	/// Affects only the next StartPlayOn.
	/// </summary>
	public void ForceSetSpeed(float speed)
	{
		this.speed = speed;
	}
    /// <summary>
    /// Copies GameParameters.defaultWork and fills in its unset fields. For example, with a default
    /// of duration 0, blend 0 and speed 0, new TimedAnimation(2000) gets duration 2000, blend 0.3
    /// and speed 1. Props from the default are dropped.
    /// </summary>
    public TimedAnimation(int duration) : this()
    {
        this = ScriptableObjectSingleton<GameParameters>.Instance.defaultWork;
        SetDefault(duration);
    }

    private void SetDefault(int duration)
    {
        if (this.duration == 0) this.duration = duration;
        if (blendLength <= 0) blendLength = 0.3f;
        if (speed <= 0) speed = 1;
        propsSettings = new AnimationPropsSettings[0];
        initialized = true;
    }

    public void StartPlayOn(Character character)
    {
        if (!clip)
        {
            GameParameters gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParams.defaultWork.clip)
                gameParams.defaultWork.StartPlayOn(character);
            return;
        }

        SimpleAnimation animComp = SimpleAnimation(character);

        if (!animComp)
        {
            return;
		}

		// Exceptions while starting are logged, not thrown, so PlayOn still goes on to wait and
		// stop.
		try
		{
			SimpleAnimation.State state = animComp.GetState(clip.name);
			if (state == null)
			{
				animComp.AddClip(clip, clip.name);
				state = animComp[clip.name];
			}

			state.speed = speed;
			animComp.CrossFade(clip.name, blendLength);

			if (propsSettings != null)
			{
				// Each start replaces the coroutine list. Every prop is attached once now, and
				// looping props are attached again every clip length.
				_loopPropCoroutines = new Boo.Lang.List<Coroutine>();
				for (int i = 0; i < propsSettings.Length; i++)
				{
					character.AddProp(propsSettings[i]);
					if (propsSettings[i].loopProp)
						_loopPropCoroutines.Add(character.StartCoroutine(LoopProp(clip.length, propsSettings[i],character)));
				}
			}

		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
    }

    IEnumerator LoopProp(float clipLength, AnimationPropsSettings propsSetting, Character character)
    {
        while (true)
        {
            // Repeats every clip length of level time, so a 1.5 s clip adds the prop every 1500 ms
            // until RemoveProps stops the coroutine.
            yield return new WaitForDurationInLevel((int)(clipLength * 1000));
            character.AddProp(propsSetting);
        }
    }

    /// <summary>
    /// Freezes the clip at a fraction of its length: ratio 0.25 on a 2 s clip sets speed 0 and time
    /// 0.5 s. Props with show or release timings only trigger a warning, which is logged once.
    /// </summary>
    public void SetAdvance(Character character, float ratio)
    {
        if (!clip)
        {
            GameParameters gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParams.defaultWork.clip)
                gameParams.defaultWork.SetAdvance(character, ratio);
            return;
        }
        SimpleAnimation animComp = SimpleAnimation(character);

        if (animComp)
        {
            var state = animComp[clip.name];
            if (state == null)
            {
                animComp.AddClip(clip, clip.name);
                state = animComp[clip.name];
            }
            state.speed = 0;
            state.time = state.clip.length * ratio;
            for (int i = 0; i < propsSettings.Length; i++)
            {
                var setting = propsSettings[i];
                if (setting.propShowTime > 0 || setting.propReleaseTime > 0)
                {
                    Debug.LogWarning("Setting the time of an anim with prop with timing isn't recommended");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns null without a clip. Otherwise it ensures the component exists, is enabled and does
    /// not start playing on its own.
    /// </summary>
    private SimpleAnimation SimpleAnimation(Character character)
    {
        if (!clip)
        {
            return null;
        }
        var animComp = character.characterAnimator.gameObject.EnsureExists<SimpleAnimation>();
        animComp.enabled = true;
        animComp.playAutomatically = false;
        return animComp;
    }

    /// <summary>
    /// Coroutine version of stopping. With blending, it crossfades to the Animator's current
    /// layer-0 clip and waits blendLength seconds of scaled time before cleanup. onStopped runs
    /// after cleanup, and also runs when neither this value nor defaultWork has a clip.
    /// </summary>
    public IEnumerator Stop(Character character, System.Action onStopped = null)
    {
        if (!clip)
        {
            GameParameters gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParams.defaultWork.clip)
                yield return gameParams.defaultWork.Stop(character, onStopped);
            else
                onStopped?.Invoke();
            yield break;
        }

        SimpleAnimation animComp = SimpleAnimation(character);
        if (animComp)
        {
            if (blendLength > 0)
            {
                AnimatorClipInfo[] animState = character.GetAnimator().GetCurrentAnimatorClipInfo(0);
                if (animState.Length > 0)
                {
                    AnimationClip animClip = animState[0].clip;
                    if (animComp.GetState(animClip.name) == null)
                        animComp.AddClip(animClip, animClip.name);
                    animComp.CrossFade(animClip.name, blendLength);
                    yield return new WaitForSeconds(blendLength);
                    Stop(animComp, character);
                }
                else
                {
                    Stop(animComp, character);
                }
            }
            else
            {
                Stop(animComp, character);
            }
        }

        onStopped?.Invoke();
    }


    /// <summary>
    /// Shared cleanup: releases props, then destroys the component if the character marks it dirty;
    /// otherwise it zeroes this clip's weight and disables the component for reuse. It expects this
    /// clip's state to exist on the component.
    /// </summary>
    private void Stop(SimpleAnimation simpleAnimation, Character character)
    {
		RemoveProps(character);
		if (character.SimpleAnimationDirty)
        {
            UnityEngine.Object.Destroy(simpleAnimation);
        }
        else
        {
            simpleAnimation[clip.name].weight = 0;
            simpleAnimation.enabled = false;
        }
    }

	private void RemoveProps(Character character)
	{
		// Release props
		if (propsSettings != null)
		{
			// Only props flagged releasePropAtEnd are released; the others stay on the character.
			for (int i = 0; i < propsSettings.Length; i++)
			{
				if (propsSettings[i].releasePropAtEnd)
					character.ReleaseProp(propsSettings[i]);
			}

			// Loop coroutines are stopped only when propsSettings is set, which is also the only
			// case in which StartPlayOn creates them.
			if (_loopPropCoroutines != null)
			{
				foreach (Coroutine _loopPropCoroutine in _loopPropCoroutines)
				{
					character.StopCoroutine(_loopPropCoroutine);
				}

				_loopPropCoroutines = null;
			}
		}
    }

    // Plays the animation on the given character.
    public IEnumerator PlayOn(Character character, int durationOffset = 0)
    {
        if (!clip)
        {
            GameParameters gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParams.defaultWork.clip)
                yield return gameParams.defaultWork.PlayOn(character, durationOffset);
            yield break;
        }

        // durationOffset can lengthen or shorten the wait. For example, duration 1000 with offset
        // -1000 gives 0, and nothing plays.
        int finalDuration = duration + durationOffset;
        if (finalDuration <= 0)
            yield break;

        StartPlayOn(character);

        // Wait for the duration
        character.CurrentAnimWaitFor = new WaitForDurationInLevel(finalDuration);
        // The wait object is kept on the character while it runs and cleared afterwards.
        yield return character.CurrentAnimWaitFor;
        character.CurrentAnimWaitFor = null;

        // Code for ending the animation
        yield return Stop(character);
    }
	

    public void SetClip(AnimationClip animClip)
    {
        clip = animClip;
    }

    public bool HasClip()
    {
        // Unity's bool conversion makes a missing or destroyed clip count as false.
        return clip;
    }

    // Moves the object's transform to the state defined by an animation clip at the specified time.
    public void SampleAnimation(GameObject gameObject, float time)
    {
        if (clip && gameObject)
        {
            // Time wraps over the clip length, so 5 s into a 2 s clip samples at 1 s.
            time %= clip.length;
            clip.SampleAnimation(gameObject, time);
        }
    }

    public void SampleAnimation(Character character, float time)
    {
        if (character && character.characterAnimator)
        {
            SampleAnimation(character.characterAnimator.gameObject, time);
        }
    }

    /// <summary>
    /// Captures the current pose, samples the clip at timeInClip as the target, then restores the
    /// start pose; calling Interpolate(f) afterwards blends toward the target. The interpolable
    /// must come from CreateInterpolable.
    /// </summary>
    public void SetupInterpolationTo(TimedAnimation.IInterpolable interpolable, float timeInClip)
    {
        var slerpAnim = interpolable as SlerpAnim;
        
        slerpAnim.SetStart();
        SampleAnimation(slerpAnim.character, timeInClip);
        slerpAnim.SetEnd();
    }

    public static IInterpolable CreateInterpolable(Character character)
    {
        return new TimedAnimation.SlerpAnim(character);
    }

    public float Duration {
		get {
            // Reports the clip length in seconds, not the duration field; returns 0 without a
            // clip.
            if (!clip)
                return 0;
			return clip.length;
		}
	}


	// Properties
	public AnimationClip Clip {
		get {
			return clip;
		}
	}

}
