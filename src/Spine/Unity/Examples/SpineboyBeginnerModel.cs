using UnityEngine;

namespace Spine.Unity.Examples {
	/// <summary>
	/// The character's state, which a view would draw: the way it faces, whether it runs or jumps,
	/// and a shot each time ShootEvent is raised.
	/// </summary>
	public class SpineboyBeginnerModel : MonoBehaviour {

		public float moveSpeed = 4f;
		public float jumpDuration = 0.5f;
		public float shootInterval = 0.25f;

		public bool facingLeft;
		public bool running;
		public bool jumping;
		public event System.Action ShootEvent;

		float jumpStartTime;
		float lastShootTime = float.NegativeInfinity;

		void Update () {
			// Lands once the jump has lasted jumpDuration.
			if (jumping && Time.time - jumpStartTime >= jumpDuration)
				jumping = false;
		}

		public void TryMove (float speed) {
			running = speed != 0;
			if (running)
				facingLeft = speed < 0;
			transform.Translate(new Vector3(speed * moveSpeed * Time.deltaTime, 0));
		}

		public void TryJump () {
			// Only from the ground.
			if (jumping) return;
			jumping = true;
			jumpStartTime = Time.time;
		}

		public void TryShoot () {
			if (Time.time - lastShootTime < shootInterval) return;
			lastShootTime = Time.time;
			if (ShootEvent != null) ShootEvent();
		}
	}
}
