/*
 * Recolors the mouse image's material from the active profile's LED color on enable and on every
 * profile change. Hue drives a shader shift, while saturation, brightness and alpha are fixed
 * values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA
{
    public class MouseColorUpdate : MonoBehaviour
    {
        public Image _img_mouse;

        void func_updateMouseColor()
        {
            Material material = _img_mouse.material;
            if(material == null)
            {
                return;
            }
            // The color is read as 0xRRGGBB followed by one byte that is dropped; for example,
            // 0x12345600 gives red 0x12, green 0x34 and blue 0x56.
            uint color = Managers.ProfileManager._activeProfile._led_data.led_color >> 8;
            uint blue = color & 0xff;
            uint tmpColor = color >> 8;
            uint green = tmpColor & 0xff;
            uint red = tmpColor >> 8;
            float hue, sat, val;
            Color.RGBToHSV(new Color32((byte)red, (byte)green, (byte)blue, 255), out hue, out sat, out val);
            int degree = (int)(hue * 360f);
            // The shift is 310 minus the hue in degrees; for example, pure green at 120 degrees
            // gives 190.
            material.SetInt("_HsvShift", 310 - degree);
            material.SetFloat("_HsvSaturation", 2);
            material.SetFloat("_HsvBright", 1);
            material.SetFloat("_Alpha", 1f);           
            _img_mouse.material = material;
        }

        void OnEnable()
        {
            func_updateMouseColor();
            Managers.ProfileManager.OnChangeProfile += func_updateMouseColor;
        }

        void OnDisable()
        {
            Managers.ProfileManager.OnChangeProfile -= func_updateMouseColor;
        }
    }
}
