/*
 * Outside play mode, moves the object 1000 units left every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorHideInScene : MonoBehaviour
{
    void Update()
    {
        if (!Application.isPlaying)
            transform.position = Vector3.left * 1000;
    }
}
