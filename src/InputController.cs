using System;
using UnityEngine;

namespace EVVOTIA
{
    /// <summary>
    /// Raises OnKeyDown for every key that went down this frame and OnKeyUp for every key that
    /// went up, mouse buttons included.
    /// </summary>
    public class InputController : MonoBehaviour
    {
        public static Action<KeyCode> OnKeyDown;
        public static Action<KeyCode> OnKeyUp;

        private static readonly KeyCode[] _keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        void Update()
        {
            foreach (KeyCode key in _keys)
            {
                if (key != KeyCode.None && Input.GetKeyDown(key))
                {
                    OnKeyDown?.Invoke(key);
                }
                if (key != KeyCode.None && Input.GetKeyUp(key))
                {
                    OnKeyUp?.Invoke(key);
                }
            }
        }
    }
}
