/*
 * Reflection object for water; builds its matrix from the scene's plane projection dimensions.
 */
using ELRENOR;
using UnityEngine;

public class WaterReflection : RefleftionRenderingObject {
	[SerializeField] private float _refectionHeight = 0.2f;
	[SerializeField] private float _reflectionStretch = 1f;

	public override Matrix4x4 GetReflectionMatrix() {
		var plane = Singleton<PlaneProj>.Instance;
		var matrix = Matrix4x4.identity;
		// Only the y row changes: y' = -stretch*y + (2*Height/Depth)*z + Height - reflection
		// height. Example: stretch 1, Height 2, Depth 4 and height 0.2 give y' = -y + z + 1.8.
		matrix[1, 0] = 0;                    //xy
		matrix[1, 1] = -_reflectionStretch;	 //yy
		matrix[1, 2] = plane.Height / plane.Depth * 2;		 //zy
		matrix[1, 3] = plane.Height * 0.5f * 2 - _refectionHeight; // y shift
		return matrix;
	}
}
