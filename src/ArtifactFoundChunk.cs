using System.Collections;
using System.Linq;
using ELRENOR;
using MiveRix;
using UnityEngine;

/// <summary>
/// One stone chunk covering the found artifact piece. A tap makes an idle chunk shake; a tap on a
/// shaking chunk breaks it and it falls away along the minigame's movement curves. When a chunk
/// falls and none is shaking, a random idle one starts shaking, so there is always a target; the
/// game is won once every chunk has fallen.
/// </summary>
public class ArtifactFoundChunk : MinigameWinBehaviour<ArtifactPieceFoundMinigame>
{
    public enum ChunkState
    {
        Idle,
        Shaking,
        Falling,
        Fallen
    }

    [SerializeField] private float _shakeAmplitude = 0.02f;
    [SerializeField] private float _shakeFrequency = 30f;
    [SerializeField] private float _fallDistance = 2f;

    private Vector3 _restPosition;
    private float _shakeTime;

    public ChunkState State { get; private set; } = ChunkState.Idle;

    public override bool IsDone => State == ChunkState.Fallen;

    protected override void Awake()
    {
        base.Awake();
        _restPosition = transform.localPosition;
    }

    public void ForceShake()
    {
        if (State == ChunkState.Idle)
        {
            State = ChunkState.Shaking;
            _shakeTime = 0f;
        }
    }

    private void Update()
    {
        if (State == ChunkState.Shaking)
        {
            _shakeTime += Time.deltaTime;
            // Sideways sine around the rest position: with amplitude 0.02 and frequency 30, x
            // swings within ±0.02 thirty times a second.
            float offset = Mathf.Sin(_shakeTime * _shakeFrequency * 2f * Mathf.PI) * _shakeAmplitude;
            transform.localPosition = _restPosition + new Vector3(offset, 0f, 0f);
        }

        // Every chunk tests the click itself, so each chunk under the pointer reacts.
        if (_minigame == null || !Input.GetMouseButtonDown(0) || !ContainsPoint(_minigame.MouseWorldSpacePosition))
        {
            return;
        }

        // First tap makes an idle chunk shake, second tap breaks it; taps on falling or fallen
        // chunks are ignored.
        if (State == ChunkState.Idle)
        {
            ForceShake();
            _minigame.TutorialDone();
        }
        else if (State == ChunkState.Shaking)
        {
            _minigame.TutorialDone();
            StartCoroutine(Fall());
        }
    }

    private bool ContainsPoint(Vector3 point)
    {
        if (Collider != null)
        {
            return Collider.OverlapPoint(point);
        }
        if (SpriteRenderer == null)
        {
            return false;
        }
        Bounds b = SpriteRenderer.bounds;
        return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
    }

    private IEnumerator Fall()
    {
        State = ChunkState.Falling;
        // Clears the shake offset so the fall starts from the unshaken position.
        transform.localPosition = _restPosition;
        if (_minigame.BreakStoneParticle)
        {
            Instantiate(_minigame.BreakStoneParticle, transform.position, transform.rotation, transform.parent);
        }
        SFXSingletonPlayer.StaticPlay(_minigame.BreakStoneSfx, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);

        // Runs after State is Falling, so this chunk is never picked as the next idle one.
        ShakeNextChunk();

        Vector3 start = transform.position;
        // Chunks left of the minigame's centre fall to the left; one exactly at the centre falls
        // right.
        float side = Mathf.Sign(start.x - _minigame.transform.position.x);
        if (side == 0f) side = 1f;
        // The minimum keeps elapsed / duration from dividing by zero.
        float duration = Mathf.Max(0.01f, _minigame.FallDuration);
        float elapsed = 0f;
        while (elapsed < duration)
        {
            float t = elapsed / duration;
            // Without curves the chunk moves linearly sideways and down; near the end that is
            // about (side, -1) * 2 = 2 units each way.
            float dx = _minigame.HorizontalMovementCurve != null ? _minigame.HorizontalMovementCurve.Evaluate(t) : t;
            float dy = _minigame.VerticalMovementCurve != null ? _minigame.VerticalMovementCurve.Evaluate(t) : -t;
            transform.position = start + new Vector3(side * dx, dy, 0f) * _fallDistance;
            yield return null;
            elapsed += Time.deltaTime;
        }

        State = ChunkState.Fallen;
        // Deactivating stops Update; IsDone reads the Fallen state.
        gameObject.SetActive(false);
    }

    private void ShakeNextChunk()
    {
        var chunks = _minigame.AllChunks;
        if (chunks == null || chunks.Any(c => c != this && c.State == ChunkState.Shaking) || _minigame.AllShakingOrFalling)
        {
            return;
        }
        var idle = chunks.Where(c => c.State == ChunkState.Idle).ToList();
        if (idle.Count > 0)
        {
            UnityUtils.GetRandomElement(idle).ForceShake();
        }
    }
}
