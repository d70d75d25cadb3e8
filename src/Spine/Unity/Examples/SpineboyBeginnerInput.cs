/*
 * Reads Unity input each frame and passes it to the model: the raw horizontal axis every frame,
 * shooting while attack is held, and jumping once per press.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class SpineboyBeginnerInput : MonoBehaviour {

		public SpineboyBeginnerModel model;

		public string horizontalAxis = "Horizontal";
		public string attackButton = "Fire1";
		public string jumpButton = "Jump";

		void OnValidate() {
			// In the editor, fills an empty model from this GameObject.
			if (model == null) model = GetComponent<SpineboyBeginnerModel>();
		}

		void Update () {
			if (model == null) return;

			float horizontal = Input.GetAxisRaw(horizontalAxis);
			model.TryMove(horizontal);

			if (Input.GetButton(attackButton)) {
				model.TryShoot();
			}

			if (Input.GetButtonDown(jumpButton)) {
				model.TryJump();
			}
		}
	}

}
