// Stand-in for Steamworks.NET's SteamManager script (global namespace): the component that starts the Steam API.
// There is no Steam client here, so it never initializes and Initialized stays false.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static bool s_Initialized;

    public static bool Initialized => s_Initialized;

    void Awake()
    {
        Debug.Log("[Steamworks.NET] Steam is not running here; SteamManager is not initialized.");
    }
}
