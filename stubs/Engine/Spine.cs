// Stand-in for the skeletal animation runtime (Spine, Spine.Unity): a SkeletonAnimation keeps the
// animation's name, loop and speed, and a skeleton of named bones; no art is drawn. Also the
// sample's SpineboyBeginnerModel (Spine.Unity.Examples), which SpineboyBeginnerInput drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Bone
    {
        public readonly string name;
        public float x, y;
        public Bone(string name) { this.name = name; }
    }

    public class Skeleton
    {
        public readonly List<Bone> bones = new List<Bone>();
        public bool FlipX;
        public Bone FindBone(string boneName) => bones.FirstOrDefault(b => b.name == boneName);
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
        public bool loop;
        public float timeScale = 1f;
        /// <summary>Bone names of the placeholder skeleton, as the skeleton data would list them.</summary>
        public string[] boneNames;
        [NonSerialized] Skeleton skeleton;

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null)
                {
                    skeleton = new Skeleton();
                    foreach (string b in boneNames) skeleton.bones.Add(new Bone(b));
                }
                return skeleton;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineBone : Attribute
    {
        public SpineBone(string startsWith = "", bool includeNone = true, string dataField = "") { }
    }

    public static class SkeletonExtensions
    {
        /// <summary>Places the bone at a point in the skeleton's space.</summary>
        public static void SetPosition(this Bone bone, Vector3 position)
        {
            bone.x = position.x;
            bone.y = position.y;
        }
    }
}

namespace Spine.Unity.Examples
{
    public enum SpineBeginnerBodyState { Idle, Running, Jumping }

    /// <summary>The sample character's state: it runs with the axis, faces where it runs, jumps
    /// once at a time and shoots at most once an interval.</summary>
    public class SpineboyBeginnerModel : MonoBehaviour
    {
        public SpineBeginnerBodyState state;
        public bool facingLeft;
        public float currentSpeed;
        public float moveSpeed = 10f;
        public float jumpDuration = 1.5f;
        public float shootInterval = 0.12f;
        public int shots;
        float lastShootTime = float.NegativeInfinity;

        public void TryMove(float speed)
        {
            currentSpeed = speed;
            if (speed != 0) facingLeft = speed < 0;
            if (state != SpineBeginnerBodyState.Jumping)
                state = speed == 0 ? SpineBeginnerBodyState.Idle : SpineBeginnerBodyState.Running;
        }

        public void TryJump()
        {
            if (state == SpineBeginnerBodyState.Jumping) return;
            StartCoroutine(Jump());
        }

        IEnumerator Jump()
        {
            state = SpineBeginnerBodyState.Jumping;
            yield return new WaitForSeconds(jumpDuration);
            state = currentSpeed == 0 ? SpineBeginnerBodyState.Idle : SpineBeginnerBodyState.Running;
        }

        public void TryShoot()
        {
            if (Time.time - lastShootTime < shootInterval) return;
            lastShootTime = Time.time;
            shots++;
        }

        void Update()
        {
            transform.position = transform.position + new Vector3(currentSpeed * moveSpeed * Time.deltaTime, 0, 0);
        }
    }
}
