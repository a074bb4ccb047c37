/*
 * Survey button that is hidden and unclickable each time it is enabled and becomes visible when
 * worldMapOpened fires; clicking it opens the survey popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;

public class OpenSurveyPopupButton : ELRENORMono
{
    public void OnEnable()
    {
        ToggleActive(false);
        GameEventSystem.Events.worldMapOpened.AddListener(OnWorldMapOpened, this);
    }

    private void OnWorldMapOpened() 
    {
        ToggleActive(true);
    }

    public void ToggleActive(bool active)
    {
        // Hiding works by disabling the Button and Image components instead of the GameObject, so
        // the object stays active and keeps its event listener.
        GetComponent<Button>().enabled = active;
        GetComponent<Image>().enabled = active;
    }

    public void OpenPopup()
    {
        PopupManager.PopWindow<SurveyPopup>(PopupManager.popupList.surveyPopup);
    }

}
