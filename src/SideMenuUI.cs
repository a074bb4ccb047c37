using ELRENOR;
using UnityEngine;
using DG.Tweening;

///	<summary> Base class for side menu UI </summary>
public class SideMenuUI : PopupBaseWindow
{
    [SerializeField]
    Animator detailsAnimator;

    [SerializeField]
    RectTransform detailsParent;
    
    [SerializeField]
    AnimationClip detailsOpenedClip; //The animation clip of details "Opened"

    SubMenuBaseWindow currentDetails;

    //Parameters

    [SerializeField]
    private float _subMenuWidth;

    public float SubMenuWidth
    {
        get => _subMenuWidth;
        set => _subMenuWidth = value;
    }

    ///	<summary> Show the detail window parameter </summary>
    ///
    ///	<param name="details">	The window that wants to show. </param>
    public void ShowDetailWindow( SubMenuBaseWindow details)
    {
        // The details animation is triggered before the content is swapped.
        detailsAnimator.SetTrigger("showDetails");

        //Destroy the current details
        if (currentDetails != null)
        {
            // Outside play mode the old sub menu is removed at once with DestroyImmediate instead
            // of running its close flow.
            if(PopupManager.IsPlaying)
            {
                currentDetails.Close();
            }
            else
            {
                DestroyImmediate(currentDetails.gameObject);
            }
        }

        //Show new details
        currentDetails = UI_Helper.PopUIPrefabWithAnchors<SubMenuBaseWindow>( details, detailsParent);
        currentDetails.Open();

    }

    ///	<summary> Query if the details window is open. </summary>
    ///
    ///	<returns>	True if side menu has details, false if not. </returns>
    public bool HasSubMenu()
    {
        // Unity's overloaded null check also treats a destroyed sub menu as absent.
        return currentDetails != null;
    }

    
}
