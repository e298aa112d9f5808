/*
 * Binds four functions of the native hedgehog library through P/Invoke. It wraps the upload call
 * doPfu in doPfuAsync, which raises the static isBusy flag for the length of the call.
 */
using System.Threading.Tasks;
using UnityEngine;
using System.Runtime.InteropServices;

namespace EVVOTIA.Device
{
    public class HedgeHogDevice
    {
        public static bool isBusy;

        /// <summary>
        /// Each extern is resolved by name from the native library on its first call; if the
        /// library cannot be loaded, that call throws DllNotFoundException.
        /// </summary>
        [DllImport("hedgehog", EntryPoint = "doPfu")]
        public static extern int doPfu(int mouse, int mode, int param, string file_path, uint color, int led_program, uint led_brightness, uint led_speed, uint button_program_index);

        [DllImport("hedgehog", EntryPoint = "doPfg")]
        public static extern int doPfg(string json_path, int mouse, string profile_name, string output_path);

        [DllImport("hedgehog", EntryPoint = "getFwVersion")]
        public static extern float getFwVersion(int mouse);

        [DllImport("hedgehog", EntryPoint = "testLib")]
        public static extern int testLib(int i);

        /// <summary>
        /// There is no await, so doPfu runs inline on the caller's thread and the returned task has
        /// already completed. isBusy is true only while the native call runs.
        /// </summary>
        public async Task<int> doPfuAsync(int mouse, int mode, int param, string file_path, uint color, int led_program, uint led_brightness, uint led_speed, uint button_program_index)
        {
            isBusy = true;
            int res = doPfu(mouse, mode, param, file_path, color, led_program, led_brightness, led_speed, button_program_index);
            isBusy = false;

            return res;
        }

        void Start()
        {
            int res = testLib(1013);

            Debug.Log("test Library call: " + res.ToString());
        }
    }

}
