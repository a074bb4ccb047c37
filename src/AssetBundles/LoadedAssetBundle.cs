/*
 * Holds a loaded AssetBundle with a reference count that starts at one, and on unload releases the
 * bundle and notifies subscribers.
 */
using System;
using UnityEngine;

namespace AssetBundles {
    public class LoadedAssetBundle {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;
        internal event Action unload;

        internal void OnUnload() {
            // Passing false unloads the bundle but keeps assets already loaded from it.
            m_AssetBundle.Unload(false);
            if ( unload != null ) {
                unload();
            }
        }

        public LoadedAssetBundle( AssetBundle assetBundle ) {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }
}
