/*
 * Plays a scroll transition when a past level becomes ready. The scroll object starts hidden, is
 * shown on levelReady only for past levels, and its Animation plays one second later. Each frame,
 * _time is pushed as a global shader float, so animating that field drives the transition cutoff
 * in shaders.
 */
using Sirenix.OdinInspector;
using ELRENOR;
using MiveRix;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class PastTransitionScroll : MonoBehaviour {
    private static readonly int CutoffTimePropertyID = Shader.PropertyToID("_PastLevelTransitionCutoffTime");
    
    [SerializeField] private float _time;
    [SerializeField] [Required] private GameObject _scrollObject;
    private Animation _animation;

    private void Awake() {
        _animation = GetComponent<Animation>();
    }

    protected void OnEnable() {
        _scrollObject.SetActive(false);

        // Listeners added inside this context are tied to this component, so OnDisable can remove
        // them with a single call.
        using (GameEventSystem.Context(this)) {
            GameEventSystem.Events.levelReady.AddListener(StartAnimation);
        }
    }

    protected void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Update() {
        Shader.SetGlobalFloat(CutoffTimePropertyID, _time);
    }

    private void StartAnimation(LevelComposition arg0) {
        // A level without balancing data counts as non-past, and the scroll stays hidden.
        if (arg0.balancing == null || !arg0.balancing.IsPastLevel()) return;
        _scrollObject.SetActive(true);
        
        this.DelayExec(1f, () => {
            _animation.Play();
        });
    }
}
