using System;
using System.Collections.Generic;
using UnityEngine;

using ELRENOR;
using static ELRENOR.GameEventSystem;

/// <summary>
/// Singleton that drives every Catmull-Rom move from one Update loop; callers only enqueue moves
/// and never tick them.
/// </summary>
public class MoveTransformWithCMR : ELRENOR.AutoSingleton<MoveTransformWithCMR>
{
    /// <summary>
    /// Moves still in flight; entries leave on arrival, on a level clear, or when their move throws.
    /// </summary>
    protected List<ACMRMovingObject> movingObjects;
    /// <summary>
    /// Scratch list of indices to drop this frame, kept as a field so Update allocates nothing.
    /// </summary>
    protected List<int> objectsToRemove;

    #region Lifecycle methods

    protected override void Awake()
    {
        base.Awake();

        movingObjects = new List<ACMRMovingObject>();
        objectsToRemove = new List<int>();

        // A level clear drops every pending move without snapping it to its end or firing its
        // arrival callback.
        Events.onClearLevel.AddListener(OnClearLevel, this);
    }

    private void OnDestroy()
    {
        Events.onClearLevel.RemoveListener(OnClearLevel);
    }

    private void OnClearLevel()
    {
        objectsToRemove.Clear();
        movingObjects.Clear();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Moves the transform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingTransform">Moving transform.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="transformEndPosition">Transform end position. That way it will follow the target position during the movement</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveTransform(Transform movingTransform, Vector3 startPosition, Transform transformEndPosition, int travelDuration,
        float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The end is read from the target transform every frame, so the path bends to follow a
        // moving target.
        var pos = new CMRMovingObjectDynamic(movingTransform, startPosition, transformEndPosition, travelDuration,
            controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(pos);
    }

	/// <summary>
	/// Moves the transform using a catmull rom to a certain position with a seconds duration.
	/// </summary>
	/// <param name="movingTransform">Moving transform.</param>
	/// <param name="startPosition">Start position.</param>
	/// <param name="CalculateEndPosition">Calculate end position function. That way it will follow the target position during the movement</param>
	/// <param name="travelDuration">Travel duration.</param>
	/// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
	/// <param name="OnObjectArrived">On object arrived.</param>
	public void MoveTransform(Transform movingTransform, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration,
		float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null) {
		// The end comes from the delegate on every frame, so it must stay callable until arrival.
		var pos = new CMRMovingObjectFunc(movingTransform, startPosition, CalculateEndPosition, travelDuration,
			controlPointInfluenceFactor, OnObjectArrived);

		movingObjects.Add(pos);
	}

    /// <summary>
    /// Moves the rect transform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingRectTransform">Moving rect transform.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="rectTransformEndPosition">Rect transform end position. That way it will follow the target position during the movement</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, RectTransform rectTransformEndPosition,
        int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The target's anchoredPosition is read every frame, so both rects should share a parent
        // space for the move to land on it.
        var pos = new CMRMovingRectDynamic(movingRectTransform, startPosition, rectTransformEndPosition, travelDuration,
            controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(pos);
    }

	/// <summary>
	/// Moves the rect transform using a catmull rom to a certain position with a seconds duration.
	/// </summary>
	/// <param name="movingRectTransform">Moving rect transform.</param>
	/// <param name="startPosition">Start position.</param>
	/// <param name="CalculateEndPosition">Calculate end position function. That way it will follow the target position during the movement</param>
	/// <param name="travelDuration">Travel duration.</param>
	/// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
	/// <param name="OnObjectArrived">On object arrived.</param>
	public void MoveRectTransform(RectTransform movingRectTransform, Vector2 startPosition, Func<Vector2> CalculateEndPosition,
		int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null) {
		var pos = new CMRMovingRectFunc(movingRectTransform, startPosition, CalculateEndPosition, travelDuration,
			controlPointInfluenceFactor, OnObjectArrived);

		movingObjects.Add(pos);
	}
    /// <summary>
    /// Moves the transform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingTransform">Moving transform.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="endPosition">End position.</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveTransform(Transform movingTransform, Vector3 startPosition, Vector3 endPosition, int travelDuration,
        float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Both control points drop straight down from the ends by influence factor times distance,
        // giving an upward arc.
        Vector3 p0, p3;
        CalculateControlPoints(startPosition, endPosition, out p0, out p3, controlPointInfluenceFactor);

        MoveTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);

    }

    /// <summary>
    /// Moves the transform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingTransform">Moving transform.</param>
    /// <param name="p0">Your own custom P0 control point.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="endPosition">End position.</param>
    /// <param name="p3">Your own custom P3 control point.</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveTransform(Transform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3,
        int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {

        var pos = new CMRMovingObject(movingTransform,
            p0, startPosition, endPosition, p3,
            travelDuration, OnObjectArrived);

        movingObjects.Add(pos);
    }

    /// <summary>
    /// Moves the RectTransform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingTransform">Moving Rect transform.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="endPosition">End position.</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveRectTransform(RectTransform movingTransform, Vector2 startPosition, Vector2 endPosition, int travelDuration,
        float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // Vector2 ends widen to Vector3 with z = 0, so the control points still drop along local
        // y.
        Vector3 p0, p3;
        CalculateControlPoints(startPosition, endPosition, out p0, out p3, controlPointInfluenceFactor);
        MoveRectTransform(movingTransform, p0, startPosition, endPosition, p3, travelDuration, controlPointInfluenceFactor, OnObjectArrived);
    }

    /// <summary>
    /// Moves the RectTransform using a catmull rom to a certain position with a seconds duration.
    /// </summary>
    /// <param name="movingTransform">Moving Rect transform.</param>
    /// <param name="p0">Your own custom P0 control point.</param>
    /// <param name="startPosition">Start position.</param>
    /// <param name="endPosition">End position.</param>
    /// <param name="p3">Your own custom P3 control point.</param>
    /// <param name="travelDuration">Travel duration.</param>
    /// <param name="controlPointInfluenceFactor">Control point influence factor.</param>
    /// <param name="OnObjectArrived">On object arrived.</param>
    public void MoveRectTransform(RectTransform movingTransform, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3,
        int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
    {
        // The influence factor is passed on but unused here, because p0 and p3 are already fixed.
        var pos = new CMRMovingRect(movingTransform,
            p0, startPosition, endPosition, p3,
            travelDuration, controlPointInfluenceFactor, OnObjectArrived);

        movingObjects.Add(pos);
    }

    #endregion

    #region Lifecycle methods

    void Update()
    {
        // One time sample per frame keeps every move in step.
        var currentTime = Time.time;
        // Walking backwards stores indices in descending order, so removing them in stored order
        // never shifts an index still waiting.
        for (int i = movingObjects.Count - 1; i >= 0; i--)
        {
            // A move that reaches its end this frame snaps there, fires its callback and is
            // removed in the same frame.
            try
            {
                movingObjects[i].MoveObject(currentTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                objectsToRemove.Add(i);
                continue;
            }
            if (movingObjects[i].ObjectHasArrived())
            {
                objectsToRemove.Add(i);
            }
        }

        // Removal happens after the loop, so a callback that starts a new move appends past the
        // indices already stored.
        for (int i = 0; i < objectsToRemove.Count; i++)
        {
            movingObjects.RemoveAt(objectsToRemove[i]);
        }
        objectsToRemove.Clear();
    }

    #endregion

    #region Calculators

    /// <summary>
    /// Calculates the control points.
    /// </summary>
    /// <param name="p1">The start position.</param>
    /// <param name="p2">The end position.</param>
    /// <param name="p0">The out control point left for the start.</param>
    /// <param name="p3">The out control point right for the end.</param>
    /// <param name="controlPointInfluenceFactor">The factor used to position the control points from the start and/or end.</param>
    public static void CalculateControlPoints(Vector3 p1, Vector3 p2, out Vector3 p0, out Vector3 p3,
        float controlPointInfluenceFactor = 1f)
    {
        // Example: p1 (0,0,0), p2 (3,4,0), factor 1 gives distance 5, p0 (0,-5,0) and p3 (3,-1,0).
        var distance = (p2 - p1).magnitude;
        p0 = p1 + Vector3.down * controlPointInfluenceFactor * distance;
        p3 = p2 + Vector3.down * controlPointInfluenceFactor * distance;
    }

    #endregion

    #region Classes


    /// <summary>
    /// One move: fills the four Catmull-Rom points and places the object, with time measured from
    /// construction.
    /// </summary>
    protected abstract class ACMRMovingObject
    {
        protected float controlPointInfluenceFactor = 1f;

        /// <summary>
        /// Duration in milliseconds, turned into seconds by dividing by 1000.
        /// </summary>
        protected int travelDuration;
        protected Action OnObjectArrived;

        protected float timer;
        protected float startTime;
        protected bool arrived;


        protected abstract Vector3 GetP0();
        protected abstract Vector3 GetP1();
        protected abstract Vector3 GetP2();
        protected abstract Vector3 GetP3();
        protected abstract void SetObjectPosition(Vector3 position);

        protected virtual float GetControlPointInfluenceFactor()
        {
            return controlPointInfluenceFactor;
        }

        protected virtual Vector3 CalculateP0()
        {
            var startP = GetP1();
            // Recomputed on each call, so with a moving end the start tangent follows the current
            // distance.
            return startP + Vector3.down * GetControlPointInfluenceFactor() * (GetP2() - startP).magnitude;
        }

        protected virtual Vector3 CalculateP3()
        {
            var endP = GetP2();
            return endP + Vector3.down * GetControlPointInfluenceFactor() * (endP - GetP1()).magnitude;
        }

        public virtual void MoveObject(float currentTime)
        {
            if (arrived) //Already arrived
            {
                return;
            }

            timer = currentTime - startTime;
            // The move goes on while elapsed time is at most the duration. The first frame past it
            // snaps to the end, so t stays within [0, 1].
            if (timer <= (travelDuration / 1000f))
            {
                DoTheMove();
                //set pos
            }
            else //arrived
            {
                ObjectArrived();
            }
        }

        protected virtual void DoTheMove()
        {
            // Example: 500 ms and 0.25 s elapsed gives t = 0.5. A duration of 0 never reaches this
            // branch, because its first tick arrives straight away.
            SetObjectPosition(CatmullRom.Get(GetP0(), GetP1(), GetP2(), GetP3(),
                timer / (travelDuration / 1000f)));
        }

        public virtual void ObjectArrived()
        {
            // The object is snapped to the end before the callback runs, so the callback sees it
            // in its final place.
            SetToFinalPosition();

            arrived = true;
            if (OnObjectArrived != null)
            {
                OnObjectArrived();
            }
        }

        protected virtual void SetToFinalPosition()
        {
            SetObjectPosition(GetP2());
        }

        public virtual bool ObjectHasArrived()
        {
            return arrived;
        }
    }

    /// <summary>
    /// Fixed path: all four points are stored at construction and never change.
    /// </summary>
    protected class CMRMovingObject : ACMRMovingObject
    {
        protected Transform theObject;

        protected Vector3 p0;
        protected Vector3 startPosition;
        protected Vector3 endPosition;
        protected Vector3 p3;

        public CMRMovingObject(Transform theObject, Vector3 p0, Vector3 startPosition, Vector3 endPosition, Vector3 p3, int travelDuration,
            Action OnObjectArrived = null)
        {
            this.theObject = theObject;
            this.p0 = p0;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.p3 = p3;
            this.travelDuration = travelDuration;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            // Places the object at the start right away, before the first Update.
            SetObjectPosition(startPosition);
        }


        protected override Vector3 GetP0()
        {
            return p0;
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            return endPosition;
        }

        protected override Vector3 GetP3()
        {
            return p3;
        }

        /// <summary>
        /// World space. CMRMovingRect overrides this to use anchoredPosition.
        /// </summary>
        protected override void SetObjectPosition(Vector3 position)
        {
            theObject.position = position;
        }
    }

    protected class CMRMovingRect : CMRMovingObject
    {
        protected RectTransform theRect;

        public CMRMovingRect(RectTransform theRect, Vector2 p0, Vector2 startPosition, Vector2 endPosition, Vector2 p3,
            int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null) : 
            base(theRect, p0, startPosition, endPosition, p3, travelDuration, OnObjectArrived)
        {
            this.theRect = theRect;
            // The base constructor called the override while theRect was still unset, so the null
            // check skipped it. This call is the one that places the rect.
            SetObjectPosition(startPosition);
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            // Also guards a rect destroyed mid-move, which would otherwise throw on every frame
            // until arrival.
            if (theRect)
            {
				theRect.anchoredPosition = position;
            }
        }
    }

    protected class CMRMovingObjectDynamic : ACMRMovingObject
    {
        protected Transform theObject;

        protected Vector3 startPosition;
        protected Transform transformEndPosition;

        public CMRMovingObjectDynamic(Transform theObject, Vector3 startPosition, Transform transformEndPosition, int travelDuration,
            float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theObject = theObject;
            this.startPosition = startPosition;
            this.transformEndPosition = transformEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // A destroyed target throws here, and Update drops the move from the list.
            return transformEndPosition.position;
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theObject.position = position;
        }
    }

	protected class CMRMovingObjectFunc : ACMRMovingObject {
		protected Transform theObject;

		protected Vector3 startPosition;
		Func<Vector3> CalculateEndPosition;

		public CMRMovingObjectFunc(Transform theObject, Vector3 startPosition, Func<Vector3> CalculateEndPosition, int travelDuration,
			float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null) {
			this.theObject = theObject;
			this.startPosition = startPosition;
			this.CalculateEndPosition = CalculateEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;
			timer = 0;
			arrived = false;
			startTime = Time.time;

			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() {
			return CalculateP0();
		}

		protected override Vector3 GetP1() {
			return startPosition;
		}

		protected override Vector3 GetP2() {
			return CalculateEndPosition();
		}

		protected override Vector3 GetP3() {
			return CalculateP3();
		}

		protected override void SetObjectPosition(Vector3 position) {
			theObject.position = position;
		}
	}

    protected class CMRMovingRectDynamic : ACMRMovingObject
    {
        protected RectTransform theRect;

        protected Vector2 startPosition;
        protected RectTransform rectTransformEndPosition;

        public CMRMovingRectDynamic(RectTransform theRect, Vector2 startPosition, RectTransform rectTransformEndPosition,
            int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null)
        {
            this.theRect = theRect;
            this.startPosition = startPosition;
            this.rectTransformEndPosition = rectTransformEndPosition;
            this.travelDuration = travelDuration;
            this.controlPointInfluenceFactor = controlPointInfluenceFactor;
            this.OnObjectArrived = OnObjectArrived;
            timer = 0;
            arrived = false;
            startTime = Time.time;

            SetObjectPosition(startPosition);
        }

        protected override Vector3 GetP0()
        {
            return CalculateP0();
        }

        protected override Vector3 GetP1()
        {
            return startPosition;
        }

        protected override Vector3 GetP2()
        {
            // Read in the moving rect's anchored space, whatever parent the target has.
            return rectTransformEndPosition.anchoredPosition;
        }

        protected override Vector3 GetP3()
        {
            return CalculateP3();
        }

        protected override void SetObjectPosition(Vector3 position)
        {
            theRect.anchoredPosition = position;
        }
    }

	protected class CMRMovingRectFunc : ACMRMovingObject {
		protected RectTransform theRect;

		protected Vector2 startPosition;
		Func<Vector2> CalculateEndPosition;

		public CMRMovingRectFunc(RectTransform theRect, Vector2 startPosition, Func<Vector2> CalculateEndPosition,
			int travelDuration, float controlPointInfluenceFactor = 1f, Action OnObjectArrived = null) {
			this.theRect = theRect;
			this.startPosition = startPosition;
			this.CalculateEndPosition = CalculateEndPosition;
			this.travelDuration = travelDuration;
			this.controlPointInfluenceFactor = controlPointInfluenceFactor;
			this.OnObjectArrived = OnObjectArrived;
			timer = 0;
			arrived = false;
			startTime = Time.time;

			SetObjectPosition(startPosition);
		}

		protected override Vector3 GetP0() {
			return CalculateP0();
		}

		protected override Vector3 GetP1() {
			return startPosition;
		}

		protected override Vector3 GetP2() {
			return CalculateEndPosition();
		}

		protected override Vector3 GetP3() {
			return CalculateP3();
		}

		protected override void SetObjectPosition(Vector3 position) {
			theRect.anchoredPosition = position;
		}
	}

    #endregion
}
