/*
 * A character walks a NavMesh path in navmesh space, and PlaneProj converts between navmesh and
 * world positions. begin closes the balloon, checks the destination, calls OnStartMoving and then
 * InitPath, which picks the nearest anchor point, computes the path and sets up the first segment.
 * update advances a 0-to-1 progress along the current segment and interpolates the position. When
 * the progress reaches 1, it steps to the next segment, and after the last one Finished snaps to
 * the end and calls Arrived. A cheat switches to an older update that steps straight toward each
 * corner.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.AI;

public class MoveToState : CharacterState
{
    protected MoveToParam myParam;
    [EditorPrefs] static bool showDebug;
    [EditorPrefs] static bool useOldUpdate = false;

    protected NavMeshPath agentPath;
    /// <summary>
    /// After NextSegment, this is the index of the corner being walked toward, never the corner
    /// just left.
    /// </summary>
    protected int currentSegmentIndex;
    /// <summary>
    /// Fraction of the current segment covered: 0 at start, 1 at destination.
    /// </summary>
    protected float currentSegmentProgress;
    /// <summary>
    /// The reciprocal of the segment length, which converts a world distance into progress. A
    /// 4-unit segment gives 0.25, so moving 1 unit adds 0.25.
    /// </summary>
    protected float worldToSegment;
    protected Transform contextTransform;
    protected Vector3 lookAtDirectionAtEnd;
    protected Vector3 endPosition;
    private Vector3[] agentPathCorners;
    private Vector3 start, destination;
    /// <summary>
    /// True here, so characters keep moving while cinematics play.
    /// </summary>
    protected override bool updateInStory => true;

    public Vector3 Destination => destination;

    public override void begin()
	{
        base.begin();
        myParam = baseParam as MoveToParam;
        _context.Character.CloseBalloon();

        if (myParam._destination == null)
		{
			Debug.LogError("Begun MoveToState but character has no destination");
            OnMistake();
            return;
		}

        contextTransform = _context.transformCached;

        OnStartMoving();
        InitPath();
	}

    protected virtual void InitPath()
    {
        PlaneProj plane = Singleton<PlaneProj>.Instance;
        Vector3 startPosition = plane.WorldToNavmesh(contextTransform.position);
        AnchorPoint endPoint = myParam._destination.GetNearestCharacterPoint(_context);
        // Without an anchor point, the end equals the start and the character faces -Z, so
        // InitPath finishes at once.
        endPosition = endPoint == null ? startPosition : endPoint.NavMeshPosition;
        Debug.Log("Init move to " +myParam._destination.name + " at " + endPosition);
        lookAtDirectionAtEnd = endPoint == null ? new Vector3(0,0,-1) : endPoint.WorldDirection;

        // Equal positions call Finished, and so Arrived, inside begin, before any update runs.
        if (startPosition == endPosition)
        {
            Finished();
            return;
        }
        
        agentPath = new NavMeshPath();
        NavMesh.CalculatePath(startPosition, endPosition, NavMesh.AllAreas, agentPath);
        // An invalid path is retried toward the navmesh edge closest to endPosition. endPosition
        // itself is kept, so Finished still places the character there.
        if (agentPath.status == NavMeshPathStatus.PathInvalid)
        {
            if(!NavMesh.FindClosestEdge(endPosition, out NavMeshHit hit, NavMesh.AllAreas))
            {
                agentPath = null;
                Debug.LogError("Path to destination " + myParam._destination +" is invalid for "+_context.name + "("+endPosition+")");
                OnMistake();
                return;
            }
            NavMesh.CalculatePath(startPosition, hit.position, NavMesh.AllAreas, agentPath);
            if (agentPath.status == NavMeshPathStatus.PathInvalid)
            {
                agentPath = null;
                Debug.LogError("Path to destination " + myParam._destination +" is invalid for "+_context.name + "("+endPosition+")");
                OnMistake();
                return;
            }
        }
        
        currentSegmentIndex = 0;
        // The old update needs only the corner index; the segment fields below serve the new
        // update alone.
        if (useOldUpdate)
            return;
        currentSegmentProgress = 0;
        agentPathCorners = agentPath.corners;
        // Takes corners 0 and 1 as the first segment and leaves the index at 1; a path with a
        // single corner finishes here.
        NextSegment();
        _context.SetLookAt(destination);
    }

    public void LookAtNextDestination()
    {
        _context.SetLookAt(destination);
    }
    private void ShowDebug(bool init, float deltaTime) {

        if (agentPathCorners == null)
            return;

        PlaneProj plane = Singleton<PlaneProj>.Instance;

        for (int i = 0; i < agentPathCorners.Length - 1; i++)
        {
            // Segment i is current when i + 1 equals currentSegmentIndex, since the index points
            // at the destination corner.
            bool isCurrentSegment = i + 1 == currentSegmentIndex;
            Vector3 p1 = plane.NavmeshToWorld(agentPathCorners[i]);
            Vector3 p2 = plane.NavmeshToWorld(agentPathCorners[i + 1]);
            Color c = isCurrentSegment ? Color.cyan : Color.magenta;
            UnityEngine.Debug.DrawLine(p1, p2, c);
        }
        Vector3 charPoint = _context.transformCached.position;
    }

    protected void Finished()
    {
        agentPathCorners = null;
        SetCharacterPosition(endPosition);
        Arrived();
    }

    private bool ComputeProgression()
    {
        // Overflow is carried into the next segment through world distance. On a 2-unit segment
        // (0.5), progress 1.3 leaves 0.3, which is 0.6 units; on a following 3-unit segment that
        // becomes 0.2. Short segments can be skipped in one pass.
        while (currentSegmentProgress >= 1)
        {
            currentSegmentProgress -= 1;
            float calculatedRatio = currentSegmentProgress / worldToSegment;
            // Returns true once the path is done, after Finished has run.
            if (NextSegment())
                return true;
            currentSegmentProgress = calculatedRatio * worldToSegment;
        }

        _context.SetLookAt(destination);
        return false;
    }

    private bool NextSegment()
    {
        if (agentPathCorners == null || currentSegmentIndex >= (agentPathCorners.Length - 1))
        {
            Finished();
            return true;
        }

        start = agentPathCorners[currentSegmentIndex++];
        destination = agentPathCorners[currentSegmentIndex];
        worldToSegment = 1.0f / (destination - start).magnitude;
        return false;
    }

    public override void update(float deltaTime)
	{
        // Frames with zero or negative delta leave the character where it is.
        if (deltaTime <= 0 )
            return;
        if (useOldUpdate)
        {
            updateold(deltaTime);
            return;
        }

        // Progress is advanced after placing the character, so overflow from the previous frame is
        // resolved here before interpolating.
        bool needProgression = currentSegmentProgress >= 1;
        if (needProgression && ComputeProgression())
            return;

        // A null path means path building failed, and the move simply finishes.
        if(agentPath == null)
        {
            Finished();
            return;
        }
        
        Vector3 position = Vector3.Lerp(start, destination, currentSegmentProgress);
        SetCharacterPosition(position);
        if(showDebug)
            ShowDebug(needProgression, deltaTime);
        // At Speed 3, dt 0.02 and worldToSegment 0.25, progress grows by 0.015.
        currentSegmentProgress += deltaTime * _context.Speed * worldToSegment;
    }

    /// <summary>
    /// Each frame this moves Speed * deltaTime toward the current corner and snaps to the corner
    /// once within that distance. Reaching the last corner calls Arrived directly, without
    /// Finished.
    /// </summary>
    public void updateold(float deltaTime) {

        if (deltaTime <= 0 )
            return;

        if (agentPath == null)
		{
            Arrived();
            return;
        }
        var agentPathCorners = agentPath.corners;
        if (currentSegmentIndex >= agentPathCorners.Length)
			return;

        PlaneProj plane = Singleton<PlaneProj>.Instance;
        Vector3 currentPosition = plane.WorldToNavmesh(contextTransform.position);
        
        Vector3 destination = agentPathCorners[currentSegmentIndex];
        Vector3 directionToDestination = destination - currentPosition;
        // A zero direction means the current corner's direction has not been computed yet, so it
        // is normalized once and the character turns toward the corner.
        if (nextNormalizedDirection == Vector3.zero)
        {
            nextNormalizedDirection = directionToDestination.normalized;
            _context.SetLookAt(destination);
        }

        float distance = _context.Speed * deltaTime;
        if (directionToDestination.sqrMagnitude > distance * distance)
        {
            currentPosition += nextNormalizedDirection * distance;
        }
        else
		{
            // Reset so the next corner's direction is computed on the next frame.
            nextNormalizedDirection = Vector3.zero;
            currentPosition = destination;
            if (currentSegmentIndex < agentPathCorners.Length - 1)
            {
                currentSegmentIndex++;
            }
			else
			{
                contextTransform.position = plane.NavmeshToWorld(currentPosition);
                Arrived();
                return;
			}
        }
		contextTransform.position = plane.NavmeshToWorld(currentPosition);
    }

    protected Vector3 nextNormalizedDirection = Vector3.zero;

    public override void OnSelected() { }
    public override void OnDeselected() { }

    public override string ToString() => $"MoveToState - {baseParam?.ToString() ?? "NoBaseParam"}";

    protected virtual void OnStartMoving() 
    {
        _context.Character.run = true;
    }
    protected virtual void Arrived() 
    {
        _context.Character.run = false;
        // Faces along the anchor point's direction from the end position.
        _context.SetLookAt(endPosition + lookAtDirectionAtEnd);
    }
    protected virtual void OnMistake() { }

    private void SetCharacterPosition(Vector3 navMeshPosition) => contextTransform.position = Singleton<PlaneProj>.Instance.NavmeshToWorld(navMeshPosition);

    /// <summary>
    /// Both cheats flip static flags that every instance shares, and the menu label for the second
    /// comes from NavigationType.
    /// </summary>
    [CheatFunction(CheatCategory.InGame, true)]
    static void ToggleNavigationDebug()
    {
        showDebug = !showDebug;
    }
    
    static string NavigationType()
    {
        return useOldUpdate ? "NAV OLD UPDATE" : "NAV NEW UPDATE";
    }
    
    [CheatFunction(CheatCategory.InGame, true, CustomMenuDisplay = nameof(NavigationType))]
    static void ToggleNavigationUpdate()
    {
        useOldUpdate = !useOldUpdate;
    }
}
