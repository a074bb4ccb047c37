/*
 * Hero service asking for a product; its balloon shows the product's sprite and override, and
 * setting the sprite does nothing.
 */
using UnityEngine;

public class ProductRequest : HeroService
{
    public Product product;

    public override Sprite GetBalloonSprite()
    {
        return product.sprite;
    }

    public override void SetBalloonSprite(Sprite sprite)
    {
        
    }

    public PositionSizeOverwrite GetPositionSizeOverwrite()
    {
        return product.PositionSizeOverwrite;
    }
}
