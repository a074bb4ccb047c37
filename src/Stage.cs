/*
 * Serializable tuning for one tap stage: how much each tap fills and how fast the circle declines.
 */
using System;
using UnityEngine;

[Serializable]
public class Stage 
{
	[SerializeField] private float _circleDeclineSpeed = 0.5f;
	[SerializeField] private float _fillPerTap = 0.2f; 

	public float FillPerTap => _fillPerTap;
	public float CircleDeclineSpeed => _circleDeclineSpeed;
}
