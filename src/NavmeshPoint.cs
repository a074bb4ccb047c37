/*
 * A fixed character destination. SetPosition converts a screen, world or navmesh position to
 * screen space through PlaneProj and stores a new AnchorPoint. That point is returned to any
 * character that asks.
 */
using UnityEngine;

[System.Serializable]
public class NavmeshPoint : ICharacterDestination{
	public enum SpaceParam{
		ScreenSpace,
		WorldSpace,
		NavmeshSpace
	}
	protected AnchorPoint point;

	/// <summary>
	/// Leaves the point null until SetPosition is called.
	/// </summary>
	public NavmeshPoint(){}

	public NavmeshPoint(Vector3 position, SpaceParam fromSpace){
		SetPosition(position, fromSpace);
	}

	public void SetPosition(Vector3 pos, SpaceParam fromSpace){
		point = new AnchorPoint();
		point.ScreenDirection = new Vector2(0f, -1);
	
        PlaneProj proj = PlaneProj.Instance;

		switch (fromSpace) {
			case SpaceParam.ScreenSpace:
				point.Initialize ((Vector2)pos, proj);
				break;
			case SpaceParam.WorldSpace:
				point.Initialize (proj.WorldToScreen (pos), proj);
				break;
			case SpaceParam.NavmeshSpace:
				point.Initialize ((Vector2)proj.NavmeshToScreen (pos), proj);
				break;
		}

	}

	AnchorPoint ICharacterDestination.GetNearestCharacterPoint(CharacterBehaviour character) {
		return point;
	}

	public string name { get { return "nav"; } }
}
