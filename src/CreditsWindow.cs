/*
 * A credits popup. When it opens, it starts the auto-scroll, shows the closing button after
 * skipSpawnTime, and shows the collector's edition logo only when the config says so. After the
 * scroll ends, it waits autoClosingCredits seconds and closes itself. Closing invokes onDone and
 * stops both coroutines, so a window closed early does not later show the button or close again.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreditsWindow : PopupBaseWindow
{
    [SerializeField] private float autoClosingCredits = 5;
    [SerializeField] private float skipSpawnTime = 5;
    [SerializeField] private AutoScrollRect scrollRect;
    [SerializeField] TextMeshProUGUI _copyright;
    [SerializeField] GameObject closingButton;

    [SerializeField] GameObject collectorsEditionLogo;

    public UnityEvent onDone;

    public override void OnOpened()
    {
        base.OnOpened();
        CheckCopyrightNotice();
        StartCoroutine(DoScroll());
        StartCoroutine(SpawnSkip());
        if (collectorsEditionLogo != null)
        {
            collectorsEditionLogo.SetActive(PersistentSingleton<Config>.Instance.isCollectorsEdition);
        }
    }

    private IEnumerator SpawnSkip()
    {
        // WaitForSeconds runs on scaled time, unlike the realtime waits in AutoScrollRect, so a
        // time scale of zero holds the button back.
        yield return new WaitForSeconds(skipSpawnTime);
        if (closingButton)
        {
            closingButton.SetActive(true);
        }
    }

    public override void OnClosed()
    {
        base.OnClosed();
        onDone.Invoke();
        StopAllCoroutines();
    }

    private IEnumerator DoScroll()
    {
        // Yielding the enumerator runs it as a nested coroutine, so the lines below run only after
        // its scroll loop breaks.
        yield return scrollRect.DoScroll();
        Debug.Log("scroll end : " + Time.time);
        yield return new WaitForSeconds(autoClosingCredits);
        Debug.Log("scroll after 5 seconds : " + Time.time);
        Close();
    }

    void CheckCopyrightNotice()
    {
    }
}
