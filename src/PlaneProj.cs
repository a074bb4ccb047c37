/*
 * Maps a flat 2D layout onto a depth plane for an orthographic camera by giving each point a world
 * z that grows linearly with its screen y, while a flattened navmesh plane sits at y = -Height/2.
 * Setup derives Depth from the camera's z and fixes Height, so it must run before the conversions
 * are used; OnEnable and SetAllPositions both call it. SetAllPositions walks the static action
 * list. Each action finds components of one type on the layers GameParameters marks for projection
 * and moves them onto the plane. Canvases and sprite renderers also get a depth-based
 * sortingOrder, and plane anchors apply themselves.
 */
using System;
using ELRENOR;
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class PlaneProj : Singleton<PlaneProj>
{
	#region Behaviour Actions

	public delegate Vector3 ProjectDelegate(Vector3 v);

	/// <summary>
	/// Static, so each action's object cache survives across calls and across PlaneProj instances;
	/// the array order is the order in which types are projected.
	/// </summary>
	private static readonly BaseAction[] behaviourActions =
	{
		new SpriteRendererAction(),
		new CanvasAction(),
		new CinematicWaypointAction(),
		new PlaneAnchorAction()
	};

	private abstract class BaseAction
	{
		protected PlaneProj planeProj;

		public abstract void Execute(PlaneProj planeProj);

		public abstract void Clear();
	}

	private abstract class BehaviourAction<T> : BaseAction where T : Component
	{
		private T[] allObjects;

		public override void Execute(PlaneProj planeProj)
		{
			this.planeProj = planeProj;

			// Runs at most two passes: iterationCount is 1 during the first and 0 during the
			// second. A destroyed entry in the first pass clears the cache so the second pass
			// refetches; one in the second pass logs and returns without projecting anything.
			// Objects created after a fetch are not picked up until a destroyed entry forces a
			// refetch.
			var iterationCount = 2;
			while (--iterationCount >= 0)
			{
				allObjects = allObjects ?? Resources.FindObjectsOfTypeAll<T>();
				var cacheIsCorrupted = false;
				for (var i = allObjects.Length - 1; i >= 0; --i)
				{
					if (!allObjects[i])
					{
						cacheIsCorrupted = true;
						if (iterationCount == 1)
						{
							Debug.LogWarning("Null object in " + typeof(T).Name + " cache. Clearing it");
							Clear();
							break;
						}
						else
						{
							Debug.LogError("Null object in " + typeof(T).Name +
							               " cache. that's second try... something is rotten, bye");
							return;
						}
					}
				}

				// if there was no corruption, we want to break
				// if there was corruption, we made sur cache was cleared, and allow the second iteration to run
				if (!cacheIsCorrupted)
				{
					break;
				}
			}

			var projectedLayersMask = ScriptableObjectSingleton<GameParameters>.Instance.layersToProject;
			for (var i = allObjects.Length - 1; i >= 0; --i)
			{
				var currentGameObject = allObjects[i];
				if (currentGameObject.gameObject.IsInLayerMask(projectedLayersMask))
				{
					Action(currentGameObject);
				}
			}
		}

		protected abstract void Action(T mono);

		public override void Clear()
		{
			allObjects = null;
		}
	}

	private class CanvasAction : BehaviourAction<Canvas>
	{
		protected override void Action(Canvas canvas)
		{
			canvas.sortingOrder = planeProj.SetPosition(canvas.transform);
		}
	}

	private class SpriteRendererAction : BehaviourAction<SpriteRenderer>
	{
		protected override void Action(SpriteRenderer spriteRenderer)
		{
			spriteRenderer.sortingOrder = planeProj.SetPosition(spriteRenderer.transform);
		}
	}

	private class CinematicWaypointAction : BehaviourAction<CinematicWaypoint>
	{
		protected override void Action(CinematicWaypoint waypoint)
		{
			planeProj.SetPosition(waypoint.transform);
		}
	}

	private class PlaneAnchorAction : BehaviourAction<PlaneAnchor>
	{
		protected override void Action(PlaneAnchor anchor)
		{
			// An anchor without an offset anchor is logged and skipped rather than applied.
			if (anchor.OffsetAnchor == null)
			{
				Debug.LogError("Anchor " + anchor.name + " Offset is null");
				return;
			}

			anchor.Apply(planeProj);
		}
	}

	#endregion


	public float Depth = 11f;
	public float CameraMargin = 3f;

	public float Height;
	private Camera cam;
	private Camera myCamera => cam ? cam : cam = GetComponent<Camera>();

	private Vector2 screenSize;

	public float sortingOrderFactor = 10;

	[SerializeField]
	[HideInInspector]
	public double checksum;

	private void OnEnable()
	{
		Setup();
	}

	public void Setup()
	{
		ComputeOrthographicSize();
		// Example: a camera at z = -23 with margin 3 gives Depth 20.
		Depth = -transform.position.z - CameraMargin;

		myCamera.farClipPlane = 60f;
		myCamera.nearClipPlane = -20f;

		Height = 12;
	}

	public static Camera GetMainCamera()
	{
		// Falls back to Camera.main when no instance exists.
		return Instance ? Instance.myCamera : Camera.main;
	}

	private void ComputeOrthographicSize()
	{
		if (myCamera && myCamera.orthographic)
		{
			screenSize = new Vector2(myCamera.orthographicSize * myCamera.aspect, myCamera.orthographicSize);
		}
		else
			Debug.LogError(name + " should have an orthographic camera");
	}

	/// <summary>
	/// Y and Z are inverses of each other. With Depth 20 and Height 12: Z(6) = 0, Z(0) = -10, Z(-6)
	/// = -20, and Y(-10) = 0.
	/// </summary>
	public float Y(float z)
	{
		return Height * (z / Depth + 0.5f);
	}

	public float Z(float y)
	{
		return Depth * (y / Height - 0.5f);
	}

	public Vector3 ScreenToWorld(Vector2 screenPos)
	{
		return new Vector3(screenPos.x, screenPos.y, Z(screenPos.y));
	}

	public Vector2 WorldToScreen(Vector3 worldPosition)
	{
		return new Vector2(worldPosition.x, worldPosition.y);
	}

	public Vector3 WorldToNavmesh(Vector3 worldPosition)
	{
		// Flattens to the navmesh plane y = -Height/2 (-6 with Height 12), keeping x and z;
		// NavmeshToWorld restores y from z.
		return new Vector3(worldPosition.x, -Height * 0.5f, worldPosition.z);
	}

	public Vector3 NavmeshToWorld(Vector3 navmeshPosition)
	{
		return new Vector3(navmeshPosition.x, Y(navmeshPosition.z), navmeshPosition.z);
	}

	public Vector3 ScreenToNavmesh(Vector2 screenPosition)
	{
		return WorldToNavmesh(ScreenToWorld(screenPosition));
	}

	public Vector3 NavmeshToScreen(Vector3 navmeshPosition)
	{
		return WorldToScreen(NavmeshToWorld(navmeshPosition));
	}

	public Vector2 WorldToRect(Vector3 worldPosition, RectTransform canvas)
	{
		// Viewport 0..1 is shifted to a centred rect: x = 0.75 on an 800-wide canvas gives 600 -
		// 400 = 200.
		var viewPortPoint = myCamera.WorldToViewportPoint(worldPosition);
		return new Vector2(
			viewPortPoint.x * canvas.sizeDelta.x - (canvas.sizeDelta.x * 0.5f),
			viewPortPoint.y * canvas.sizeDelta.y - (canvas.sizeDelta.y * 0.5f)
		);
	}
	
	private int SetPosition(Transform transform)
	{
		// Passing the Vector3 as a Vector2 drops its current z, so the new z comes only from y.
		var newPos = ScreenToWorld(transform.position);
		transform.position = newPos;

		return GetSortingOrder(newPos.z);
	}

	public int GetSortingOrder(float posZ)
	{
		// More negative z sorts higher: z = -10 with factor 10 gives 100, and z = -20 gives 200.
		return - (int)(posZ * sortingOrderFactor);
	}

	public void SetAllPositions()
	{
		// Without the asset the actions could not read layersToProject, so nothing is moved.
		if (!ScriptableObjectSingleton<GameParameters>.HasAsset)
		{
			Debug.Log("Please create a GameParameters asset in order to use PlaneProj");
			return;
		}

		Setup();
		for (var behaviourActionIndex = 0; behaviourActionIndex < behaviourActions.Length; ++behaviourActionIndex)
		{
			behaviourActions[behaviourActionIndex].Execute(this);
		}
	}
}
