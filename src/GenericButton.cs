using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// A UI button that plays a click sound (the subclass picks the sound and the mixer group;
/// overrideGenericSFX replaces the shared one).
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class GenericButton : MonoBehaviour
{
    [SerializeField]
    protected SFX overrideGenericSFX;

    private Button _button;

    public Button Button => _button ? _button : (_button = GetComponent<Button>());

    protected virtual void Awake()
    {
        if (Button)
        {
            Button.onClick.AddListener(OnButtonClicked);
        }
    }

    protected virtual void OnButtonClicked()
    {
        SFX sfx = GetSFX();
        if (sfx != null)
        {
            SFXSingletonPlayer.StaticPlay(sfx, GetAMG());
        }
    }

    protected abstract SFX GetSFX();

    protected abstract AudioMixerGroup GetAMG();
}
