/*
 * Contract for a menu page that can be shown and hidden.
 */
using UnityEngine;

public interface IMainMenuPage
{
    void Show();
    void Hide();
}
