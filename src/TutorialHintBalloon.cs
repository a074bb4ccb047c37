/*
 * Phone dialog balloon for tutorial hints that raises the tutorial balloon events on open and
 * close, and passes hintButtonName along with the hint event.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using Sirenix.OdinInspector;
using UnityEngine;

public class TutorialHintBalloon : PhoneDialogBalloon
{
    [HideInInspector]
    public string hintButtonName;
    public override void OnOpened()
    {
        base.OnOpened();
        Events.tutorialBalloonOpened.Invoke();
        Events.tutorialHintBalloonOpened.Invoke(hintButtonName);
    }

    public override void Close()
    {
        base.Close();
        Events.tutorialBalloonClosed.Invoke();
    }
}
