// Serialized reference to a scene by its asset path ("Assets/.../Name.unity"); Load loads it by name.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class ScenePath
{
    public string path;

    public string SceneName
    {
        get
        {
            string fileName = path.Substring(path.LastIndexOf('/') + 1);
            return fileName.EndsWith(".unity") ? fileName.Substring(0, fileName.Length - ".unity".Length) : fileName;
        }
    }

    public IEnumerator Load(LoadSceneMode mode)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(SceneName, mode);
        if (operation == null)
        {
            Debug.LogError("Could not load scene " + path);
            yield break;
        }
        yield return operation;
    }
}
