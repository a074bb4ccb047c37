/*
 * Runs the trophy room popup: it lists the room's unlockables as buttons, shows the diamond count,
 * plays purchase and unlock effects, and takes and shares screenshots. Each opening runs Init,
 * which builds one button per child unlockable, scrolls near the first locked one, registers
 * game-event listeners and prepares the screenshot path and texture. OnDisable destroys those
 * buttons and drops the listeners, so the next opening starts clean. The screenshotTaken event
 * drives the capture: SaveScreenshot writes the file, SavingScreenshot waits for it and loads it
 * into rawImage, and the animator moves to "Share". The share button then hands that file to
 * NativeShare, and the back button deletes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TrophyRoomPopupWindow : PopupBaseWindow
{
    [SerializeField] private RectTransform        scrollContent;
    [SerializeField] private ScrollSnap           scrollSnap;
    [SerializeField] private TrophyUnlockButton   buttonPrefab;
    [SerializeField] private TrophyRoomVariationSelector variationSelector;
    [SerializeField] private Animator             trophyRoomAnimator;
    [SerializeField] private TextMeshProUGUI      diamondsText;
    [SerializeField] private GameObject           unlockVFX;
    [SerializeField] private Button               backShareButton;
    [SerializeField] private Button               takeScreenshotButton;
    [SerializeField] private RawImage             rawImage;
    [SerializeField] private RectTransform        screenshotBackground;
    [SerializeField] private AspectRatioFitter screenshotSAspectRatioFitter;
    public                   Animator             playerDiamondCountAnimator;
    
    [Space]
    [Header("SFX")] 
    [SerializeField] SFX OnPurchaseSFX;
    [SerializeField] Music trophyRoomMusic;

    /// <summary>
    /// Longest time, in seconds, that SavingScreenshot waits for the captured file to appear.
    /// </summary>
    private float                 _waitTime = 4.0f;
    /// <summary>
    /// Deadline for that wait, in Time.time seconds.
    /// </summary>
    private float                 _time;
    private byte[]                _byteData;
    /// <summary>
    /// Set while NativeSharingCor runs, so a second press does not start another share.
    /// </summary>
    private bool                  _isSharing;
    private Texture2D             _texture2D;
    private string                screenshotName = "screenshot.png";
    private StringBuilder         screenShotPathSB;
    private Sprite                _sprite;

    private void Init()
    {
        if (Singleton<MusicManager>.Instance && trophyRoomMusic)
        {
            Singleton<MusicManager>.Instance.FadeIn(trophyRoomMusic);
        }
        
        // Sorted so that buttons and the scroll index follow star order; the query is enumerated
        // once, by the foreach below.
        var unlockables = GetComponentsInChildren<TrophyRoomUnlockable>()
                          .OrderBy(u => u.StarsRequired());
        // Counts the leading run of unlocked items in star order and stops at the first locked
        // one; with unlocked, unlocked, locked, unlocked it ends at 2.
        int index          = 0;
        bool allUnlockablesBeforeAreUnlocked = true;

        // Buttons are only created in play mode, so outside play mode only the counter, listeners
        // and screenshot setup run.
        if (Application.isPlaying)
        {
            foreach (var unlockable in unlockables)
            {
                var button = Instantiate(buttonPrefab);
                button.InitForTrophyRoomUnlockable(unlockable);
                // Passing false keeps the prefab's local layout under scrollContent instead of
                // preserving its world position.
                button.transform.SetParent(scrollContent, false);
                if (allUnlockablesBeforeAreUnlocked)
                {
                    if (!ScriptableObjectSingleton<TrophyRoomUnlockableParams>.Instance.IsUnlocked(unlockable.unlock_id))
                        allUnlockablesBeforeAreUnlocked = false;
                    else
                        index++;
                }
            }

            StartCoroutine(SnapOnIndex(index));
        }

        RefreshStarsAndDiamondCount();

        // Listeners are registered under this owner so that UnregisterFromAllEvents in OnDisable
        // can remove them together.
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = context;
            events.unlockableButtonPressed.AddListener(OnUnlockableButtonPressed);
            events.diamondsCountChanged.AddListener(RefreshStarsAndDiamondCount);
            events.unlockableVariationSelected.AddListener(OnUnlockableVariationSelected);
            events.unlockablePurchased.AddListener(OnUnlockablePurchased);
            events.screenshotTaken.AddListener(OnScreenShotTaken);
        }

        backShareButton.onClick.AddListener(OnClickBackShareButton);

        // The path is built once per Init and reused for capture, reading, deletion and sharing.
        screenShotPathSB = new StringBuilder(Path.Combine(Application.persistentDataPath, screenshotName));

        // we calculate the aspect of the screenshot : screenratio
        var ratio = (float)Screen.width / Screen.height;
        // Gives the preview the screen's shape; a 1920x1080 screen gives 1.777.
        screenshotSAspectRatioFitter.aspectRatio = ratio;

        // Created at screen size; LoadImage later resizes it to the PNG it decodes.
        _texture2D = new Texture2D(Screen.width, Screen.height);

        // For screens whose ratio is nearly this value, the background width is scaled by height
        // over width; at 1024x768 a width of 800 becomes 0.75 * 800 = 600.
        if (ratio.IsAlmost(1.33333337306976f))
        {
            float newX = ((float)Screen.height / (float)Screen.width) * screenshotBackground.sizeDelta.x;
            screenshotBackground.sizeDelta = new Vector2(newX, screenshotBackground.sizeDelta.y);
        }
    }

    public override void Open()
    {
        // Blocks world-map popups while this window is up; Close clears it back to null.
        WorldMapDayButton_UI.preventPopups = this;
        enforceScreenRatio                 = true;
        base.Open();
    }

    public override void OnOpening()
    {
        base.OnOpening();
        // Init runs on every opening, after the base class has begun opening.
        Init();
    }

    public override void OnOpened()
    {
        base.OnOpened();
        // Asks for the loading screen to close only once the window is fully open.
        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
    }

    public override void OnClosing()
    {
        // Same condition as in Init, so location music comes back only when trophy music replaced
        // it.
        if (Singleton<MusicManager>.Instance && trophyRoomMusic)
        {
            Singleton<MusicManager>.Instance.FadeIn(Location.GetCurrentLocation().locationMusic);
        }
        
        base.OnClosing();
    }

    public override void Close()
    {
        WorldMapDayButton_UI.preventPopups = null;
        base.Close();
    }

    private IEnumerator SnapOnIndex(int index)
    {
        yield return new WaitForSeconds(0.1f);
        // Shows the page two before the first locked item, clamped at 0: index 5 gives page 3,
        // index 1 gives page 0; the change happens 0.1 s after the coroutine starts.
        index = Mathf.Max(index - 2, 0);
        scrollSnap.ChangePage(index);
    }

    private void OnDisable() 
    {
        // Removes the buttons Init created, so reopening does not add a second set.
        scrollContent.DestroyAllChildren();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnUnlockablePurchased(TrophyRoomUnlockable unlockable)
    {
        SFXSingletonPlayer.Instance.Play(OnPurchaseSFX, audioMixerGroup);
        
        RefreshStarsAndDiamondCount();
        // The diamond counter updates at once, while the unlock visuals follow over about 0.9 s.
        StartCoroutine(UnlockCoroutine(unlockable));
    }

    private IEnumerator UnlockCoroutine(TrophyRoomUnlockable unlockable)
    {
        yield return new WaitForSeconds(0.5f);

        // The shared VFX is spawned only when the unlockable's own unlockVFX is unset; it goes
        // beside the unlockable at the same local position and is drawn last so it sits on top.
        if (!unlockable.unlockVFX)
        {
            var vfx = Instantiate(unlockVFX);
            vfx.transform.SetParent(unlockable.transform.parent, false);
            vfx.transform.localPosition = unlockable.transform.localPosition;
            vfx.transform.SetAsLastSibling();
        }

        yield return new WaitForSeconds(0.3f);

        unlockable.PlayUnlock();

        yield return new WaitForSeconds(0.1f);

        // Ends in the same state as pressing the item's button, so the variation selector opens on
        // the new unlock.
        trophyRoomAnimator.SetTrigger("Select");
        variationSelector.InitWithUnlockable(unlockable);
    }

    private void RefreshStarsAndDiamondCount()
    {
        // Also called on diamondsCountChanged, so the text follows any change in the balance.
        diamondsText.text = ScoreSystem.GetAvailableDiamonds()
                                       .ToString();
    }

    public void OnBrowsingScreen()
    {
        takeScreenshotButton.gameObject.SetActive(true);
    }

    public void OnValidateButtonPressed()
    {
        trophyRoomAnimator.SetTrigger("Browse");
    }

    public void OnPictureButtonPressed()
    {
        trophyRoomAnimator.SetTrigger("Picture");
        // The screenshot button stays hidden until OnBrowsingScreen shows it again.
        takeScreenshotButton.gameObject.SetActive(false);
    }

    private void OnScreenShotTaken()
    {
        SaveScreenshot();
    }

    public void OnShareButtonPressed()
    {
        if (!_isSharing)
        {
            StartCoroutine(NativeSharingCor());
        }
        else
        {
            Debug.Log("Sharing processing...");
        }
    }

    IEnumerator NativeSharingCor ()
    {
        // The flag is cleared one frame after the share call, and presses in between only log.
        _isSharing = true;

        // Shares the saved screenshot file with MIME type "image/png".
        NativeShare.Share("",
                          screenShotPathSB.ToString(),
                          "",
                          "",
                          "image/png",
                          true,
                          "");
        
        GameEventSystem.Events.shareButtonPressed.Invoke();

        yield return null;

        _isSharing = false;
    }

    private void OnUnlockableVariationSelected(TrophyRoomUnlockable unlockable)
    {
        
    }

    private void OnUnlockableButtonPressed(TrophyRoomUnlockable unlockable)
    {
        trophyRoomAnimator.SetTrigger("Select");
        variationSelector.InitWithUnlockable(unlockable);
    }

    private void SaveScreenshot()
    {
        // The old file is removed first so that the existence check in SavingScreenshot can only
        // pass for the new capture.
        if (File.Exists(screenShotPathSB.ToString()))
        {
            Debug.Log("Delete old screenshot");
            File.Delete(screenShotPathSB.ToString());
        }

        // The file is not ready when this returns, so SavingScreenshot polls for it.
        ScreenCapture.CaptureScreenshot(screenShotPathSB.ToString());
        StartCoroutine(SavingScreenshot());
    }

    private IEnumerator SavingScreenshot()
    {
        Debug.Log("entering saving screenshot coroutine : " + screenShotPathSB);
        // Waits two frame ends before checking for the file.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Debug.Log("screenshot path after wait end of frame : " + screenShotPathSB);

        // With Time.time at 10 and _waitTime at 4, polling gives up once Time.time reaches 14.
        _time = Time.time + _waitTime;
        while (!File.Exists(screenShotPathSB.ToString()))
        {
            if (_time <= Time.time)
            {
                Debug.Log("too much time to create a screenshot");
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("image should be loaded file exists ? " + File.Exists(screenShotPathSB.ToString()));
        _byteData = File.Exists(screenShotPathSB.ToString()) ? File.ReadAllBytes(screenShotPathSB.ToString()) : null;
        Debug.Log("byte data size " + (_byteData != null ? _byteData.Length : 0));

        // No file within the wait: the animator returns to "Browse" and no preview is shown.
        if (_byteData == null)
        {
            Debug.Log("file not exist after trying to take a screenshot");
            trophyRoomAnimator.SetTrigger("Browse");
            yield break;
        }

        // Runs CreatingSprite to its end before the animator moves to "Share".
        yield return CreatingSprite();

        Debug.Log("texture width : " + _texture2D.width);
        Debug.Log("texture height : " + _texture2D.height);

        trophyRoomAnimator.SetTrigger("Share");
    }

    private void OnClickBackShareButton()
    {
        // Discards the capture and returns to browsing.
        File.Delete(screenShotPathSB.ToString());
        trophyRoomAnimator.SetTrigger("Browse");
    }

    private IEnumerator CreatingSprite()
    {
        Debug.Log("creatging sprite");
        // Decodes the PNG bytes into the reused texture, which rawImage then shows.
        _texture2D.LoadImage(_byteData);

        rawImage.texture = _texture2D;

        yield return null;
    }
}
