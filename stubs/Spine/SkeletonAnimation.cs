// Stand-in for the Spine runtime's SkeletonAnimation: there is no renderer, so it only keeps the
// animation it is told to play.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
    }
}
