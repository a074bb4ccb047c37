/*
 * Render pipeline asset that creates the custom pipeline and exposes its settings. These are
 * outline width and color, chosen between a present set and a past set by
 * LightingSettings.IsPastLevel, plus a blit material and Offset and Scale vectors. The outline
 * properties are read again on every access, so switching the time period changes them without
 * rebuilding the pipeline.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
 using SylaZo.Scripts.SRP;

public class SylaZoPipelineAsset : RenderPipelineAsset {
	[Serializable]
	private class OutlineSettings {
		/// <summary>
		/// Defaults give a black outline 0.03 wide.
		/// </summary>
		[SerializeField] private float _outlineWidth = 0.03f;
		[SerializeField] private Color _outlineColor = Color.black;

		public Color OutlineColor => _outlineColor;
		public float OutlineWidth => _outlineWidth;
	}

	[SerializeField] private OutlineSettings _presentOutlines;
	[SerializeField] private OutlineSettings _pastOutlines;
	[SerializeField] private Material _blitMaterial;

	public Vector2 Offset;
	public Vector2 Scale;

	/// <summary>
	/// Inspector-only view of the pipeline's current screenshot texture.
	/// </summary>
	[ShowInInspector] 
	private RenderTexture _screenshot => SylaZoRenderPipeline.ScreenshotRenderTexture;

	private OutlineSettings CurrentOutlineSetting => LightingSettings.IsPastLevel ? _pastOutlines : _presentOutlines;

	public Color OutlineColor => CurrentOutlineSetting.OutlineColor;
	public float OutlineWidth => CurrentOutlineSetting.OutlineWidth;
	public Material BlitMaterial => _blitMaterial;

	protected override RenderPipeline CreatePipeline() {
		return new SylaZoRenderPipeline(this);
	}
}
