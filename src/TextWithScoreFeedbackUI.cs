/*
 * Holds the feedback and score text fields for a VFXUI-based effect.
 */
using ELRENOR;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TextWithScoreFeedbackUI : VFXUI
{
    [SerializeField] public TextMeshProUGUI feedbackText;
    [SerializeField] public TextMeshProUGUI scoreText;
}
