/*
 * Supplies a button-based minigame with gesture positions, prefabs and hero animation. Each new
 * gesture is placed on screen over one of the button's points and starts the gesture's hero
 * animation. Progress events then advance that animation. OnStartGame adds the progress listener,
 * and OnEndGame removes it and stops any animation still playing.
 */
using MiveRix;
using UnityEngine;

public class GameButtonSimpleGameDataProvider : ISimpleGameDataProvider
{
    private readonly ISimpleGamePointProvider button;

    /// <summary>
    /// Holds the animation currently driven on the hero, or null when none is playing.
    /// </summary>
    private TimedAnimation? gestureAnimation;

    public GameButtonSimpleGameDataProvider(ISimpleGamePointProvider button)
    {
        this.button = button;
    }

    public void OnStartGame()
    {
        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.GameEventSystem.Events.onGestureProgress.AddListener(OnGestureProgress);
        }
    }

    private void OnGestureProgress(BaseGesture gesture)
    {
        // A gesture without a clip leaves the hero's animation unchanged.
        if (!gesture.heroAnimation.HasClip())
        {
            return;
        }

        var hero = Hero.Instance.Character;
        // The first progress event starts the animation; later ones set its advance from the
        // gesture's progress.
        if (!gestureAnimation.HasValue)
        {
            gestureAnimation = gesture.heroAnimation;
            gestureAnimation.Value.StartPlayOn(hero);
        }
        else
        {
            gestureAnimation.Value.SetAdvance(hero, gesture.AnimProgess);
        }
    }

    public void OnEndGame(int quickActionDeadLine)
    {
        if (gestureAnimation.HasValue)
        {
            gestureAnimation.Value.StopPlayOn(Hero.Instance.Character);
        }
        gestureAnimation = null;
        ELRENOR.GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
    }

    public void OnNewGesture(int index, BaseGesture gesture)
    {
        // Modulo(index) picks the button point, and the main camera converts its world position to
        // a screen point for the gesture.
        gesture.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, button.GetSimpleGamePoint().Modulo(index).WorldPosition);

        // The zero-delay call defers the start, then replaces any animation stored from the
        // previous gesture.
        Hero.Instance.DelayExec(0f, delegate
        {
            if (!gesture.heroAnimation.HasClip())
            {
                return;
            }

            var hero = Hero.Instance.Character;
            gestureAnimation = gesture.heroAnimation;
            gestureAnimation.Value.StartPlayOn(hero);
        });
    }

    public BaseGesture GetPrefab(GestureType paramGestureType)
    {
        return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);
    }
}
