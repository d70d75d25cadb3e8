/*
 * Makes a named skeleton bone follow the mouse. Start looks up the bone once, and Update maps the
 * cursor through the camera into the skeleton's local space.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
	public class SpineboyTargetController : MonoBehaviour {
		public SkeletonAnimation skeletonAnimation;

		[SpineBone(dataField: "skeletonAnimation")]
		public string boneName;
		public Camera camera;
		Bone bone;

		void OnValidate () {
			if (skeletonAnimation == null) skeletonAnimation = GetComponent<SkeletonAnimation>();
		}

		void Start () {
			bone = skeletonAnimation.Skeleton.FindBone(boneName);
		}

		void Update () {
			Vector3 mousePos = Input.mousePosition;
			Vector3 world = camera.ScreenToWorldPoint(mousePos);
			var localPos = skeletonAnimation.transform.InverseTransformPoint(world);

			// A horizontally flipped skeleton mirrors its x axis, so local x is negated before the
			// bone is placed.
			if (skeletonAnimation.Skeleton.FlipX)
				localPos.x *= -1;

			bone.SetPosition(localPos);
		}
	}
}
