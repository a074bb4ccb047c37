/*
 * Opens the main menu window through the popup manager when Open is called.
 */
using ELRENOR;
using UnityEngine;

public class OpenMainMenuButton : MonoBehaviour {
	public void Open() {
		PopupManager.PopWindow<MainMenuWindow> (PopupManager.popupList.mainMenuWindow);
	}
}
