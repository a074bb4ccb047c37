/*
 * Holds the shared references for the printing minigame: the barren, the paper found in its
 * children at start, and the pickup and print sounds. Its parts read these sounds through it.
 */
using System.Collections;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class PrintingMinigame : THMinigame<PrintingMinigamePreset>
{
    [SerializeField]
    [Required]
    private PrintingBarren _barren;

    public PrintingBarren Barren => _barren;

    [SerializeField]
    private SFX _pickupPaperSfx;
    [SerializeField]
    private SFX _pickupBarrenSfx;
    [SerializeField]
    private SFX _printSfx;

    public override bool IsInfinite => false;

    public PrintingPaper PrintingPaper { get; private set; }

    public SFX PickupPaperSfx => _pickupPaperSfx;

    public SFX PickupBarrenSfx => _pickupBarrenSfx;
    public SFX PrintSfx => _printSfx;

    protected override IEnumerator StartMinigame()
    {
        // PrintingPaper stays null until this coroutine runs.
        PrintingPaper = GetComponentInChildren<PrintingPaper>();

        yield return null;
    }
}
