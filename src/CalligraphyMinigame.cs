/*
 * Runs an ordered calligraphy minigame: on start it finds the dig ground among its children and
 * spawns one sign per preset stroke, and each frame a mouse drag digs a pen-sized circle into that
 * ground.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class CalligraphyMinigame : THMinigame<CalligraphyMinigamePreset>
{
    [SerializeField]
    private float _penRadius = 0.1f;
    [SerializeField]
    private float _penTollerance = 0.03f;
    
    [SerializeField, Required]
    private CaligraphySign _signPrefab;

    [SerializeField] private SFX _stroke;
    private CaligraphySign _lastSign;
    public DigGroundHandler Ground { get; private set; }

    public override bool IsInfinite => false;
    protected override bool Ordered => true;

    public float PenRadius => _penRadius;
    public SFX Stroke => _stroke;

    protected override void Update()
    {
        base.Update();

        if (MouseIsDragging)
        {
            Ground.DigAtPosition(MouseWorldSpacePosition, _penRadius);
        }
    }

    protected override IEnumerator StartMinigame()
    {
        
        Ground = GetComponentInChildren<DigGroundHandler>();

       
        for (int i = 0; i < Preset.Strokes.Count; i++)
        {
            var stroke = Preset.Strokes[i];
            var sign = Instantiate(_signPrefab, transform);
            // Signs are created in list order, each given i * -10 (0, -10, -20, ...) and the
            // shared pen tolerance.
            sign.Setup(stroke.StrokeSprite, stroke.OutlineSprite, i * -10, _penTollerance);
        }

        yield return null;
    }
}
