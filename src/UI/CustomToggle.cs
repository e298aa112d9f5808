/*
 * An animated on/off switch whose Animator and Button sit on the same object. Each click flips the
 * state, plays "Switch On" or "Switch Off" and invokes OnEvents or OffEvents. On enable the
 * animator snaps to the stored state and, with invokeAtEnabled, that state's events fire again.
 * Setting _isOn acts only when the value differs, and then follows the same path as a click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EVVOTIA.UI
{
    public class CustomToggle : MonoBehaviour
    {
        [SerializeField]
        private bool isOn = true;
        public bool invokeAtEnabled = true;
        public bool _isOn
        {
            set
            {
                if (value != isOn)
                {
                    AnimateSwitch();
                }
            }
            get
            {
                return isOn;
            }
        }

        public UnityEvent OnEvents;
        public UnityEvent OffEvents;
        Animator switchAnimator;
        Button switchButton;

        void Awake()
        {
            // Both components are looked up in Awake, before Start adds the click listener and
            // before OnEnable plays the animator.
            switchAnimator = gameObject.GetComponent<Animator>();
            switchButton = gameObject.GetComponent<Button>();
        }

        private void Start()
        {
            switchButton.onClick.AddListener(AnimateSwitch);
        }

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
                // The state changes before the events run, so listeners reading _isOn see the new
                // value.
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
