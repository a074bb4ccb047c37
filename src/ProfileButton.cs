/*
 * One slot in the profile list, bound to a profile index by Init. It shows the slot's name, a
 * current-profile marker and a background sprite, and shows edit and delete only when the slot
 * holds a profile. An empty slot instead opens a name dialog that creates the profile. Profile
 * selected and deleted events keep every slot's display in step. Create and rename share the
 * nameProfileDialog field, which blocks a second dialog while one is open, and ValidateName checks
 * input as it is typed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using ELRENOR;

internal class ProfileButton : ELRENORMono
{
    [SerializeField] private Color validColor = Color.white;
    [SerializeField] private Color invalidColor = Color.red;
    [SerializeField] private Button editButton = null;
    [SerializeField] private Button deleteButton = null;
    [SerializeField] private Button selectButton = null;
    [SerializeField] private TextMeshProUGUI profileNameText = null;
    [SerializeField] private TextMeshProUGUI createNewText = null;
    [SerializeField] private GameObject currentProfileIndicator = null;
    [Space]
    [SerializeField] private Image profileBackground = null;
    [SerializeField] private Sprite selectedSprite = null;
    [SerializeField] private Sprite unselectedSprite = null;
    [SerializeField] private Sprite emptySprite = null;
    [Space]
    [SerializeField] private Color selectedColor = Color.white;
    [SerializeField] private Color unselectedColor = Color.black;
    /// <summary>
    /// The %player% token is replaced with this slot's name in the delete dialog title.
    /// </summary>
    [ELRENOR.LocalizedText][SerializeField] private string deletePlayerTitle = "Delete %player%.";
    [ELRENOR.LocalizedText] [SerializeField] private string deleteMessage = "Are you sure?";
    [LocalizedText] [SerializeField] private string createTitle = "Create new profile";
    [LocalizedText] [SerializeField] private string renameTitle = "Rename profile";
    [LocalizedText] [SerializeField] private string enterName = "Enter name...";

    int myProfileIndex;
    public int ProfileIndex { get { return myProfileIndex; } }

    bool editable = false;

    /// <summary>
    /// The name dialog currently open for this slot, or null when none is open.
    /// </summary>
    TMPInputDialog nameProfileDialog;

    private void Awake()
    {
        editButton.onClick.AddListener(EditProfile);
        deleteButton.onClick.AddListener(DeleteProfile);
        selectButton.onClick.AddListener(OnSelect);
        // These listeners are tied to this object and removed in OnDestroy.
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = (EventHolder)context;

            events.onProfileSelected.AddListener(OnProfileSelected);
            events.onProfileDeleted.AddListener(OnProfileDeleted);
        }
    }

    void OnProfileDeleted(int deletedIndex)
    {
        // A slot whose own profile was deleted is rebuilt as empty through Init. Other slots only
        // refresh their buttons, because delete visibility depends on ProfilesCount.
        if(deletedIndex == myProfileIndex)
        {
            Init(myProfileIndex);
        }
        else
        {
            SetButtons();
        }
    }

    void OnProfileSelected(int selectedIndex)
    {
        currentProfileIndicator.SetActive(myProfileIndex == selectedIndex);
        SetButtons();
        if (HasProfile)
        {
            // The background is updated here only for filled slots; SetButtons assigns the empty
            // sprite otherwise.
            profileBackground.sprite = (myProfileIndex == selectedIndex) ? selectedSprite : unselectedSprite;
        }
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void OnSelect()
    {
        // A filled slot becomes the current profile, while an empty one opens the create dialog.
        if (PlayerData.HasProfile(myProfileIndex))
        {
            PlayerData.CurrentProfileIndex = myProfileIndex;
        }
        else
        {
            CreateProfile();
        }
    }

    void OnCreateProfileDialog(int selectedButtonIndex)
    {
        // Index 0 is the OK button, passed first to Init. An invalid name returns early and leaves
        // the dialog open.
        if (selectedButtonIndex == 0)
        {
            if (!PlayerData.NameIsValid(nameProfileDialog.Text, ProfileIndex))
            {
                return;
            }

            string profileName = nameProfileDialog.Text;
            // The profile is created and this slot refreshed through Init before it is made
            // current.
            PlayerData.CreateProfile(myProfileIndex, profileName);
            Init(myProfileIndex);

            PlayerData.CurrentProfileIndex = myProfileIndex;
        }

        // Any index other than -1 closes the dialog and clears the field, so a new dialog can open
        // later; -1 leaves it open.
        if (selectedButtonIndex != -1 && nameProfileDialog)
        {
            nameProfileDialog.Close();
            nameProfileDialog = null;
        }
    }

    void OnEditProfileDialog(int selectedButtonIndex)
    {
        if (selectedButtonIndex == 0)
        {
            if (!PlayerData.NameIsValid(nameProfileDialog.Text, ProfileIndex))
            {
                return;
            }

            PlayerData.SetProfileName(myProfileIndex, nameProfileDialog.Text);
            Init(myProfileIndex);
        }

        if (selectedButtonIndex != -1 && nameProfileDialog)
        {
            nameProfileDialog.Close();
            nameProfileDialog = null;
        }
    }

    public bool HasProfile { get { return PlayerData.HasProfile(myProfileIndex); } }

    public void Init(int profileIndex)
    {
        myProfileIndex = profileIndex;

        OnProfileSelected(PlayerData.CurrentProfileIndex);
        // This assigns the GameObject's name, which DeleteProfile and ToString later read as the
        // profile name.
        name = PlayerData.GetProfileName(myProfileIndex);

        profileNameText.SetText(name);
        // An empty name hides the label, leaving createNewText on empty slots.
        profileNameText.gameObject.SetActive(!string.IsNullOrEmpty(name));

        SetButtons();
    }

    void SetButtons()
    {
        bool hasProfile = HasProfile;
        editButton.gameObject.SetActive(hasProfile);
        // Delete is hidden when only one profile exists, so this button cannot remove the last
        // one.
        deleteButton.gameObject.SetActive(hasProfile && PlayerData.ProfilesCount > 1);
        createNewText.gameObject.SetActive(!hasProfile);

        if (!hasProfile)
        {
            profileBackground.sprite = emptySprite;
        }
    }

    void CreateProfile()
    {
        if(nameProfileDialog)
        {
            return;
        }
        nameProfileDialog = PopupManager.PopWindow<TMPInputDialog>(PopupManager.popupList.inputPopup);
        nameProfileDialog.Init(OnCreateProfileDialog, createTitle, enterName, PlayerData.MaxNameLength,
            nameProfileDialog.ok, nameProfileDialog.cancel);
        nameProfileDialog.SetValidation(ValidateName);
        nameProfileDialog.SetPlaceHolderText(enterName);
    }

    void DeleteProfile()
    {
        TMPPopupDialog deleteDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);

        // Answer 0, which is yes, deletes the profile; any answer closes the dialog.
        deleteDialog.Init((i) =>
        {
            if (i == 0)
            {
                PlayerData.DeleteProfile(myProfileIndex);
            }

            deleteDialog.Close();
        }
            , Localization.Localize(deletePlayerTitle).Replace("%player%", name)
            , deleteMessage
            , deleteDialog.yes
            , deleteDialog.no);
    }

    void EditProfile()
    {
        if (nameProfileDialog)
        {
            return;
        }
        nameProfileDialog = PopupManager.PopWindow<TMPInputDialog>(PopupManager.popupList.inputPopup);
        // The rename dialog starts with the current name filled in.
        nameProfileDialog.Text = PlayerData.GetProfileName(myProfileIndex);
        nameProfileDialog.Init(OnEditProfileDialog, renameTitle, enterName, PlayerData.MaxNameLength,
            nameProfileDialog.ok, nameProfileDialog.cancel);
        nameProfileDialog.SetValidation(ValidateName);
        nameProfileDialog.SetPlaceHolderText(enterName);
    }

    void ValidateName(string name)
    {
        // This only tints the text and sets the buttons' interactable state; the dialog callbacks
        // check NameIsValid again before saving.
        bool validName = PlayerData.NameIsValid(name, ProfileIndex);
        nameProfileDialog.SetInputTextColor(validName ? validColor : invalidColor);
        nameProfileDialog.SetButtonsInteractable(validName, 0);
    }

    public override string ToString()
    {
        // For example, slot 2 named Ana that is also the current profile gives "✔2 Ana".
        return (myProfileIndex == PlayerData.CurrentProfileIndex ? "✔" : "") + myProfileIndex.ToString() + " " + name;
    }
}
