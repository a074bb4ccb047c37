/*
 * Loads a scene additively, finds the first T under its root objects, including inactive ones,
 * shows it through PopupManager, then unloads the scene.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupManagerSceneLoader : MonoBehaviour {
    public void PopFromScenePath<T>(ScenePath scenePath) where T : MonoBehaviour {
        StartCoroutine(this.PopCoroutine<T>(scenePath));
    }

    private IEnumerator PopCoroutine<T>(ScenePath scenePath) where T : MonoBehaviour {
        T myPopup = default(T);

        yield return scenePath.Load(LoadSceneMode.Additive);
        
        Scene scene = SceneManager.GetSceneByPath(scenePath.path);

        foreach (GameObject gameObject in scene.GetRootGameObjects()) {
            myPopup = gameObject.GetComponentInChildren<T>(true);
            // If no root holds a T, myPopup stays null and is still passed on.
            if (myPopup != null) {
                break;
            }
        }

        PopupManager.PopWindow(myPopup);
        
        SceneManager.UnloadSceneAsync(scene);
    }

}
