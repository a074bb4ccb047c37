/*
 * Shuffles where a set of product buttons sit on the map. Each button's hero points, hint point,
 * plane anchor offset and work animation move along with its position, so whatever belongs to a
 * spot stays at that spot. Scramble swaps the buttons pairwise, then asks the HintManager to
 * recompute the arrow for the new layout.
 */
using ELRENOR;
using UnityEngine;

public class ButtonScrambler : ELRENORMono
{
    [SerializeField]
    private ProductButton[] scrambleList; //il faut garder dans le script l'ordre des boutons tel qu'il est dans la map actuellement

    public void Scramble() 
    {
        // i runs from the last index down to 1, and slot i swaps with a random earlier slot,
        // because Unity's int Range excludes its max. With 3 buttons, i=2 swaps with 0 or 1, then
        // i=1 swaps with 0.
        for (int i = scrambleList.Length; --i > 0;) 
        {
            Exchange(scrambleList[i], scrambleList[Random.Range(0, i)]);
        }
        HintManager.Instance.RecomputeArrowPosition();
    }


    private void Exchange(ProductButton p0, ProductButton p1) 
    {
        Vector3 tmp = p0.transform.position;
        p0.transform.position = p1.transform.position;
        p1.transform.position = tmp;

        var ht = p0.heroPoints;
        p0.heroPoints = p1.heroPoints;
        p1.heroPoints = ht;

        var hp = p0.hintPoint;
        p0.hintPoint = p1.hintPoint;
        p1.hintPoint = hp;

        var a0 = p0.GetComponent<PlaneAnchor>();
        var a1 = p1.GetComponent<PlaneAnchor>();
        var tmp2 = a0.OffsetAnchor;
        a0.OffsetAnchor = a1.OffsetAnchor;
        a1.OffsetAnchor = tmp2;

        // Make the change effective
        a0.enabled = false;
        a1.enabled = false;
        a0.enabled = true;
        a1.enabled = true;

        // The pointables get the same off/on toggle so they follow the buttons' new positions.
        p0.pointable.enabled = false;
        p0.pointable.enabled = true;

        p1.pointable.enabled = false;
        p1.pointable.enabled = true;


        var tmp3 = p0.workAnimation;
        p0.workAnimation = p1.workAnimation;
        p1.workAnimation = tmp3;
    }
}
