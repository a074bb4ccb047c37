using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog balloon styled as a phone message, showing the caller's picture, name and the message
/// time.
/// </summary>
public class PhoneDialogBalloon : DialogBalloon
{
    [SerializeField] private Image characterImage;
    [SerializeField] private TextMeshProUGUI characterNameText;
    [SerializeField] private TextMeshProUGUI timeText;

    public void SetPhoneInfo(Sprite characterSprite, string characterName, string phoneTime)
    {
        if (characterImage)
        {
            characterImage.sprite = characterSprite;
            characterImage.gameObject.SetActive(characterSprite != null);
        }
        if (characterNameText)
        {
            characterNameText.SetText(characterName ?? "");
        }
        if (timeText)
        {
            timeText.SetText(phoneTime ?? "");
        }
    }
}
