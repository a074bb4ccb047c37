/*
 * On start, if the screen is wider than maxRatio, narrows the width to height times maxRatio,
 * keeping fullscreen mode. For example, 1080 high with maxRatio 2 gives 2160 wide.
 */
using ELRENOR;
using UnityEngine;

public class ScreenMaxRatio : MonoBehaviour
{

    void Start()
    {
        if ((float)Screen.width / Screen.height > ScriptableObjectSingleton<ApplicationParameters>.Instance.maxRatio)
        {
            int width = (int)(Screen.height * ScriptableObjectSingleton<ApplicationParameters>.Instance.maxRatio);
            Debug.Log("Forcing screen resolution to :" + width + " x " + Screen.height);
            Screen.SetResolution(width, Screen.height, Screen.fullScreen);
        }
    }
}
