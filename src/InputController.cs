using System;
using UnityEngine;

namespace EVVOTIA
{
    /// <summary>
    /// Raises OnKeyDown for every key that went down this frame, mouse buttons included.
    /// </summary>
    public class InputController : MonoBehaviour
    {
        public static Action<KeyCode> OnKeyDown;

        private static readonly KeyCode[] _keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        void Update()
        {
            foreach (KeyCode key in _keys)
            {
                if (key != KeyCode.None && Input.GetKeyDown(key))
                {
                    OnKeyDown?.Invoke(key);
                }
            }
        }
    }
}
