// Stand-in for UnityEngine.AssetBundle (engine): a loaded bundle that can be unloaded; no bundle files are read.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects)
        {
            EngineLoop.DestroyNow(this);
        }
    }
}
