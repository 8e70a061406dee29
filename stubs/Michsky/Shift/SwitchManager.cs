// Replacement for the Shift UI asset's SwitchManager (Michsky.UI.Shift): an on/off switch that plays its
// animator state and raises OnEvents/OffEvents when the user flips it (AnimateSwitch is the click).
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Shift
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn;
        public Animator switchAnimator;
        public UnityEvent OnEvents = new UnityEvent();
        public UnityEvent OffEvents = new UnityEvent();

        private void Awake()
        {
            if (switchAnimator == null) switchAnimator = GetComponent<Animator>();
            UpdateUI();
        }

        /// <summary>The user's click: flips the state, shows it and raises the matching events.</summary>
        public void AnimateSwitch()
        {
            isOn = !isOn;
            UpdateUI();
            if (isOn) OnEvents.Invoke();
            else OffEvents.Invoke();
        }

        /// <summary>Shows the current state without raising events.</summary>
        public void UpdateUI()
        {
            if (switchAnimator != null) switchAnimator.Play(isOn ? "Switch On" : "Switch Off");
        }
    }
}
