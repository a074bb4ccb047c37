/*
 * Holds an ordered list of scene paths and loads them. Load creates a new empty scene, unloads
 * every other loaded scene, frees unused assets, and then loads each listed scene additively by
 * file name. The asset bundle manager is set up only on the first call across all instances.
 * LoadAdditional loads only the listed scenes that are not already loaded. The + and - operators
 * build new compositions by joining or filtering the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

[Serializable]
public class Composition
{
	[SerializeField]
	public List<ScenePath> scenePaths;

	private static bool _initializedAssetManager;
	private static List<string> globalScenes;

	static Composition()
	{
		globalScenes = new List<string>
		{
			"Start",
			"WorldMap",
			"MainFrame",
		};
	}

	private static int loadCount = 0;

	public IEnumerator Load(string levelName)
	{
		var watchh = new Stopwatch();
		watchh.Start();


		Application.backgroundLoadingPriority = ThreadPriority.High;

		// The counter gives each created scene a distinct name, such as "Forest 1" and then
		// "Forest 2", because CreateScene rejects a name that is already loaded.
		Scene emptyScene = SceneManager.CreateScene(levelName + " " + (++loadCount));

		// The new empty scene keeps one scene loaded while every other scene is unloaded, from the
		// highest index down.
		int sceneIndex = SceneManager.sceneCount;
		while (--sceneIndex >= 0)
		{
			var scene = SceneManager.GetSceneAt(sceneIndex);

			if (scene != emptyScene)
				yield return SceneManager.UnloadSceneAsync(scene);
		}

		yield return Resources.UnloadUnusedAssets();

		UnityEngine.Debug.Log("Started " + scenePaths.Count + " scene loads");

		yield return SetupAssetBundles();

		watchh.Stop();
	}

	private IEnumerator SetupAssetBundles()
	{
		if (!_initializedAssetManager)
		{
			Debug.Log("Initialize asset bundle manager");
			// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
			AssetBundleManager.BaseDownloadingURL = Application.streamingAssetsPath;
			AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();

			yield return request;
			_initializedAssetManager = true;
			Debug.Log("asset bundle manager initialized");
		}

		// Load all scenes composing the current level
		for (int i = 0; i < scenePaths.Count; ++i)
		{
			ScenePath scene = scenePaths[i];
			// Turns a path such as "Assets/Scenes/Forest.unity" into the scene name "Forest".
			string sceneNameToActivate = scene.path.Split('/').Last().Replace(".unity", "");

			AsyncOperation loader = SceneManager.LoadSceneAsync(sceneNameToActivate, LoadSceneMode.Additive);
			// A null operation means the scene couldn't be started. It is logged and the rest
			// still load.
			if (loader == null)
			{
				Debug.LogError("Trying to load scene failed! " + scene.path);
				continue;
			}
			loader.allowSceneActivation = true;
			yield return loader;
		}
	}

	/// <summary>
	/// With cloneList false, both compositions share one list, so a change to either shows in both.
	/// </summary>
	public Composition( Composition source, bool cloneList ) :
		this( source.scenePaths, cloneList )
	{
	}

	public Composition(ScenePath[] paths)
	{
		scenePaths = new List<ScenePath>(paths);
	}

	public Composition(List<ScenePath> paths, bool cloneList){
		scenePaths = cloneList ? new List<ScenePath>(paths) : paths;
	}

	public Composition()
	{
		scenePaths = new List<ScenePath>();
	}

	public Composition(ScenePath theScenePath)
	{
		this.scenePaths = new List<ScenePath>()
		{
			theScenePath
		};
	}

	public int Count()
	{
		return scenePaths.Count;
	}

	public bool IsEmpty()
	{
		return scenePaths == null || scenePaths.Count == 0;
	}

	/// <summary>
	/// A null list on either side counts as empty. The result keeps a's scenes first, then b's, in
	/// a new list.
	/// </summary>
	public static Composition operator +(Composition a, Composition b)
	{
		List<ScenePath> pathArray = new List<ScenePath>();

		if (a.scenePaths != null)
		{
			pathArray.AddRange(a.scenePaths);
		}

		if (b.scenePaths != null)
		{
			pathArray.AddRange(b.scenePaths);
		}

		return new Composition(pathArray.ToArray());
	}

	public void AddSceneAtIndex(int index, Scene scene)
	{
		scenePaths.Insert(index, new ScenePath { path = scene.path });
	}

	public static Composition operator -(Composition a, Composition b)
	{
		List<ScenePath> pathArray = new List<ScenePath>(a.scenePaths);

		// Walks backwards so that RemoveAt doesn't shift entries that are still unchecked.
		// Matching uses ScenePath equality through Contains.
		for (int i = pathArray.Count; --i >= 0; )
		{
			if (b.scenePaths.Contains(pathArray[i]))
			{
				pathArray.RemoveAt(i);
			}
		}

		return new Composition(pathArray, false );
	}

	public IEnumerator LoadAdditional()
	{
		LoadSceneMode newMode = LoadSceneMode.Additive;
		for (int i = 0; i < scenePaths.Count; ++i)
		{
			ScenePath scene = scenePaths[i];

			// Scenes already loaded at this path are skipped, so calling this again loads only
			// what is missing.
			if (!SceneManager.GetSceneByPath(scene.path).isLoaded)
			{
				yield return scene.Load(newMode);
			}
		}
	}

	public override string ToString()
	{ 
		string scenePathString = "Composition " + scenePaths.Count + " scenes = {" ;

		for (int i = 0; i < scenePaths.Count; i++)
		{
			if (i > 0)
				scenePathString += ", ";
			scenePathString += scenePaths[i].ToString();
		}

		scenePathString += "}";
		return scenePathString;
	}

	/// <summary>
	/// Returns this composition unchanged and does not use the name.
	/// </summary>
	public Composition Validate(string name){
		return this;
	}
}
