/*
 * Tints a mouse image to follow the color picker. The picked color's hue, saturation and
 * brightness drive shader parameters on the image's material, once on enable and again on every
 * change while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA
{
    public class MouseColor : MonoBehaviour
    {
        public Image _image;
        float _saturationMultiplier = 3f;
        public int _delta = 320;

        public void event_onColorChange(Color cr)
        {
            float hue, sat, val;
            Color.RGBToHSV(cr, out hue, out sat, out val);
            // Hue in the range 0 to 1 becomes whole degrees; for example, 0.5 gives 180, and with
            // _delta 320 the shift is 140.
            int degree = (int)(hue * 360f);
            _image.material.SetInt("_HsvShift", _delta - degree);
            _image.material.SetFloat("_HsvSaturation", sat * _saturationMultiplier);
            _image.material.SetFloat("_HsvBright", val);
        }

        private void OnEnable()
        {
            event_onColorChange(ColorPicker._instance.color);
            ColorPicker._instance.onColorChanged += event_onColorChange;
        }

        private void OnDisable()
        {
            ColorPicker._instance.onColorChanged -= event_onColorChange;
        }
    }
}
