/*
 * Builds world-space canvases parented under the scene's BalloonManager object, then specialises
 * them for mood bars, balloons, work gauges and floating text. Each variant pulls its canvas to
 * just in front of the camera's near clip plane and sets a sortingOrder and GameParameters' UI
 * sorting layer. The constants order these layers, highest first: text 1000, moving sprites 600,
 * work gauges 550, mood bars 500, balloons from 400 upward. Manager objects are looked up once and
 * cached in static fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class PlaneProjHelper
{
	public const int MOOD_CANVAS_SORTING_ORDER =   500;
	public const int BALLOON_CANVAS_SORTING_ORDER = 400;
	public const int TEXT_CANVAS_SORTING_ORDER = 1000;
	public const int MOVING_SPRITE_SORTING_ORDER = 600;
	public const int WORKGAUGE_CANVAS_SORTING_ORDER = 550;

	public const float SFX_CAMERA_OFFSET = 0.1f;
	public const float BALLOON_CAMERA_OFFSET = 0.1f;
	public const float WORKGAUGE_CAMERA_OFFSET = 0.1f;

	private static Type[] normalCanvas = new Type[] { typeof(Canvas) };
	/// <summary>
	/// Canvases hidden in stories also get a CanvasGroup and a TellStoryUIFader alongside the
	/// Canvas.
	/// </summary>
	private static Type[] hideInStoriesCanvas = new Type[] { typeof(Canvas), typeof(CanvasGroup), typeof(TellStoryUIFader) };

	private static GameObject _balloonManagerObj;
	private static GameObject _moodBarManagerObj;

	public static float GetCameraNearClipPlanePosition()
	{
		Camera camera = PlaneProj.GetMainCamera();
		// World z of the near plane: the camera's z plus its nearClipPlane distance.
		return camera.transform.position.z + camera.nearClipPlane;
	}

	public static float CanvasScale
	{
		// Equals 1/128, so 128 canvas units span one world unit.
		get { return 0.0078125f; }
	}

	public static GameObject BalloonManagerObj
	{
		get
		{
			// Unity's == null is also true for a destroyed object, so a replaced manager is found
			// again; if none exists, FindObjectOfType returns null and .gameObject throws.
			if( _balloonManagerObj == null )
				_balloonManagerObj = GameObject.FindObjectOfType<BalloonManager>().gameObject;
			return _balloonManagerObj;
		}
	}

	public static GameObject MoodBarManagerObj
	{
		get
		{
			if( _moodBarManagerObj == null )
				_moodBarManagerObj = GameObject.Find( "MoodBarCanvas" );
			return _moodBarManagerObj;
		}
	}

	public static Canvas AddWorldCanvas(Vector3 position, bool isClickable, bool hideInStories)
	{
		var balloonManager = BalloonManagerObj;
		var canvas = new GameObject( "Canvas", hideInStories ? hideInStoriesCanvas : normalCanvas );

		Canvas canvasComponent = canvas.GetComponent<Canvas>();
		canvasComponent.renderMode = RenderMode.WorldSpace;
		// Same depth formula as PlaneProj.GetSortingOrder with its default factor of 10: z = -5
		// gives 50.
		canvasComponent.sortingOrder = (int)(position.z * -10);

		RectTransform rectTransform = canvas.GetComponent<RectTransform>();
		rectTransform.localScale = new Vector3( CanvasScale, CanvasScale, 1f);
		// Bottom-centre pivot, so content grows upward from the given point.
		rectTransform.pivot = new Vector2(0.5f, 0);
		rectTransform.position = position;

		canvas.AddComponent<CanvasScaler>();

		if (isClickable)
			canvas.AddComponent<GraphicRaycaster>();

		// worldPositionStays is false, so the position and scale set above are kept as local
		// values under the manager.
		canvas.transform.SetParent(balloonManager.transform, false);

		return canvasComponent;
	}

	public static Canvas AddMoodCanvas(Vector3 position)
	{
		var canvas = AddWorldCanvas(position, false, true);

		canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, GetCameraNearClipPlanePosition() + PlaneProjHelper.BALLOON_CAMERA_OFFSET);

		canvas.sortingOrder = MOOD_CANVAS_SORTING_ORDER;
		// The default SetParent keeps the world position just set while moving the canvas under
		// the mood bar object.
		canvas.transform.SetParent( MoodBarManagerObj.transform );
		canvas.worldCamera      = Camera.main;
		canvas.overrideSorting  = true;
		canvas.sortingLayerName = GameParameters.Instance.UISortingLayer;
		return canvas;
	}

	public static Canvas AddBalloonCanvas( Vector3 position, bool hideInStories )
	{
		var canvas = AddWorldCanvas(position, true, hideInStories);

		canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, GetCameraNearClipPlanePosition() + PlaneProjHelper.BALLOON_CAMERA_OFFSET);

		// Adds to the depth order instead of replacing it, so balloons keep their relative
		// stacking within the 400 band.
		canvas.sortingOrder += BALLOON_CANVAS_SORTING_ORDER;
		canvas.worldCamera      = Camera.main;
		canvas.overrideSorting  = true;
		canvas.sortingLayerName = GameParameters.Instance.UISortingLayer;
		return canvas;
	}

	public static Canvas AddWorkGaugeCanvas(Vector3 position)
	{
		var canvas = AddWorldCanvas(position, false, true);

		canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y,  GetCameraNearClipPlanePosition() + PlaneProjHelper.WORKGAUGE_CAMERA_OFFSET);

		canvas.sortingOrder = WORKGAUGE_CANVAS_SORTING_ORDER;
		canvas.overrideSorting = true;
		canvas.sortingLayerName = GameParameters.Instance.UISortingLayer;
		return canvas;
	}

	public static Canvas AddTextVFXCanvas(Vector3 position)
	{
		var canvas = AddWorldCanvas(position, false, true);

		canvas.transform.position = new Vector3(canvas.transform.position.x, canvas.transform.position.y, GetCameraNearClipPlanePosition() + PlaneProjHelper.SFX_CAMERA_OFFSET);
		canvas.gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
		canvas.sortingOrder = TEXT_CANVAS_SORTING_ORDER;
		canvas.sortingLayerName = GameParameters.Instance.UISortingLayer;
		canvas.name = "VFXTextCanvas";
		return canvas;
	}
}
