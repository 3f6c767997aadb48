// Stand-in for the Spine animation runtime: a skeleton component with the flag WhaleMove reads.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool initialFlipX;
    }
}
