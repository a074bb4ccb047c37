/*
 * Hides its Canvas while the game is paused and shows it again on resume. The Canvas component is
 * fetched on first use and then cached.
 */
using ELRENOR;
using UnityEngine;

public class HeartVFXCanvas : ELRENORMono
{
    private Canvas _canvas;

    public Canvas Canvas {
        get
        {
            if (_canvas == null)
            {
                _canvas = GetComponent<Canvas>();
            }
            return _canvas;
        }
    }

    public void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var ev = GameEventSystem.Events;
            ev.pauseChanged.AddListener(OnPauseChanged);
        }
    }

    private void OnPauseChanged(bool arg0)
    {
        Canvas.enabled = !arg0;
    }
}
