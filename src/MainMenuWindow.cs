/*
 * Main menu popup. It starts the current location's music, sets up the edition logos, and shows a
 * localized welcome line containing the current profile name. Its buttons open the credits and
 * profile popups. Event listeners are registered in OnOpening and OnOpened under this window and
 * are all removed together in OnClosing. The credits and profile windows are kept in fields so
 * only one of each can be open at a time; their onDone callbacks clear those fields. A profile
 * change reported by the profile window closes the menu and reloads the world map.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class MainMenuWindow : PopupBaseWindow
{
    /// <summary>
    /// Localization key for the welcome line; the %player% token in its localized text is replaced
    /// by the profile name in SetWelcome.
    /// </summary>
    [SerializeField]
    [ELRENOR.LocalizedText]
    private string profileName = "%player%";
    [SerializeField]
    [Sirenix.OdinInspector.RequiredAttribute]
    LevelBalancing _tutorialLevel;
    [SerializeField]
    TextMeshProUGUI welcomeText;
    [SerializeField]
    GameObject collectorsEditionLogo;
    [SerializeField]
    GameObject standardLogo;
    [SerializeField]
    GameObject GHOSLogo;

    CreditsWindow creditsWindow;
    ProfileWindow profileWindow;

    public override void OnOpening()
    {
        // Music starts only when both a MusicManager instance and a current location exist.
        if (MusicManager.Instance)
        {
            Location location = Location.GetCurrentLocation();
            if (location)
            {
                MusicManager.Instance.FadeIn(location.locationMusic);
            }
        }
        
        // The collectors edition logo is optional, but GHOSLogo has no null check, so it must be
        // assigned.
        if (collectorsEditionLogo)
        {
            collectorsEditionLogo.SetActive(Config.Instance.isCollectorsEdition);
        }

        GHOSLogo.SetActive(false);
            
        base.OnOpening();

        // Listeners are registered in a context tied to this window, so UnregisterFromAllEvents in
        // OnClosing removes them. The profile events pass an index that is ignored here.
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = (EventHolder) context;
            
            events.onProfileSelected.AddListener(i=>{ SetWelcome(); });
            events.onProfileRenamed.AddListener(i=>{ SetWelcome(); });
            events.localizationChanged.AddListener(SetWelcome);
        }
    }

    void SetWelcome()
    {
        if (!welcomeText)
        {
            return;
        }

        // This local variable hides the field of the same name; the field is reached through
        // this.profileName on the line that sets the text.
        string profileName = PlayerData.CurrentProfileName;
        if (string.IsNullOrEmpty(profileName))
        {
            // Fallback used when no profile name is set.
            profileName = "Amber";
        }
        
        // With a profile named Sam, %player% becomes <u>Sam</u>, which TextMeshPro renders as
        // underlined text.
        welcomeText.text = Localization.Localize(this.profileName).Replace("%player%", "<u>" + profileName + "</u>");
        welcomeText.gameObject.SetActive(true);
    }
    
    public override void OnOpened()
    {
        base.OnOpened();
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = (EventHolder) context;
            
            events.creditsClicked.AddListener(StartCredits);
        }

        // Calling SetWelcome here sets the text on open without waiting for a profile or
        // localization event.
        SetWelcome();
    }
    
    public override void OnClosing()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    
    void StartCredits()
    {
        // Guard against opening a second credits window while one is still tracked.
        if (creditsWindow)
        {
            return;
        }

        creditsWindow = PopupManager.PopWindow<CreditsWindow>(PopupManager.popupList.creditsWindow);
        creditsWindow.onDone.AddListener(OnCreditsDone);
    }

    void OnCreditsDone()
    {
        // Clearing the field lets StartCredits open the credits again later.
        if (creditsWindow)
        {
            creditsWindow.onDone.RemoveAllListeners();
            creditsWindow = null;
        }
    }

    public void OpenProfileWindow()
    {
        if (profileWindow)
        {
            return;
        }

        profileWindow = PopupManager.PopWindow<ProfileWindow>(PopupManager.popupList.profileWindow);
        profileWindow.onDone.AddListener(OnProfileDone);
    }

    void OnProfileDone()
    {
        if (!profileWindow)
        {
            return;
        }

        // ProfileChanged is read before the window reference is dropped.
        bool profileChanged = profileWindow.ProfileChanged;
        profileWindow.onDone.RemoveAllListeners();
        profileWindow = null;
        
        // When the profile changed, the menu closes and the world map is reloaded.
        if (profileChanged)
        {
            Close();
            LevelsManifest.LoadWorldMap();
        }
    }

    public void GotoWorldMap()
    {
        // The title screen is marked as shown before the tent screen appears and the menu closes.
        TitleScreen.HasShown = true;
        
        TentScreen.Instance.Show();
        Close();
    }

    public void OpenPauseMenu()
    {
        GameEventSystem.Events.pauseClicked.Invoke();
    }

    public void OnMoreGames()
    {
        GameEventSystem.Events.moreGamesPressed.Invoke();
    }
}
