/*
 * Stores a facial expression as an asset of blend shape weights and three material floats, and
 * pushes it onto a SkinnedMeshRenderer either directly or as a blend between two expressions. The
 * nested Settings class holds the values and does all the work: its static methods write them to
 * the renderer's shared material and then to the mesh's blend shapes by fixed index, read them
 * back, or interpolate two sets. The outer asset wraps one Settings instance, exposes its fields
 * as read-only properties, and forwards to those static methods after checking that the asset
 * references exist. Material values are written first, so they still apply when the mesh fails the
 * blend shape check.
 */
using UnityEngine;

/// <summary>
/// Adds an entry to the editor's Create menu so expression assets can be made without code; order
/// 101 positions it among the other entries.
/// </summary>
[CreateAssetMenu(fileName = "FacialExpression", menuName = "Facial Expression", order = 101)]
public class FacialExpression : ScriptableObject {
    /// <summary>
    /// Fixed blend shape indices, so every mesh this is applied to must have its shapes in this
    /// order. Indices 0 to 14 are required by IsSkinnedMeshCompatible, while 15 to 17 are optional
    /// and each is checked against blendShapeCount before use.
    /// </summary>
    public const int eyebrowRightAngryIndex = 0;
    public const int eyebrowLeftAngryIndex = 1;
    public const int eyebrowRightSadIndex = 2;
    public const int eyebrowLeftSadIndex = 3;
    public const int eyebrowRightSurprisedIndex = 4;
    public const int eyebrowLeftSurprisedIndex = 5;
    public const int blinkRightIndex = 6;
    public const int blinkLeftIndex = 7;
    public const int mouthSmirkRightIndex = 8;
    public const int mouthSmirkLeftIndex = 9;
    public const int mouthSulkIndex = 10;
    public const int mouthSmileOpenIndex = 11;
    public const int mouthSmileIndex = 12;
    public const int mouthKissIndex = 13;
    public const int mouthOpenIndex = 14;
    /// <summary>
    /// The three optional shapes. A mesh with 16 blend shapes has indices 0 to 15, so it receives
    /// lowerEyelidRight (15) but not lowerEyelidLeft (16) or mouthBloat (17).
    /// </summary>
    public const int lowerEyelidRightIndex = 15;
    public const int lowerEyelidLeftIndex = 16;
    public const int mouthBloatIndex = 17;

    /// <summary>
    /// Shader property IDs are looked up once, when the class is first used, so every apply, blend
    /// and read call passes integers instead of hashing the names each time. A material lacking any
    /// of these properties is skipped by the HasProperty checks.
    /// </summary>
    public static int materialAngrinessID = Shader.PropertyToID("_Angriness");
    public static int materialTearsID = Shader.PropertyToID("_Tears");
    public static int materialSmirkID = Shader.PropertyToID("_Smirk");

    /// <summary>
    /// Serializable so Unity stores it inline in the asset, and so a bare Settings can be passed
    /// around without the asset, as FacialExpressionOverride does when it hands settings to
    /// Character.
    /// </summary>
    [System.Serializable]
    public class Settings {
        /// <summary>
        /// Blend shape weights use Unity's 0 to 100 scale. Range only limits the inspector slider;
        /// values set from code are passed through unclamped.
        /// </summary>
        [Range(0f, 100f)]
        [Sirenix.OdinInspector.PropertyOrder(0)]
        public float lowerEyelidRight;
        [Range(0f, 100f)]
        public float lowerEyelidLeft;
        [Range(0f, 100f)]
        public float mouthBloat;

        [Header("Blend Shapes")]
        [Range(0f, 100f)]
        public float eyebrowRightAngry;
        [Range(0f, 100f)]
        public float eyebrowLeftAngry;
        [Range(0f, 100f)]
        public float eyebrowRightSad;
        [Range(0f, 100f)]
        public float eyebrowLeftSad;
        [Range(0f, 100f)]
        public float eyebrowRightSurprised;
        [Range(0f, 100f)]
        public float eyebrowLeftSurprised;
        [Range(0f, 100f)]
        public float blinkRight;
        [Range(0f, 100f)]
        public float blinkLeft;
        [Range(0f, 100f)]
        public float mouthSmirkRight;
        [Range(0f, 100f)]
        public float mouthSmirkLeft;
        [Range(0f, 100f)]
        public float mouthSulk;
        [Range(0f, 100f)]
        public float mouthSmileOpen;
        [Range(0f, 100f)]
        public float mouthSmile;
        [Range(0f, 100f)]
        public float mouthKiss;
        [Range(0f, 100f)]
        public float mouthOpen;

        /// <summary>
        /// Material values use their own scales: angriness and tears run 0 to 1 and smirk runs -1
        /// to 1, so a negative smirk is a valid setting.
        /// </summary>
        [Header("Material Settings")]
        [Range(0f, 1f)]
        public float materialAngriness;
        [Range(0f, 1f)]
        public float materialTears;
        [Range(-1f, 1f)]
        public float materialSmirk;

        /// <summary>
        /// Writes one expression in full: the three material floats on the renderer's shared
        /// material, then the fifteen required blend shapes, then whichever optional shapes the
        /// mesh has. Because sharedMaterial is used, the material change shows on every renderer
        /// that shares that material, not just this one.
        /// </summary>
        public static void ApplyExpressionSettingsToSkinnedMesh(FacialExpression.Settings expressionSettings, SkinnedMeshRenderer skinnedMeshRenderer) {
            Material material = skinnedMeshRenderer.sharedMaterial;

            if(material.HasProperty(FacialExpression.materialAngrinessID)) {
                material.SetFloat(FacialExpression.materialAngrinessID, expressionSettings.materialAngriness);
            }
            if(material.HasProperty(FacialExpression.materialTearsID)) {
                material.SetFloat(FacialExpression.materialTearsID, expressionSettings.materialTears);
            }
            if(material.HasProperty(FacialExpression.materialSmirkID)) {
                material.SetFloat(FacialExpression.materialSmirkID, expressionSettings.materialSmirk);
            }

            // Stops before any blend shape write when the renderer or mesh is missing or has fewer
            // than 15 shapes, so an incompatible mesh still gets the material values but keeps its
            // current weights.
            if(!IsSkinnedMeshCompatible(skinnedMeshRenderer)) return;

            //Blend Shapes
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightAngryIndex, expressionSettings.eyebrowRightAngry);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftAngryIndex, expressionSettings.eyebrowLeftAngry);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightSadIndex, expressionSettings.eyebrowRightSad);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftSadIndex, expressionSettings.eyebrowLeftSad);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightSurprisedIndex, expressionSettings.eyebrowRightSurprised);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftSurprisedIndex, expressionSettings.eyebrowLeftSurprised);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.blinkRightIndex, expressionSettings.blinkRight);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.blinkLeftIndex, expressionSettings.blinkLeft);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmirkRightIndex, expressionSettings.mouthSmirkRight);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmirkLeftIndex, expressionSettings.mouthSmirkLeft);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSulkIndex, expressionSettings.mouthSulk);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmileOpenIndex, expressionSettings.mouthSmileOpen);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmileIndex, expressionSettings.mouthSmile);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthKissIndex, expressionSettings.mouthKiss);
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthOpenIndex, expressionSettings.mouthOpen);

            // Each optional shape is guarded separately because a mesh may carry none, some or all
            // of indices 15 to 17.
            if(FacialExpression.lowerEyelidRightIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.lowerEyelidRightIndex, expressionSettings.lowerEyelidRight);
            }
            if(FacialExpression.lowerEyelidLeftIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.lowerEyelidLeftIndex, expressionSettings.lowerEyelidLeft);
            }
            if(FacialExpression.mouthBloatIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthBloatIndex, expressionSettings.mouthBloat);
            }
        }

        /// <summary>
        /// Same order and guards as ApplyExpressionSettingsToSkinnedMesh, but each value is
        /// Mathf.Lerp of the two settings, which clamps t to 0..1. Example: mouthSmile from 20 to
        /// 80 at t = 0.25 writes 20 + (80 - 20) * 0.25 = 35, and t = 1.5 is clamped and writes 80.
        /// Calling this each frame with a rising t animates from one expression to the other
        /// without allocating a new Settings.
        /// </summary>
        public static void BlendExpressionSettingsOnSkinnedMesh(FacialExpression.Settings expressionSettingsFrom, FacialExpression.Settings expressionSettingsTo, float t, SkinnedMeshRenderer skinnedMeshRenderer) {
            Material material = skinnedMeshRenderer.sharedMaterial;

            if(material.HasProperty(FacialExpression.materialAngrinessID)) {
                material.SetFloat(FacialExpression.materialAngrinessID, Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t));
            }
            if(material.HasProperty(FacialExpression.materialTearsID)) {
                material.SetFloat(FacialExpression.materialTearsID, Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t));
            }
            if(material.HasProperty(FacialExpression.materialSmirkID)) {
                material.SetFloat(FacialExpression.materialSmirkID, Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t));
            }

            // The blended material values have already been written at this point, so an
            // incompatible mesh still fades its material values.
            if(!IsSkinnedMeshCompatible(skinnedMeshRenderer)) return;

            //Blend Shapes
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowRightSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.eyebrowLeftSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.blinkRightIndex, Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.blinkLeftIndex, Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmirkRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmirkRight, expressionSettingsTo.mouthSmirkRight, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmirkLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmirkLeft, expressionSettingsTo.mouthSmirkLeft, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSulkIndex, Mathf.Lerp(expressionSettingsFrom.mouthSulk, expressionSettingsTo.mouthSulk, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmileOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthSmileIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmile, expressionSettingsTo.mouthSmile, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthKissIndex, Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t));
            skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t));

            if(FacialExpression.lowerEyelidRightIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.lowerEyelidRightIndex, Mathf.Lerp(expressionSettingsFrom.lowerEyelidRight, expressionSettingsTo.lowerEyelidRight, t));
            }
            if(FacialExpression.lowerEyelidLeftIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.lowerEyelidLeftIndex, Mathf.Lerp(expressionSettingsFrom.lowerEyelidLeft, expressionSettingsTo.lowerEyelidLeft, t));
            }
            if(FacialExpression.mouthBloatIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                skinnedMeshRenderer.SetBlendShapeWeight(FacialExpression.mouthBloatIndex, Mathf.Lerp(expressionSettingsFrom.mouthBloat, expressionSettingsTo.mouthBloat, t));
            }
        }

        /// <summary>
        /// Builds a Settings snapshot from the renderer's current state, the reverse of
        /// ApplyExpressionSettingsToSkinnedMesh. Any value that cannot be read stays at its default
        /// of 0: a missing material or property, every blend shape when the mesh fails the
        /// compatibility check, and each optional shape the mesh lacks.
        /// </summary>
        public static FacialExpression.Settings GetSettingsFromSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer) {
            FacialExpression.Settings settings = new FacialExpression.Settings();

            // A renderer without a shared material is allowed here; the three material values then
            // stay 0.
            Material material = skinnedMeshRenderer.sharedMaterial;
            if(material != null) {
                if(material.HasProperty(FacialExpression.materialAngrinessID)) {
                    settings.materialAngriness = material.GetFloat(FacialExpression.materialAngrinessID);
                }
                if(material.HasProperty(FacialExpression.materialTearsID)) {
                    settings.materialTears = material.GetFloat(FacialExpression.materialTearsID);
                }
                if(material.HasProperty(FacialExpression.materialSmirkID)) {
                    settings.materialSmirk = material.GetFloat(FacialExpression.materialSmirkID);
                }
            }

            // Returning here yields material values only, with every blend shape field left at 0.
            if(!IsSkinnedMeshCompatible(skinnedMeshRenderer)) return settings;

            settings.eyebrowRightAngry = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowRightAngryIndex);
            settings.eyebrowLeftAngry = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowLeftAngryIndex);
            settings.eyebrowRightSad = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowRightSadIndex);
            settings.eyebrowLeftSad = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowLeftSadIndex);
            settings.eyebrowRightSurprised = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowRightSurprisedIndex);
            settings.eyebrowLeftSurprised = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.eyebrowLeftSurprisedIndex);
            settings.blinkRight = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.blinkRightIndex);
            settings.blinkLeft = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.blinkLeftIndex);
            settings.mouthSmirkRight = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthSmirkRightIndex);
            settings.mouthSmirkLeft = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthSmirkLeftIndex);
            settings.mouthSulk = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthSulkIndex);
            settings.mouthSmileOpen = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthSmileOpenIndex);
            settings.mouthSmile = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthSmileIndex);
            settings.mouthKiss = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthKissIndex);
            settings.mouthOpen = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthOpenIndex);
            if(FacialExpression.lowerEyelidRightIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                settings.lowerEyelidRight = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.lowerEyelidRightIndex);
            }
            if(FacialExpression.lowerEyelidLeftIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                settings.lowerEyelidLeft = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.lowerEyelidLeftIndex);
            }
            if(FacialExpression.mouthBloatIndex < skinnedMeshRenderer.sharedMesh.blendShapeCount) {
                settings.mouthBloat = skinnedMeshRenderer.GetBlendShapeWeight(FacialExpression.mouthBloatIndex);
            }

            return settings;
        }

        /// <summary>
        /// Returns a new Settings in which each of the 21 fields is Mathf.Lerp of the two inputs
        /// with t clamped to 0..1, so t = 0 copies from and t = 1 copies to. Unlike
        /// BlendExpressionSettingsOnSkinnedMesh it touches no renderer, so the result can be stored
        /// or applied later; the optional shapes are interpolated whether or not any mesh has them.
        /// </summary>
        public static FacialExpression.Settings Lerp(FacialExpression.Settings expressionSettingsFrom, FacialExpression.Settings expressionSettingsTo, float t) {
            return new FacialExpression.Settings {
                eyebrowRightAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t),
                eyebrowLeftAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t),
                eyebrowRightSad = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t),
                eyebrowLeftSad = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t),
                eyebrowRightSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t),
                eyebrowLeftSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t),
                blinkRight = Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t),
                blinkLeft = Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t),
                mouthSmirkRight = Mathf.Lerp(expressionSettingsFrom.mouthSmirkRight, expressionSettingsTo.mouthSmirkRight, t),
                mouthSmirkLeft = Mathf.Lerp(expressionSettingsFrom.mouthSmirkLeft, expressionSettingsTo.mouthSmirkLeft, t),
                mouthSulk = Mathf.Lerp(expressionSettingsFrom.mouthSulk, expressionSettingsTo.mouthSulk, t),
                mouthSmileOpen = Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t),
                mouthSmile = Mathf.Lerp(expressionSettingsFrom.mouthSmile, expressionSettingsTo.mouthSmile, t),
                mouthKiss = Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t),
                mouthOpen = Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t),
                lowerEyelidRight = Mathf.Lerp(expressionSettingsFrom.lowerEyelidRight, expressionSettingsTo.lowerEyelidRight, t),
                lowerEyelidLeft = Mathf.Lerp(expressionSettingsFrom.lowerEyelidLeft, expressionSettingsTo.lowerEyelidLeft, t),
                mouthBloat = Mathf.Lerp(expressionSettingsFrom.mouthBloat, expressionSettingsTo.mouthBloat, t),
                materialAngriness = Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t),
                materialTears = Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t),
                materialSmirk = Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t)
            };
        }

        /// <summary>
        /// Lists every field on its own line under a header, for logging and debugging.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("FacialExpression.Settings");
            sb.Append("\neyebrowRightAngry: " + eyebrowRightAngry);
            sb.Append("\neyebrowLeftAngry: " + eyebrowLeftAngry);
            sb.Append("\neyebrowRightSad: " + eyebrowRightSad);
            sb.Append("\neyebrowLeftSad: " + eyebrowLeftSad);
            sb.Append("\neyebrowRightSurprised: " + eyebrowRightSurprised);
            sb.Append("\neyebrowLeftSurprised: " + eyebrowLeftSurprised);
            sb.Append("\nblinkRight: " + blinkRight);
            sb.Append("\nblinkLeft: " + blinkLeft);
            sb.Append("\nmouthSmirkRight: " + mouthSmirkRight);
            sb.Append("\nmouthSmirkLeft: " + mouthSmirkLeft);
            sb.Append("\nmouthSulk: " + mouthSulk);
            sb.Append("\nmouthSmileOpen: " + mouthSmileOpen);
            sb.Append("\nmouthSmile: " + mouthSmile);
            sb.Append("\nmouthKiss: " + mouthKiss);
            sb.Append("\nmouthOpen: " + mouthOpen);
            sb.Append("\nlowerEyelidRight: " + lowerEyelidRight);
            sb.Append("\nlowerEyelidLeft: " + lowerEyelidLeft);
            sb.Append("\nmouthBloat: " + mouthBloat);
            // The extra newline leaves a blank line between the blend shape weights and the
            // material values.
            sb.Append("\n");
            sb.Append("\nmaterialAngriness: " + materialAngriness);
            sb.Append("\nmaterialTears: " + materialTears);
            sb.Append("\nmaterialSmirk: " + materialSmirk);
            return sb.ToString();
        }

        /// <summary>
        /// Instance shortcut for applying this settings object, with the same order and guards as
        /// the static method.
        /// </summary>
        public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer) {
            ApplyExpressionSettingsToSkinnedMesh(this, skinnedMeshRenderer);
        }

        /// <summary>
        /// A renderer counts as compatible when it and its shared mesh exist and the mesh has more
        /// than 14 blend shapes, that is at least the 15 required indices 0 to 14. The negation
        /// tests use Unity's object truthiness, so destroyed objects also fail.
        /// </summary>
        public static bool IsSkinnedMeshCompatible(SkinnedMeshRenderer skinnedMeshRenderer) {
            if(!skinnedMeshRenderer || !skinnedMeshRenderer.sharedMesh)
                return false;

            return skinnedMeshRenderer.sharedMesh.blendShapeCount > FacialExpression.mouthOpenIndex;
        }
    }

    /// <summary>
    /// The asset's only stored data; every property and apply method reads from this one instance,
    /// so changing it at runtime affects every user holding this asset.
    /// </summary>
    [Header("Settings")]
    public FacialExpression.Settings settings;

    /// <summary>
    /// Read-only forwards to settings, so callers can read values from the asset without reaching
    /// into the nested object.
    /// </summary>
    public float lowerEyelidRight => settings.lowerEyelidRight;
    public float lowerEyelidLeft => settings.lowerEyelidLeft;
    public float mouthBloat => settings.mouthBloat;
    public float eyebrowRightAngry => settings.eyebrowRightAngry;
    public float eyebrowLeftAngry => settings.eyebrowLeftAngry;
    public float eyebrowRightSad => settings.eyebrowRightSad;
    public float eyebrowLeftSad => settings.eyebrowLeftSad;
    public float eyebrowRightSurprised => settings.eyebrowRightSurprised;
    public float eyebrowLeftSurprised => settings.eyebrowLeftSurprised;
    public float blinkRight => settings.blinkRight;
    public float blinkLeft => settings.blinkLeft;
    public float mouthSmirkRight => settings.mouthSmirkRight;
    public float mouthSmirkLeft => settings.mouthSmirkLeft;
    public float mouthSulk => settings.mouthSulk;
    public float mouthSmileOpen => settings.mouthSmileOpen;
    public float mouthSmile => settings.mouthSmile;
    public float mouthKiss => settings.mouthKiss;
    public float mouthOpen => settings.mouthOpen;
    public float materialAngriness => settings.materialAngriness;
    public float materialTears => settings.materialTears;
    public float materialSmirk => settings.materialSmirk;

    /// <summary>
    /// Forwards to the static method, which ignores a null or destroyed asset.
    /// </summary>
    public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer) {
        FacialExpression.ApplyExpressionToSkinnedMesh(this, skinnedMeshRenderer);
    }

    /// <summary>
    /// Does nothing when the asset is null or destroyed, so callers can pass an unassigned field;
    /// otherwise applies its settings exactly as Settings.ApplyExpressionSettingsToSkinnedMesh
    /// does.
    /// </summary>
    public static void ApplyExpressionToSkinnedMesh(FacialExpression facialExpression, SkinnedMeshRenderer skinnedMeshRenderer) {
        if(!facialExpression)
            return;

        FacialExpression.Settings.ApplyExpressionSettingsToSkinnedMesh(facialExpression.settings, skinnedMeshRenderer);
    }

    /// <summary>
    /// Both assets must exist; if either is missing nothing is written, not even the material
    /// values, and the mesh keeps its current look.
    /// </summary>
    public static void BlendExpressionsOnSkinnedMesh(FacialExpression facialExpressionFrom, FacialExpression facialExpressionTo, float t, SkinnedMeshRenderer skinnedMeshRenderer) {
        if(!facialExpressionFrom || !facialExpressionTo)
            return;

        FacialExpression.Settings.BlendExpressionSettingsOnSkinnedMesh(facialExpressionFrom.settings, facialExpressionTo.settings, t, skinnedMeshRenderer);
    }
}
