/*
 * Each frame reapplies the head and body materials at skinIndex, so a change through the inspector
 * or SetIndex shows on the next frame; both arrays need entries 0 to 2.
 */
using UnityEngine;

public class CustomerSkinSetter : MonoBehaviour
{
    public SkinnedMeshRenderer head;
    public SkinnedMeshRenderer body;
    public Material[] headMaterials;
    public Material[] bodyMaterials;
    [Range(0, 2)] public int skinIndex;

    void Update()
    {
        SetCustomerSkin();
    }

    void SetCustomerSkin()
    {
        if (head)
        {
            head.sharedMaterial = headMaterials[skinIndex];
        }
        if (body)
        {
            body.sharedMaterial = bodyMaterials[skinIndex];
        }
    }

    public void SetIndex(int index)
    {
        skinIndex = index;
    }
}
