/*
 * Profile selection popup that builds one ProfileButton per slot by cloning the first child of
 * profilesContainers. It keeps the buttons ordered, filled slots first and then by index, as
 * profiles are selected or deleted. It records the current profile in Awake. On closing it sets
 * ProfileChanged when the current index differs and then invokes onDone so the window that opened
 * it can react.
 */
using UnityEngine;
using System.Collections.Generic;
using ELRENOR;

public class ProfileWindow : PopupBaseWindow
{
    [SerializeField]
    private Transform profilesContainers = null;
    [SerializeField]
    private int profilesCount = 5;
    
    int _lastProfileIndex;

    public bool ProfileChanged { get; private set; }

    public UnityEngine.Events.UnityEvent onDone;

    List<ProfileButton> buttons;

    protected override void Awake()
    {
        base.Awake();
        ReadProfiles();
        
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = (EventHolder)context;
            
            events.onProfileDeleted.AddListener(OnProfileDeleted);
            events.onProfileSelected.AddListener(OnProfileSelected);
        }

        // Snapshot compared against the current index in OnClosed.
        _lastProfileIndex = PlayerData.CurrentProfileIndex;
    }

    public override void OnClosed()
    {
        if (_lastProfileIndex != PlayerData.CurrentProfileIndex)
        {
            // ProfileChanged is set before onDone fires, so its listeners can read it.
            ProfileChanged = true;
        }

        base.OnClosed();

        onDone.Invoke();
    }

    void OnProfileSelected(int selectedIndex)
    {
        SortProfiles(selectedIndex);
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnProfileDeleted(int deletedIndex)
    {
        // When the current profile is deleted, the first slot with a non-empty name becomes
        // current; if no slot has a name, the index is left unchanged.
        if(deletedIndex == PlayerData.CurrentProfileIndex)
        {
            for (int i = 0; i < profilesCount; i++)
            {
                if(!string.IsNullOrEmpty(PlayerData.GetProfileName(i)))
                {
                    PlayerData.CurrentProfileIndex = i;
                    break;
                }
            }
        }
        SortProfiles(PlayerData.CurrentProfileIndex);
    }

    void ReadProfiles()
    {
        buttons = new List<ProfileButton>(profilesCount);
        // The first child serves both as the template and as slot 0, so it must carry a
        // ProfileButton.
        ProfileButton reference = profilesContainers.GetChild(0).GetComponent<ProfileButton>();
        reference.Init(0);
        buttons.Add(reference);
        for (int i = 1; i < profilesCount; i++)
        {
            ProfileButton profileButton = Instantiate(reference, profilesContainers);
            profileButton.Init(i);
            buttons.Add(profileButton);
        }

        SortProfiles(PlayerData.CurrentProfileIndex);
    }

    void SortProfiles(int currentProfile)
    {
        buttons.Sort((b0, b1) =>
        {
            // Filled slots come before empty ones, then lower indices first: with slots 1 and 3
            // filled, the order is 1, 3, 0, 2, 4.
            return ReferenceEquals(b0, b1) ? 0 :
                  b0.HasProfile != b1.HasProfile ? b0.HasProfile ? -1 : 1 :
                  b0.ProfileIndex - b1.ProfileIndex;
        });

        int i = buttons.Count;
        while (--i >= 0)
        {
            // Sibling indices are applied so the on-screen order matches the sorted list.
            buttons[i].transform.SetSiblingIndex(i);
        }
    }

    [CheatFunction(CheatCategory.Data, true)]
    static void SelectProfile()
    {
        PopupManager.PopWindow<ProfileWindow>(PopupManager.popupList.profileWindow);
    }
}
