/*
 * Each frame, in edit mode as well as play mode, passes the fade transform's world-to-local matrix
 * and the sprite's texture to the renderer through a property block. A shader reading _FadeMatrix
 * can then fade the sprite relative to that transform.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class FadeTextureByTransform : MonoBehaviour
{
    [SerializeField]         private Transform              _fadeTransform;
    private                         MaterialPropertyBlock _block;
    private                         SpriteRenderer        _renderer;

    private void Update()
    {
         if(_renderer == null) _renderer = GetComponent<SpriteRenderer>();
         if(_block == null) _block       = new();
         // With no fade transform set, no block is applied.
         if(_fadeTransform != null)
         {
             _block.SetMatrix("_FadeMatrix", _fadeTransform.worldToLocalMatrix);
             _block.SetTexture("_MainTex", _renderer.sprite.texture);
             _renderer.SetPropertyBlock(_block);
         }
         
    }
}
