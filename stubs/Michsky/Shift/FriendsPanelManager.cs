// Replacement for the Shift UI asset's FriendsPanelManager (Michsky.UI.Shift): a side panel that slides in
// and out; keeps whether it is open.
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class FriendsPanelManager : MonoBehaviour
    {
        /// <summary>True while the panel is open.</summary>
        public bool isOn;

        public void WindowIn()
        {
            isOn = true;
        }

        public void WindowOut()
        {
            isOn = false;
        }

        /// <summary>The user's click on the panel's tab: opens it when closed, closes it when open.</summary>
        public void AnimateWindow()
        {
            if (isOn) WindowOut();
            else WindowIn();
        }
    }
}
