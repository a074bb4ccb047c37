/*
 * Opens a store page in the system browser, using the URL of the first entry whose platform
 * matches the running platform, or fallbackUrl when none matches.
 */
using ELRENOR;
using UnityEngine;

internal class BuyOtherGame : ELRENORMono
{
    [System.Serializable]
    public struct PlatformBuy
    {
        public RuntimePlatform platform;
        public string url;
    }

    [Tooltip("When the platform isn't in the list, use this URL")] [SerializeField]
    string fallbackUrl;

    [SerializeField] private PlatformBuy[] platforms;

    public void GotoBuyPage()
    {
        // The first match wins, so later entries for the same platform are never used.
        foreach (var platform in platforms)
        {
            if (platform.platform == Application.platform)
            {
                LoadUrl(platform.url);
                return;
            }
        }

        LoadUrl(fallbackUrl);
    }

    void LoadUrl(string url)
    {
        Application.OpenURL(url);
    }
}
