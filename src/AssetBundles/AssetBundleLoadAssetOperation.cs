/*
 * Load operation base that hands back its loaded asset as the requested Object type.
 */
using UnityEngine;

namespace AssetBundles {
    public abstract class AssetBundleLoadAssetOperation :
        AssetBundleLoadOperation {
        public abstract T GetAsset<T>() where T : Object;
    }
}
