/*
 * Builds a character from archetype assets, in the editor as well as at runtime. Whenever
 * inspector values change, OnValidate clamps the selections, scales the skeleton, places the eyes
 * and the head group, then assigns body, head, eye and outfit meshes and materials. Scaling must
 * come before eye placement, because the head group's scale is read from the bone and root scales
 * that SetSkeletonScale has just set. Update keeps the head group on the animated head bone each
 * frame.
 */
using UnityEngine;

/// <summary>
/// Makes Update run in the editor too, so the head group tracks the head bone while editing.
/// </summary>
[ExecuteInEditMode]
public class CharacterGenerator : MonoBehaviour
{
    [Header("CHARACTER LOOK")]

    [Space(10)] public int archetypeIndex;
    public Archetype[] archetypes;

    [Space(6)] public int hatIndex;
    public int hairIndex;
    public int propIndex;
    public int upIndex;
    public int downIndex;
    public int shoesIndex;

    [Space(6)] public EyesColoursPalette eyesColoursPalette;
    public int eyesColourIndex;

    [Header("GAME OBJECTS")]

    [Space(10)] public SkinnedMeshRenderer body;

    [Space(6)] public Transform headGroup;
    public SkinnedMeshRenderer head;
    public Transform eyeLeft, eyeRight;

    [Space(6)] public SkinnedMeshRenderer outfitHat;
    public SkinnedMeshRenderer outfitHair;
    public SkinnedMeshRenderer outfitProp;
    public SkinnedMeshRenderer outfitUp;
    public SkinnedMeshRenderer outfitDown;
    public SkinnedMeshRenderer outfitShoes;

    bool child;

    [Space(6)] public Transform skeletonRoot;
    public Transform headBone;
    [Header("SKELETON")]
    [Space(10)] [Range(0.9f, 1.1f)] public float skeletonScale = 1f;
    /// <summary>
    /// Subtracted from skeletonScale for child archetypes, so a scale of 1 becomes 0.7.
    /// </summary>
    float childScaleOffset = .3f;

    [Header("MISC")]

    [Space(10)] public bool randomizeCharacter;

    void OnValidate()
    {
        archetypeIndex = Mathf.Clamp(archetypeIndex, 0, archetypes.Length - 1);

        // The length test runs first so an empty array is never indexed; an unassigned archetype
        // slot also stops every update.
        if (archetypes.Length == 0 || !archetypes[archetypeIndex])
        {
            return;
        }

        // Clamping comes first because every later step indexes the archetype's arrays with these
        // values.
        ClampIndexes();

        SetSkeletonScale();
        SetEyesPosition();

        SetCharacterBody();
        SetEyesColour();
        SetCharacterOutfit();

        if (randomizeCharacter)
        {
            RandomizeCharacter();
        }
    }

    void Update()
    {
        SetHeadGroupPosition();
    }

    void ClampIndexes()
    {
        if (eyesColoursPalette)
        {
            // The upper bound is itself kept at 0 or above, so an empty palette clamps the index
            // to 0 rather than -1.
            eyesColourIndex = Mathf.Clamp(eyesColourIndex, 0, Mathf.Clamp(eyesColoursPalette.eyesColours.Length - 1, 0, 100));
        }
        // -1 is the value that hides a slot; an empty list clamps to -1.
        hatIndex = Mathf.Clamp(hatIndex, -1, archetypes[archetypeIndex].hats.Length - 1);
        hairIndex = Mathf.Clamp(hairIndex, -1, archetypes[archetypeIndex].hair.Length - 1);
        propIndex = Mathf.Clamp(propIndex, -1, archetypes[archetypeIndex].props.Length - 1);
        upIndex = Mathf.Clamp(upIndex, -1, archetypes[archetypeIndex].ups.Length - 1);
        downIndex = Mathf.Clamp(downIndex, -1, archetypes[archetypeIndex].downs.Length - 1);
        shoesIndex = Mathf.Clamp(shoesIndex, -1, archetypes[archetypeIndex].shoes.Length - 1);
    }

    void SetSkeletonScale()
    {
        if (!skeletonRoot || !headBone)
        {
            return;
        }
        child = archetypes[archetypeIndex].child;
        // Example: an adult at 1.05 gives a root scale of 1.05; a child at 1.0 gives 0.7.
        skeletonRoot.localScale = child ? Vector3.one * (skeletonScale - childScaleOffset) : Vector3.one * skeletonScale;
        // The head bone gets the inverse of the root scale, 1/0.7 ≈ 1.43 for that child, so the
        // product used for the head group comes back to 1.
        headBone.localScale = child ? Vector3.one / skeletonRoot.localScale.x : Vector3.one;
    }

    void SetEyesPosition()
    {
        SetHeadGroupPosition();

        if (!eyeLeft || !eyeRight)
        {
            return;
        }
        eyeLeft.localPosition = archetypes[archetypeIndex].eyeOffset;
        // The right eye mirrors the left across X: an offset of (0.03, 0.05, 0.1) gives (-0.03,
        // 0.05, 0.1).
        eyeRight.localPosition = Vector3.Scale(archetypes[archetypeIndex].eyeOffset, new Vector3(-1, 1, 1));
    }

    void SetHeadGroupPosition()
    {
        if (!headGroup || !headBone)
        {
            return;
        }
        headGroup.position = headBone.position;
        headGroup.rotation = headBone.rotation;
        // Component-wise product of bone and root scale: for the child example 1.43 × 0.7 ≈ 1, and
        // for an adult at 1.05 it is 1.05.
        headGroup.localScale = Vector3.Scale(headBone.localScale, skeletonRoot.localScale);
    }

    void SetCharacterBody()
    {
        if (!body || !head)
        {
            return;
        }
        Archetype at = archetypes[archetypeIndex];
        // All four assets are required; if any is missing, the renderers keep their current meshes
        // and materials.
        if (!at.body || !at.bodyMaterial || !at.head || !at.headMaterial)
        {
            return;
        }
        body.sharedMesh = at.body;
        body.sharedMaterial = at.bodyMaterial;
        head.sharedMesh = at.head;
        head.sharedMaterial = at.headMaterial;
    }

    void SetEyesColour(bool random = false)
    {
        // The null check looks at the entry at the current index, before any random pick replaces
        // it.
        if (!eyesColoursPalette ||
            !eyesColoursPalette.eyesColours[eyesColourIndex])
        {
            return;
        }
        MeshRenderer eye_L = eyeLeft.GetComponent<MeshRenderer>();
        MeshRenderer eye_R = eyeRight.GetComponent<MeshRenderer>();
        if (random)
        {
            // Integer Random.Range excludes the upper bound, so any palette entry can be picked.
            eyesColourIndex = Random.Range(0, eyesColoursPalette.eyesColours.Length);
        }
        eye_L.sharedMaterial = eye_R.sharedMaterial = eyesColoursPalette.eyesColours[eyesColourIndex];
    }
    void SetCharacterOutfit(
        bool randomizeHat = false,
        bool randomizeHair = false,
        bool randomizeProp = false,
        bool randomizeUp = false,
        bool randomizeDown = false,
        bool randomizeShoes = false)
    {
        // All six slot renderers are required; if one is missing, neither randomization nor
        // assignment happens.
        if (!outfitHat || !outfitHair || !outfitProp || !outfitUp || !outfitDown || !outfitShoes)
        {
            return;
        }
        if (randomizeHat)
        {
            // Hats and props start the range at -1 so they can come out empty; hair, ups, downs
            // and shoes always pick an entry when their list has one.
            hatIndex = Random.Range(-1, archetypes[archetypeIndex].hats.Length);
        }
        if (randomizeHair)
        {
            hairIndex = Random.Range(0, archetypes[archetypeIndex].hair.Length);
        }
        if (randomizeProp)
        {
            propIndex = Random.Range(-1, archetypes[archetypeIndex].props.Length);
        }
        if (randomizeUp)
        {
            upIndex = Random.Range(0, archetypes[archetypeIndex].ups.Length);
        }
        if (randomizeDown)
        {
            downIndex = Random.Range(0, archetypes[archetypeIndex].downs.Length);
        }
        if (randomizeShoes)
        {
            shoesIndex = Random.Range(0, archetypes[archetypeIndex].shoes.Length);
        }
        // An empty outfit array clamps to -1, which skips the array lookup; GetOutfit then hides
        // the slot.
        ClampIndexes();
        GetOutfit(hatIndex, outfitHat, hatIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].hats[Mathf.Clamp(hatIndex, 0, 100)]);
        GetOutfit(hairIndex, outfitHair, hairIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].hair[Mathf.Clamp(hairIndex, 0, 100)]);
        GetOutfit(propIndex, outfitProp, propIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].props[Mathf.Clamp(propIndex, 0, 100)]);
        GetOutfit(upIndex, outfitUp, upIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].ups[Mathf.Clamp(upIndex, 0, 100)]);
        GetOutfit(downIndex, outfitDown, downIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].downs[Mathf.Clamp(downIndex, 0, 100)]);
        GetOutfit(shoesIndex, outfitShoes, shoesIndex == -1 ? default(Outfit) : archetypes[archetypeIndex].shoes[Mathf.Clamp(shoesIndex, 0, 100)]);
    }

    void GetOutfit(int index, SkinnedMeshRenderer outfitSMR, Outfit outfit)
    {
        // -1 deactivates the slot's object. Any other index activates it, and an outfit without a
        // mesh or material leaves the renderer showing what it had before.
        if (index != -1)
        {
            outfitSMR.gameObject.SetActive(true);

            if (!outfit.mesh || !outfit.material)
            {
                return;
            }
            outfitSMR.sharedMesh = outfit.mesh;
            outfitSMR.sharedMaterial = outfit.material;
        }
        else
        {
            outfitSMR.gameObject.SetActive(false);
        }
    }

    public void RandomizeCharacter()
    {
        archetypeIndex = Random.Range(0, archetypes.Length);
        skeletonScale = Random.Range(0.9f, 1.1f);

        SetSkeletonScale();
        SetEyesPosition();
        SetCharacterBody();
        // Eye colour is not rerolled here; the outfit call also clamps the new indexes against the
        // chosen archetype.
        SetCharacterOutfit(true, true, true, true, true, true);

        randomizeCharacter = false;
    }
}
