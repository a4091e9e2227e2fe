// Stand-in for Unity Standard Assets' ImageEffectBase: a camera effect with the material it blits with.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    public class ImageEffectBase : MonoBehaviour {
        public Material material { get; } = new Material();
    }
}
