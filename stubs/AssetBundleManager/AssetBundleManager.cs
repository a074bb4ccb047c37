// Stand-in for Unity's AssetBundleManager sample (AssetBundles): the manager, its operation base class (an
// IEnumerator a coroutine can yield on until IsDone) and the manifest-loading operation. There are no asset
// bundles here: Initialize reports that no manifest was loaded and returns an operation that is already done.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleManager
    {
        public static string BaseDownloadingURL { get; set; } = "";

        public static AssetBundleLoadManifestOperation Initialize()
        {
            Debug.Log("AssetBundleManager: no asset bundles under '" + BaseDownloadingURL + "', no manifest loaded");
            return new AssetBundleLoadManifestOperation();
        }
    }
}
