/*
 * Lowers the music to lowpassFrequency while enabled and sets the cutoff back to 22000 when
 * disabled.
 */
using ELRENOR;
using UnityEngine;

public class MusicLowpasser : MonoBehaviour
{
    [SerializeField] private float lowpassFrequency = 800f;
    
    private void OnEnable()
    {
        Singleton<MusicManager>.Instance.LowPassMusic(lowpassFrequency);
    }

    private void OnDisable()
    {
        Singleton<MusicManager>.Instance.LowPassMusic(22000);
    }
}
