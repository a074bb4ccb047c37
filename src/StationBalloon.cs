/*
 * UI balloon that shows a station's sprite and relays player input for the customer it belongs to.
 * Clicks raise stationBalloonClicked with the customer, and pointer enter and exit go either to
 * the customer or to the customer's current station. Customer must be set before input arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class StationBalloon : Balloon
{
    [SerializeField]
    public Image stationImage;

    /// <summary>
    /// Used for determining if the station balloon still has an valid customer
    /// </summary>
    [HideInInspector]
    public Customer Customer;

    /// <summary>
    /// Initializes the balloon. 
    /// </summary>
    public void InitWithStationParameters(StationParameters parameters)
    {
        ChangeBalloonDisplayedSprite(parameters.balloonSprite);
        pointable.ActivateUIPointable(parentCanvas.transform.position, true);
        // A zero size means the station gives no overwrite, and the image keeps its layout.
        if(parameters.PositionSizeOverwrite.Size != Vector2.zero)
        {
            PositionSizeOverwrite overwrite = parameters.PositionSizeOverwrite;
            var rt = stationImage.GetComponent<RectTransform>();
            rt.anchoredPosition = overwrite.Position;
            rt.sizeDelta = overwrite.Size;
        }
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        stationImage.sprite = newSprite;
    }

    public void OnClicked()
    {
        if (Customer != null)
        {
            ELRENOR.GameEventSystem.Events.stationBalloonClicked.Invoke(this.Customer);
        }
        else
        {
            Debug.LogError("Station balloon was clicked but it has no customer");
        }
    }

    public void OnPointerEnter()
    {
        if (!Customer.currentStation)
        {
            Debug.LogError("Customer " + Customer.name + "has no station");
            return;
        }

        // When the station is occupied and this customer is asking for it, the hover goes to the
        // customer; otherwise it goes to the station itself. OnPointerExit uses the same rule, so
        // enter and exit reach the same object.
        if (Customer.currentStation.IsOccupied() && Customer.IsAskingForStation())
        {
            Customer.OnPointerEnter();
        } else
        {
            Customer.currentStation.OnPointerEnter();
        }
    }

    public void OnPointerExit()
    {
        if (!Customer.currentStation)
        {
            Debug.LogError("Customer " + Customer.name + "has no station");
            return;
        }

        if (Customer.currentStation.IsOccupied() && Customer.IsAskingForStation())
        {
            Customer.OnPointerExit();
        }
        else
        {
            Customer.currentStation.OnPointerExit();
        }
    }
}
