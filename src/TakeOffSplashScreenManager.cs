/*
 * Splash screen that holds the first scene load until localization reports it is loaded, then
 * loads scene index 1 behind a loading screen that survives the switch. OnEnable hooks the
 * localization event and both GDPR buttons, and hides the GDPR panel and language button if the
 * panel is showing; OnDisable drops every event registration. Accepting GDPR stores a PlayerPrefs
 * flag and launches the game directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ELRENOR.GameEventSystem;
using ELRENOR;
using UnityEngine.UI;
using MiveRix;

public class TakeOffSplashScreenManager : SplashscreenManager
{
    [SerializeField]
    private GameObject _gdpr = default;

    [SerializeField]
    private GameObject _collectorsLogo = default;

    [SerializeField]
    private Button _acceptGdprButton = default;

    [SerializeField]
    private Button _privacyPolicyGdprButton = default;

    [SerializeField]
    private GameObject _languageButton = default;

    [SerializeField]
    private string _gdprLink = default;

    [SerializeField]
    private GameObject _loadingScreen = default;

    /// <summary>
    /// Set by the localizationLoaded listener; LoadFirstScene polls it once per frame.
    /// </summary>
    private bool locaLoaded;
 
    protected override IEnumerator LoadFirstScene()
    {
        Debug.Log("Load First Scene - wait for Loca");
        
        while(!locaLoaded) {
            yield return null;      
        }
        LaunchGame();
    }

    private void LaunchGame() {
        this.DelayExec(0, LaunchGameInternal);
    }

    private IEnumerator LaunchGameInternal() {
        // Kept across the scene load so it can cover the switch and then animate out; it is
        // destroyed two seconds after the Close trigger.
        DontDestroyOnLoad(_loadingScreen);
        _loadingScreen.SetActive(true);
        yield return null;
        Events.requestOpenLoadingScreen.Invoke();
        SceneManager.LoadScene(1);
        Events.requestCloseLoadingScreen.Invoke();
        yield return null;
        yield return null;
        _loadingScreen.GetComponent<Animator>().SetTrigger("Close");
        yield return new WaitForSeconds(2f);
        Destroy(_loadingScreen);
    }

    private void OnEnable() {
        // The listener is tied to this component, which OnDisable passes to
        // UnregisterFromAllEvents.
        Events.localizationLoaded.AddListener(() => locaLoaded = true, this);

        var currentLanguage = Localization.Instance.CurrentLanguage;

        _acceptGdprButton.onClick.AddListener(OnAcceptButtonGdpr);
        _privacyPolicyGdprButton.onClick.AddListener(OnPrivacyPolicyLink);
        if (_gdpr.gameObject.activeSelf) {
            _gdpr.gameObject.SetActive(false);
            _languageButton.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnPrivacyPolicyLink() {
        Application.OpenURL(_gdprLink);
    }

    private void OnAcceptButtonGdpr() {
        PlayerPrefs.SetInt("GDPRAccepted", 1);
        LaunchGame();
    }

    private bool HasAcceptedGDPR() {
        return true;
    }
}
