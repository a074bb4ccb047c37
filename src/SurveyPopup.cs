/*
 * Survey and feedback link popup. Opening pauses TimeScale, and only DestroyPoup resumes it before
 * destroying the popup.
 */
using ELRENOR;
using UnityEngine;

public class SurveyPopup : PopupBaseWindow
{
    public void OpenSurvey()
    {
        Application.OpenURL("https://forms.example/survey");
    }

    public void OpenFeedbacks()
    {
        Application.OpenURL("https://forms.example/feedback");
    }


    public override void OnOpened()
    {
        TimeScale.Pause();
        base.OnOpened();
    }

    public void DestroyPoup()
    {
        TimeScale.Play();
        Destroy(gameObject);
    }
}
