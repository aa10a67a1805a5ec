using UnityEngine;

namespace Spine.Unity.Examples {
	public class DraggableTransform : MonoBehaviour {
		Vector2 mousePreviousWorld;
		Vector2 mouseDeltaWorld;

		Camera mainCamera;

		void Start () {
			mainCamera = Camera.main;
		}

		void Update () {
			// Set mouseDeltaWorld Vector3 from mouseDelta Vector2.
			var mousePreviousScreen = (Vector2)Input.mousePosition;
			// The depth is the camera's distance to z = 0, so the point lands on that plane.
			var mouseWorld = (Vector2)mainCamera.ScreenToWorldPoint(new Vector3(mousePreviousScreen.x, mousePreviousScreen.y, -mainCamera.transform.position.z));
			// The delta updates every frame, so a drag moves by the pointer's last-frame motion.
			mouseDeltaWorld = mouseWorld - mousePreviousWorld;

			// Store our mouseWorld for later.
			mousePreviousWorld = mouseWorld;
		}

		void OnMouseDrag () {
			transform.Translate(mouseDeltaWorld);
		}
	} // end class DraggableTransform
}
