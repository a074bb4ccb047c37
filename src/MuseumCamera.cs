/*
 * Turns its attached camera on or off so that main menu pages can choose whether the museum
 * backdrop renders.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MuseumCamera : MiveRix.Singleton<MuseumCamera>
{
    private Camera _camera;

    protected override void Awake()
    {
        base.Awake();

        _camera = GetComponent<Camera>();
    }

    public void SetActive(bool isMuseumScreen)
    {
        _camera.enabled = isMuseumScreen;
    }
}
