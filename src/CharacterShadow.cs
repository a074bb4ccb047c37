/*
 * Places a shadow object under the character each late frame, using the pelvis for horizontal
 * position and the root for height, and can turn it along a 3D camera's flattened forward
 * direction or reset its rotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterShadow : MonoBehaviour
{
    public Transform character;
    public Transform pelvis;

    public Transform cam3D;

    void LateUpdate()
    {
        if (!character || !pelvis) return;
        this.transform.position = new Vector3(pelvis.position.x, character.position.y, pelvis.position.z);
    }

    public void LookAt3DCamera()
    {
        if (!cam3D)
        {
            var go = GameObject.Find("Cine3D_Camera");
            if (go)
                cam3D = go.transform;
        }

        if (cam3D)
        {
            var pos = cam3D.forward;
            // Zeroing y keeps the look target level with the shadow, so it turns only around the
            // vertical axis.
            pos.y = 0;
            pos += transform.position;
            transform.LookAt(pos);
        }
    }

    public void Remove3DCamera()
    {
        cam3D = null;
        this.transform.localEulerAngles = Vector3.zero;
    }
}
