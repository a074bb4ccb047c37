/*
 * Places a pooled heart particle effect just in front of a customer's balloon anchor. It picks a
 * gold or normal material from the customer's mood, then sets the draw order from its depth.
 */
using UnityEngine;

public class InWorldHeartVFX : ParticleVFX
{
    [SerializeField]
    Material goldHeartMaterial;
    
    [SerializeField]
    Material normalHeartMaterial;
    
    ParticleSystemRenderer _renderer;
    public ParticleSystemRenderer Renderer => _renderer ?? (_renderer = GetComponentInChildren<ParticleSystemRenderer>());
    
    public void InitForCustomer(Customer aCustomer)
    {
        // Unity's overloaded bool checks skip customers or moods that are missing or destroyed,
        // leaving the effect as it was.
        if (!aCustomer || !aCustomer.mood)
            return;

        Renderer.material = aCustomer.mood.IsGolden() ?
            goldHeartMaterial :
            normalHeartMaterial;
        // The position must be set before sorting, so the order is computed from the new z, which
        // is 0.1 further along world forward than the anchor.
        transform.position = aCustomer.Character.GetBalloonAnchorPosition() + Vector3.forward * 0.1f;
        SetSortingOrder(PlaneProj.Instance.GetSortingOrder(transform.position.z));
    }

    public void SetSortingOrder(int zOrder)
    {
        Renderer.sortingOrder = zOrder;
    }
}
