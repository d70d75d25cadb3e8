/*
 * Each frame, moves this object toward the target plus offset, with each axis clamped into the
 * min–max box.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class ConstrainedCamera : MonoBehaviour {
		public Transform target;
		public Vector3 offset;
		public Vector3 min;
		public Vector3 max;
		public float smoothing = 5.0f;

		void LateUpdate () {
			Vector3 temp = target.position + offset;
			temp.x = Mathf.Clamp(temp.x, min.x, max.x);
			temp.y = Mathf.Clamp(temp.y, min.y, max.y);
			temp.z = Mathf.Clamp(temp.z, min.z, max.z);
			// With smoothing 5 at 60 fps, the camera closes about 8% of the remaining gap each
			// frame.
			transform.position = Vector3.Lerp(transform.position, temp, smoothing * Time.deltaTime);
		}
	}
}
