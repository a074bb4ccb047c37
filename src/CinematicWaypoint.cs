/*
 * Marker component with no members that also runs in edit mode.
 */
using UnityEngine.Playables;
using ELRENOR;
using UnityEngine;


[ExecuteInEditMode]
public class CinematicWaypoint : ELRENORMono
{
}
