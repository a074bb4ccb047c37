/*
 * Drives head blend shapes from UI sliders: each frame slider i sets blend shape i, and
 * ResetBlendshapes zeroes every slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlendshapeSetter : MonoBehaviour
{
    public SkinnedMeshRenderer head;
    public Slider[] sliders;

    void LateUpdate()
    {
        if (!head)
        {
            return;
        }

        for (int i = 0; i < sliders.Length; i++)
        {
            head.SetBlendShapeWeight(i, sliders[i].value);
        }
    }

    public void ResetBlendshapes()
    {
        for (int i = 0; i < sliders.Length; i++)
        {
            sliders[i].value = 0;
        }
    }
}
