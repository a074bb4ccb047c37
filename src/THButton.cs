/*
 * Button variant whose color-tint transition recolors every Graphic under the target graphic
 * rather than the target alone, and which raises a separate event when clicked while not
 * interactable. DoStateTransition takes the color for the state from the ColorBlock and passes it
 * to ColorTween, which cross-fades each graphic in the lazily collected Graphics array. Other
 * transition modes go to the base Button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class THButton : Button
{
    [SerializeField] private Graphic[] _graphics;
    private SelectionState _currentState;

    public void CollectChildGraphics()
    {
        _graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
    }
    
    /// <summary>
    /// Children are collected on first use or when the cached array is empty, and a non-empty cache
    /// is not rebuilt here, so CollectChildGraphics is the way to refresh it.
    /// </summary>
    protected Graphic[] Graphics
    {
        get
        {
            if (_graphics == null || _graphics.Length == 0)
            {
                _graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
            }
            return _graphics;
        }
    }
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        _currentState = state;

        if (transition != Transition.ColorTint)
        {
            base.DoStateTransition(state, instant);
            return;
        }

        Color targetColor;
        switch (state)
        {
            case SelectionState.Normal:
                targetColor = colors.normalColor;
                break;
            case SelectionState.Highlighted:
                targetColor = colors.highlightedColor;
                break;
            case SelectionState.Pressed:
                targetColor = colors.pressedColor;
                break;
            case SelectionState.Disabled:
                targetColor = colors.disabledColor;
                break;
            case SelectionState.Selected:
                targetColor = colors.selectedColor;
                break;
            // Any state not listed tints black.
            default:
                targetColor = Color.black;
                break;
        }

        // The tint is scaled by colorMultiplier on every channel, alpha included: pressed grey
        // (0.5,0.5,0.5,1) with multiplier 2 becomes (1,1,1,2). An inactive object gets no tween.
        if (gameObject.activeInHierarchy)
            ColorTween(targetColor * colors.colorMultiplier, instant);
    }

    private void ColorTween(Color targetColor, bool instant)
    {
        if (targetGraphic == null)
            return;

        foreach (Graphic target in Graphics)
        {
            if (target == null)
                continue;

            target.CrossFadeColor(targetColor, instant ? 0 : colors.fadeDuration, true, true);
        }
    }
    
    [SerializeField]
    private ButtonClickedEvent _onDisabledClick = new ButtonClickedEvent();
    
    public ButtonClickedEvent OnDisabledClick
    {
        get { return _onDisabledClick; }
        set { _onDisabledClick = value; }
    }
    
    public override void OnPointerClick(PointerEventData eventData)
    {
        // The disabled-click event fires first, then the base handler runs either way.
        if (!interactable)
        {
            OnDisabledClick.Invoke();
        }

        base.OnPointerClick(eventData);
    }
}
