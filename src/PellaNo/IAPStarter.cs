using UnityEngine;

namespace PellaNo
{
    public class IAPStarter : MonoBehaviour
    {
        private void Awake()
        {
            IAPManager.Init();
        }
    }
}
