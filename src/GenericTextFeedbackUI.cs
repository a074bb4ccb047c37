/*
 * A VFXUI that exposes a TextMeshPro text field.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class GenericTextFeedbackUI : VFXUI
{
    [SerializeField] public TextMeshProUGUI text;
}
