// Replacement for the Modern UI Pack asset's LaunchURL (Michsky.UI.ModernUIPack), in this project's form:
// the page a button opens, one address per UI language.
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class LaunchURL : MonoBehaviour
    {
        public string ChineseURL = "";
        public string EnglishURL = "";
    }
}
