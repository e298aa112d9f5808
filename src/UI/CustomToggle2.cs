/*
 * An animated on/off switch that uses an assigned Animator and is driven by calls rather than its
 * own button. func_toggle asks for a state, and a change flips the state, plays the matching
 * animator state and invokes OnEvents or OffEvents.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EVVOTIA.UI
{
    public class CustomToggle2 : MonoBehaviour
    {
        [SerializeField]
        private bool isOn = true;
        public bool invokeAtEnabled = true;
        public bool _isOn
        {
            set
            {
                // Only a different value animates and fires events; for example, func_toggle(true)
                // does nothing while the switch is already on.
                if (value != isOn)
                {
                    AnimateSwitch();
                }
            }
            get { return isOn; }
        }

        public Animator switchAnimator;

        public UnityEvent OnEvents;
        public UnityEvent OffEvents;
        public void func_toggle(bool isOn)
        {
            _isOn = isOn;
        }

        /// <summary>
        /// On enable the animator snaps to the stored state, and with invokeAtEnabled that state's
        /// events fire even though nothing changed.
        /// </summary>
        private void OnEnable()
        {
            if (isOn)
            {
                switchAnimator.Play("Switch On");
                isOn = true;
            }
            else
            {
                switchAnimator.Play("Switch Off");
                isOn = false;
            }
            if (invokeAtEnabled && isOn)
                OnEvents.Invoke();
            if (invokeAtEnabled && !isOn)
                OffEvents.Invoke();
        }

        public void AnimateSwitch()
        {
            if (isOn)
            {
                switchAnimator.Play("Switch Off");
                isOn = false;
                OffEvents.Invoke();
            }
            else
            {
                switchAnimator.Play("Switch On");
                isOn = true;
                OnEvents.Invoke();
            }
        }
    }

}
