using System;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup announcing something newly unlocked: title, message, second message, optional
/// "unlocked" stamp and picture; the callback runs once it is closed.
/// </summary>
public class UnlockPopup : PopupBaseWindow
{
    [Header("UnlockPopup")]
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private TextMeshProUGUI _secondMessageText;
    [SerializeField] private GameObject _unlockedStamp;
    [SerializeField] private Image _image;

    private Action _onClosed;

    public void Init(string title, string message, string secondMessage, bool showUnlocked, Sprite sprite, Action onClosed)
    {
        SetText(_titleText, title);
        SetText(_messageText, message);
        SetText(_secondMessageText, secondMessage);
        if (_unlockedStamp)
        {
            _unlockedStamp.SetActive(showUnlocked);
        }
        if (_image)
        {
            _image.sprite = sprite;
            // A null sprite hides the image.
            _image.gameObject.SetActive(sprite != null);
        }
        // Each Init replaces the callback, so only the last one runs.
        _onClosed = onClosed;
    }

    public override void OnClosed()
    {
        base.OnClosed();
        Action callback = _onClosed;
        // Cleared before invoking, so the callback runs once even if it opens or inits the popup
        // again.
        _onClosed = null;
        callback?.Invoke();
    }

    private static void SetText(TextMeshProUGUI field, string localizationId)
    {
        if (!field)
        {
            return;
        }
        bool empty = string.IsNullOrEmpty(localizationId);
        field.gameObject.SetActive(!empty);
        field.SetText(empty ? "" : Localization.Localize(localizationId));
    }
}
