/*
 * Component whose only member is a private PlaneProj reference.
 */
using UnityEngine;
using ELRENOR;

public class ProjectablePosition : ELRENORMono
{
	private PlaneProj proj;
}
