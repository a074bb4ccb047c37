/*
 * Sets up Firebase at startup unless the config disables SDKs. The object survives scene loads,
 * dependencies are checked asynchronously, and the default app is kept on success; otherwise the
 * status is logged.
 */
using Firebase;
using ELRENOR;
using UnityEngine;

public class CrashlyticsInit:MonoBehaviour 
{
  private FirebaseApp _app;

   void Start() {
   if (Config.Instance.isDisableSDKs) {
     return;
   }
   
    DontDestroyOnLoad(gameObject);
    FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
      var dependencyStatus = task.Result;
      if (dependencyStatus == DependencyStatus.Available) {
        _app = FirebaseApp.DefaultInstance;
      } else {
        Debug.LogError(string.Format(
          "Crashlytics Could not resolve all Firebase dependencies: {0}", dependencyStatus));
      }
    });
  }
}
