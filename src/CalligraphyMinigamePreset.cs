/*
 * Stores the ordered strokes for the calligraphy minigame, each pairing a required stroke sprite
 * with its outline sprite, shown as side-by-side previews in the inspector.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


public class CalligraphyMinigamePreset : MiniGamePreset
{
    [SerializeField] private List<Stroke> _strokes;

    public List<Stroke> Strokes => _strokes;
    
    [System.Serializable]
    public class Stroke
    {
        [SerializeField]
        [Required, PreviewField, HorizontalGroup]
        private Sprite _strokeSprite;
        
        [SerializeField]
        [Required, PreviewField, HorizontalGroup]
        private Sprite _outlineSprite;

        public Sprite OutlineSprite => _outlineSprite;
        public Sprite StrokeSprite => _strokeSprite;
    }
}
