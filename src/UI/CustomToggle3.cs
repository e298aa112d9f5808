/*
 * An animated switch whose Animator and Button sit on the same object. A click flips the state,
 * while turnOn and turnOff force a state and always play the animation and fire the events, even
 * when the switch is already in that state. _isOn can only be read, and enabling changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EVVOTIA.UI
{
    public class CustomToggle3 : MonoBehaviour
    {
        [SerializeField]
        private bool isOn = true;
        public bool invokeAtEnabled = true;
        public bool _isOn
        {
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
            switchAnimator = gameObject.GetComponent<Animator>();
            switchButton = gameObject.GetComponent<Button>();
        }

        private void Start()
        {
            switchButton.onClick.AddListener(AnimateSwitch);
        }

        private void OnEnable()
        {
        }

        public void turnOn()
        {
            switchAnimator.Play("Switch On");
            // The events run before isOn is updated, so listeners reading _isOn still see the
            // previous state.
            OnEvents.Invoke();
            isOn = true;
        }

        public void turnOff()
        {
            switchAnimator.Play("Switch Off");
            OffEvents.Invoke();
            isOn = false;
        }

        public void AnimateSwitch()
        {
            if (!isOn)
            {
                switchAnimator.Play("Switch On");
                isOn = true;
                // In this branch the state changes before the events run, unlike the off branch
                // and turnOn.
                OnEvents.Invoke();
            }
            else
            {
                switchAnimator.Play("Switch Off");
                OffEvents.Invoke();
                isOn = false;
            }
        }
    }

}
