using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech balloon holding a text, with its pointer drawn on one side, sized around the text.
/// </summary>
public class DialogBalloon : Balloon
{
    public enum eTypeOfDialog
    {
        Normal,
        Phone,
        Tutorial,
        TutorialHint
    }

    public RectTransform balloonRect;

    [SerializeField] protected TextMeshProUGUI text;
    [SerializeField] protected Image icon;
    [Tooltip("One pointer object for each BalloonParameters.BalloonPointer value, in order.")]
    [SerializeField] protected GameObject[] pointers;
    [SerializeField] protected Vector2 padding = new Vector2(40f, 30f);

    public BalloonParameters.BalloonPointer Pointer { get; private set; }

    public string Text => text ? text.text : null;

    public void InitDialog(BalloonParameters.BalloonPointer pointer, string textValue)
    {
        Pointer = pointer;
        if (pointers != null)
        {
            for (int i = 0; i < pointers.Length; i++)
            {
                if (pointers[i])
                {
                    // Only the pointer whose index equals the enum value is shown. A value beyond
                    // the array hides every pointer.
                    pointers[i].SetActive(i == (int)pointer);
                }
            }
        }

        if (text)
        {
            text.SetText(textValue);
        }
        FitToText();
    }

    public void SetUpsideDown(bool upsideDown)
    {
        if (balloonRect)
        {
            Vector3 scale = balloonRect.localScale;
            // Abs makes repeated calls stable: asking for upside down twice does not flip the
            // balloon back.
            scale.y = upsideDown ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
            balloonRect.localScale = scale;
            if (text)
            {
                Vector3 textScale = text.transform.localScale;
                // The text is flipped together with the frame, so the two flips cancel and the
                // text still reads upright.
                textScale.y = scale.y < 0 ? -Mathf.Abs(textScale.y) : Mathf.Abs(textScale.y);
                text.transform.localScale = textScale;
            }
        }
    }

    protected virtual void OnEnable()
    {
        FitToText();
    }

    protected virtual Vector2 TextOffset()
    {
        return Vector2.zero;
    }

    // The balloon frame takes the size of the text area plus the padding; the text sits at the
    // offset given by TextOffset.
    protected void FitToText()
    {
        if (!text || !balloonRect)
        {
            return;
        }
        RectTransform textRect = text.GetComponent<RectTransform>();
        if (!textRect)
        {
            return;
        }
        textRect.anchoredPosition = TextOffset();
        // For example, a 200x50 text area with the default padding (40, 30) gives a 240x80 frame.
        balloonRect.sizeDelta = textRect.sizeDelta + padding;
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        if (icon)
        {
            icon.sprite = newSprite;
            // A null sprite hides the icon instead of showing an empty image.
            icon.gameObject.SetActive(newSprite != null);
        }
    }
}
