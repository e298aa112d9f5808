using EVVOTIA.Managers;
using UnityEngine;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Sends the active profile's LED setting to the mouse and reads stored LED colours.
    /// </summary>
    public class LedController
    {
        public void func_updateMouseLed()
        {
            Manager.instance.func_updateMouseLed();
        }

        /// <summary>
        /// Reads a colour stored as 0xRRGGBB, so 0xffffff is white.
        /// </summary>
        public static Color UintToColor(uint color)
        {
            return new Color32((byte)((color >> 16) & 0xff), (byte)((color >> 8) & 0xff), (byte)(color & 0xff), 255);
        }
    }
}
