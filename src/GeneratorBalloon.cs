using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The balloon over a generator showing the product it needs; clicking it raises
/// generatorBalloonClicked.
/// </summary>
public class GeneratorBalloon : Balloon
{
    [SerializeField]
    private Image productImage;

    public Generator Generator { get; private set; }
    public Product Product { get; private set; }

    /// <summary>
    /// A null product clears the image. The pointable is set up only when both it and parentCanvas
    /// are set.
    /// </summary>
    public void InitWithProduct(Product product, Generator generator)
    {
        Product = product;
        Generator = generator;
        ChangeBalloonDisplayedSprite(product ? product.sprite : null);
        if (pointable && parentCanvas)
        {
            pointable.ActivateUIPointable(parentCanvas.transform.position, true);
        }
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        if (productImage)
        {
            productImage.sprite = newSprite;
        }
    }

    public void OnClicked()
    {
        // Nothing is raised if no generator was given or it has been destroyed.
        if (Generator)
        {
            GameEventSystem.Events.generatorBalloonClicked.Invoke(Generator);
        }
    }
}
