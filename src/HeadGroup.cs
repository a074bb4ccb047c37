/*
 * Makes a head object follow a parent transform's position and rotation every late frame and copy
 * a skeleton bone's scale. AutoCorrectHeadOutlineWidth sets the head material's outline width from
 * the body material's, divided by the averaged scales of this object and the head, so the visible
 * outline thickness matches.
 */
using MiveRix;

using UnityEngine;

[ExecuteInEditMode]
public class HeadGroup : MonoBehaviour
{
    protected static int outlineWidthHash = Shader.PropertyToID("_OutlineWidth");

    public Transform theParent;
    public bool scaleCompensate;
    public Transform skeletonScaleBone;
    public Transform head;
    public Material headMaterial;
    public Material bodyMaterial;

    void Awake()
    {
        ReScale();
        // ReScale runs once right away and again through DelayExec with a 0.3 delay.
        this.DelayExec(0.3f, () => { ReScale(); }, false, false);
    }

    void LateUpdate()
    {
        ReParent();
        ReScale();
    }

    public void ReParent()
    {
        if (!theParent) return;
        transform.position = theParent.position;
        transform.rotation = theParent.rotation;
    }

    public void ReScale()
    {
        // Scale is copied only when scaleCompensate is off; turning it on keeps whatever local
        // scale the object already has.
        if (!scaleCompensate && skeletonScaleBone)
            transform.localScale = skeletonScaleBone.localScale;
    }

    public void AutoCorrectHeadOutlineWidth()
    {
        if (!headMaterial || !bodyMaterial || !head)
        {
            return;
        }

        // Each scale is the mean of its three axes, e.g. (1, 2, 3) gives 2.
        float bodyScale = (transform.localScale.x + transform.localScale.y + transform.localScale.z) / 3;
        float headScale = (head.localScale.x + head.localScale.y + head.localScale.z) / 3;

        // Example: body width 0.02 with bodyScale 2 and headScale 0.5 stays 0.02, while bodyScale
        // 2 and headScale 2 give 0.005.
        headMaterial.SetFloat(outlineWidthHash, bodyMaterial.GetFloat(outlineWidthHash) / (bodyScale * headScale));
    }
}
