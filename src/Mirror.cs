/*
 * Reflection object for a sprite mirror; its reflection matrix flips depth and lifts by a fixed
 * height offset.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Mirror : RefleftionRenderingObject {
    [SerializeField] private float _reflectionHeightOffset = 1f;
    private PlaneAnchor _anchor;

    /// <summary>
    /// Reads the PlaneAnchor that Awake fetched from the same GameObject.
    /// </summary>
    public Vector3 BasePosition => _anchor.OffsetAnchor.WorldPosition;

    private void Awake() {
        _anchor = GetComponent<PlaneAnchor>();
    }

    public override Matrix4x4 GetReflectionMatrix() {
        // Scale (1,1,-1) mirrors z, and the translation is then applied on y. With offset 1, the
        // point (0,0,2) maps to (0,1,-2).
        return Matrix4x4.TRS(Vector3.up * _reflectionHeightOffset, Quaternion.identity, new Vector3(1f, 1f, -1f));
    }
}
