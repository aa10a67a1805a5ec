/*
 * Eases this object each LateUpdate toward the target plus offset, with the goal clamped on each
 * axis to the min–max box.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class ConstrainedCamera : MonoBehaviour {
		public Transform target;
		public Vector3 offset;
		public Vector3 min;
		public Vector3 max;
		public float smoothing = 5f;

		void LateUpdate () {
			Vector3 goalPosition = target.position + offset;
			goalPosition.x = Mathf.Clamp(goalPosition.x, min.x, max.x);
			goalPosition.y = Mathf.Clamp(goalPosition.y, min.y, max.y);
			goalPosition.z = Mathf.Clamp(goalPosition.z, min.z, max.z);
			// Lerp closes a fraction of the gap per frame: smoothing 5 at 0.02 s moves it 10%
			// closer.
			transform.position = Vector3.Lerp(transform.position, goalPosition, smoothing * Time.deltaTime);
		}
	}
}
