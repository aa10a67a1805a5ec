/*
 * Reads Unity input each frame and forwards it to a SpineboyBeginnerModel as move, shoot and jump
 * requests.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class SpineboyBeginnerInput : MonoBehaviour {

		public SpineboyBeginnerModel model;
		public string horizontalAxis = "Horizontal";
		public string attackButton = "Fire1";
		public string jumpButton = "Jump";

		/// <summary>
		/// In the editor, an unassigned model is taken from this GameObject.
		/// </summary>
		void OnValidate () {
			if (model == null) {
				model = GetComponent<SpineboyBeginnerModel>();
			}
		}

		void Update () {
			if (model == null) return;

			float horizontal = Input.GetAxisRaw(horizontalAxis);
			model.TryMove(horizontal);

			// Shoot uses GetButton, so it asks again every frame the button is held, while jump
			// fires once per press.
			bool isPressingShoot = Input.GetButton(attackButton);
			if (isPressingShoot)
				model.TryShoot();

			bool isPressingJump = Input.GetButtonDown(jumpButton);
			if (isPressingJump)
				model.TryJump();
		}
	}
}
