/*
 * A treasure piece that removes its uncover points every frame the left mouse button is held,
 * using the dig radius padded by 0.02. With radius 0.1 it clears points closer than 0.12.
 */
using UnityEngine;

public class OptionalArtifactPiceMinigameHandler : SpriteFillMinigameHandler
{
    private float _digRadius = 0.1f;

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            DigCircle(_minigame.MouseWorldSpacePosition, _digRadius + 0.02f);
        }
    }

    public void Setup(Sprite sprite, float digRadius = 0.1f)
    {
        _digRadius = digRadius;
        SetupSprite(sprite);
    }
}
