using System;
using System.Globalization;
using UnityEngine;

namespace EVVOTIA
{
    /// <summary>
    /// Holds the picked colour and tells listeners when it changes; the hex field sets it.
    /// </summary>
    public class ColorPicker : MonoBehaviour
    {
        public static ColorPicker _instance;
        public Action<Color> onColorChanged;

        private Color _color = Color.white;

        public Color color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                onColorChanged?.Invoke(_color);
            }
        }

        /// <summary>
        /// Takes "#RRGGBB" or "RRGGBB"; other text leaves the colour as it was.
        /// </summary>
        public void event_onHexEndEdit(string value)
        {
            string hex = (value ?? "").Trim().TrimStart('#');
            if (hex.Length != 6 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint rgb))
            {
                return;
            }
            color = Controllers.LedController.UintToColor(rgb);
        }

        void Awake()
        {
            _instance = this;
        }
    }
}
