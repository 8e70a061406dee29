// Replacement for the Translucent Image asset's TranslucentImageSource (LeTai.Asset.TranslucentImage): the
// camera component that produces the blurred background; here only its on/off state (nothing is drawn).
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImageSource : MonoBehaviour
    {
    }
}
