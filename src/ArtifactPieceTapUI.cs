/*
 * Copies one fill amount onto every assigned image each frame; NextStage empties the fill and
 * advances a stage counter, and IsFull reports a fill of at least one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactPieceTapUI : MonoBehaviour
{
    [SerializeField] private Image[] _fillImages;
    
    private float _fillAmount = 0;
    private int _stageId;
    public bool IsFull => _fillAmount >= 1;

    private void Awake()
    {
    }

    private void LateUpdate()
    {
        foreach (var image in _fillImages)
            image.fillAmount = _fillAmount;
    }

    private void Update()
    {
        _fillAmount = Mathf.Clamp(_fillAmount, 0, 10);
    }

    public void NextStage()
    {
        _fillAmount = 0;
        _stageId++;
    }
}
