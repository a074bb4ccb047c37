/*
 * Copies the scroll view's vertical normalized position (0 at bottom, 1 at top) into the slider
 * when called.
 */
using UnityEngine.UI;
using UnityEngine;

public class ScrollPosition : MonoBehaviour {

    public Slider slider;

    public ScrollRect scrollRect;

	public void ChangeScrollPos()
    {
        slider.value = scrollRect.verticalNormalizedPosition;
    }


}
