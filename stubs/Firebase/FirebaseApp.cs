// Stand-in for the Firebase Unity SDK's app class (Firebase): the dependency check and the default app. There
// are no Google Play services here, so the check completes at once and reports them unavailable; no app is made.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdating,
        UnavailableUpdaterequired,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance => null;

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("Firebase: CheckAndFixDependenciesAsync (no Firebase here)");
            return Task.FromResult(DependencyStatus.UnavailableOther);
        }
    }
}
