/*
 * Points the required Canvas at the first camera whose culling mask shares a layer with the
 * configured mask. It does this on enable and again each time a close-loading-screen request is
 * raised.
 */
namespace ELRENOR {
	using UnityEngine;

	[RequireComponent(typeof(Canvas))]
	public class CanvasCameraProvider : MonoBehaviour {
		[SerializeField] private LayerMask cameraMask;

		void Awake() {
			GameEventSystem.Events.requestCloseLoadingScreen.AddListener(OnLoadingScreenClose, this);
		}

		void OnDestroy()
		{
			GameEventSystem.UnregisterFromAllEvents(this);
		}

        private void OnEnable() {
			OnLoadingScreenClose();
        }

        private void OnLoadingScreenClose() {
			Canvas canvas = GetComponent<Canvas>();

			Camera[] cameras = Camera.allCameras;
			foreach (Camera camera in cameras) {
				if ((camera.cullingMask & cameraMask.value) != 0) {
					canvas.worldCamera = camera;
					// The first matching camera wins, in Camera.allCameras order; if none match,
					// worldCamera keeps its previous value.
					return;
				}
			}
		}
	}
}
