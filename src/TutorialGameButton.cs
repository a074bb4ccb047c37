/*
 * Tutorial button that uses the product click sound settings and handles mouse presses itself by
 * testing the pointer's world position against its Pointable hitboxes. When a tutorial hint
 * balloon opens with this object's name, the button marks itself as requested and raises
 * tutorialHintRequested. The next press then closes the hint, raises dialogSkipped, plays the
 * click sound and clears the flag. Every press inside the hitboxes also raises gameButtonClicked.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;

public class TutorialGameButton : GameButton
{
    protected override AudioMixerGroup audioMixerGroup => ScriptableObjectSingleton<GameParameters>.Instance.productsAMG;

    public override SFX onClickedSFX => ScriptableObjectSingleton<GameParameters>.Instance.productsClickSFX;

    private bool isRequested;

    private Pointable _pointable;
    public Pointable Pointable
    {
        get
        {
            if( _pointable == null)
            {
                _pointable = GetComponent<Pointable>();
            }
            return _pointable;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Registers with this as owner, matching the UnregisterFromAllEvents(this) call in
        // OnDisable.
        GameEventSystem.Events.tutorialHintBalloonOpened.AddListener(OnTutorialBalloonOpened, this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Pointable.HitboxesContainPoint(wp))
            {
                OnButtonPressed();
                GameEventSystem.Events.gameButtonClicked.Invoke(this);
            }
        }
    }

    private void OnTutorialBalloonOpened(string arg0)
    {
        // The balloon is matched by GameObject name, so buttons sharing a name would all react.
        if(arg0 == this.gameObject.name)
        {
            //this is the button that requested the help, doesn't need help
            isRequested = true;

            GameEventSystem.Events.tutorialHintRequested.Invoke(this);
        }
    }

    public void OnButtonPressed()
    {
        if (isRequested)
        {
            GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
            isRequested = false;

            //because no dialog is going on during the minigame I can simply forward the request to the tutorial
            GameEventSystem.Events.dialogSkipped.Invoke();
            OnClickedSFX();
        }
    }
}
