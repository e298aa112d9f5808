/*
 * A Unity component that tracks up to two mice, a left slot (index 0) and a right slot (index 1),
 * through a HedgeHogDevice. It builds one tab per mouse from profile.json, uploads profiles, LED
 * settings and polling rate, and runs a firmware download-and-flash sequence. Awake publishes the
 * static instance, and Start loads profiles and probes both slots. After that, Update runs a poll
 * every few seconds: a worker thread probes one slot and writes the static current states, and the
 * main thread compares them with the last applied states to show or hide tabs and raise events.
 * Device operations share the static _isHedgehogBusy flag and wait on it before they start.
 */
using DuloGames.UI;
using EVVOTIA.Common;
using EVVOTIA.Controllers;
using EVVOTIA.DataStructure;
using EVVOTIA.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace EVVOTIA.Managers
{
    // Wrapper for the list of mouse profiles stored in profile.json
    [Serializable]
    public class TestData
    {
        public List<MouseProfile> testData; // The array of items in "testData"
    }

    /// <summary>
    /// Shape of the update info JSON read by the firmware coroutine; JsonUtility matches these
    /// field names to the JSON keys, so renaming them breaks parsing.
    /// </summary>
    [Serializable]
    public class updateDataInternal
    {
        public string software_version;
        public string firmware_version;
    }

    /// <summary>
    /// Outer wrapper for the update info JSON, whose root object holds a single "updateData"
    /// object.
    /// </summary>
    [Serializable]
    public class UpdateData
    {
        public updateDataInternal updateData;
    }

    [Serializable]
    public class Manager : MonoBehaviour
    {
        /// <summary>
        /// Returns null when the singleton is not yet set or the index is out of range, for example
        /// -1 right after a mouse is removed and before a tab is clicked again.
        /// </summary>
        public static MouseProfile activeMouseProfile
        {
            get
            {
                if (instance == null || instance._activeMouseIndex < 0 || instance._activeMouseIndex >= instance._profiles.Count)
                {
                    return null; // Return null if no active mouse is selected
                }
                return instance._profiles[instance._activeMouseIndex];
            }
        }

        /// <summary>
        /// Reads instance without a null check, so it can be used only after Awake has run.
        /// </summary>
        public static int activeMouseIndex
        {
            get
            {
                return instance._activeMouseIndex;
            }
        }

        [Header("UI Controls")]
        public GameObject _prefab_mouseTab;
        public Transform _mouseTabContainer;
        public ToggleGroup _mouseTabToggleGroup;
        public Sprite[] _mouseTabSprites;

        public Transform _ui_firmwareUpdate;
        public UIWindow _dlg_firmwareUpdate;

        public TextMeshProUGUI _txt_firmwareUpdateStatus;

        public TextMeshProUGUI _txt_softwareVersion;

        [Header("Control Variables")]
        public List<MouseProfile> _profiles;
        /// <summary>
        /// 0 selects the left mouse and 1 the right; the same value indexes _profiles and the tab
        /// children, and it is set to -1 briefly while a mouse is being removed.
        /// </summary>
        private int _activeMouseIndex = 0;
        public HedgeHogDevice hedgehogDevice;
        public static Manager instance;


        /// <summary>
        /// Raised with the active mouse index, 0.1 s after a tab click or immediately from
        /// func_reloadMouse.
        /// </summary>
        public static Action<int> OnChangeMouse; // Event triggered when the active mouse changes.

        /// <summary>
        /// Last states applied to the UI; func_updateMouseStatus compares them with the current
        /// states so tab changes and events happen once per transition.
        /// </summary>
        private static bool leftMouseState = false;
        private static bool rightMouseState = false;

        /// <summary>
        /// Latest probe results, written by the async probe methods, which may run on a thread-pool
        /// thread.
        /// </summary>
        public static bool currLeftMouseState = false;
        public static bool currRightMouseState = false;

        /// <summary>
        /// Seconds left until Update runs the next poll.
        /// </summary>
        private float timer = 0f;
        /// <summary>
        /// _testMode is set when test.flag exists; _testFlag overrides the probed states in
        /// func_updateMouseStatus, and the Z key sets it to 3.
        /// </summary>
        private static bool _testMode = false;
        private static int _testFlag = 0;

        /// <summary>
        /// Shared between device operations: each waits in 100 ms sleeps until it is false, then
        /// sets it for the length of its own device work.
        /// </summary>
        private static bool _isHedgehogBusy = false;

        private const string firmwareFileUrl = "https://firmware.example/firmware.bin";
        private const string firmwareInfoUrl = "https://firmware.example/update.json";
        /// <summary>
        /// Both downloads go to the streaming assets folder under these names and are deleted after
        /// every update attempt.
        /// </summary>
        private const string firmwareFileName = "firmware.bin";
        private const string updateInfoName = "udpate.json";

        /// <summary>
        /// Interval between polls in seconds; with the alternating probe, each slot is checked on
        /// every second poll, about every 6 s.
        /// </summary>
        private float countdownDuration = 3f;

        /// <summary>
        /// Shows the text of version.txt from streaming assets, or "v1.0.0" when the file is
        /// missing or an IOException occurs; any other exception reaches the catch in
        /// StartInternal.
        /// </summary>
        private void func_updateSoftwareVersionTxt()
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, "version.txt");
            if (File.Exists(filePath))
            {
                try
                {
                    _txt_softwareVersion.text = File.ReadAllText(filePath);
                }
                catch (System.IO.IOException)
                {
                    _txt_softwareVersion.text = "v1.0.0";
                }
            }
            else
            {
                _txt_softwareVersion.text = "v1.0.0";
            }
        }

        /// <summary>
        /// Probes both slots with the method that also sets the last-applied states, so the first
        /// regular poll sees no change for them. It then sets up tabs and the active index as in
        /// func_updateMouseStatus.
        /// </summary>
        private void func_initMouseStatus()
        {
            HedgehogLogger.Info("UNITY", "func_initMouseStatus: Starting mouse detection");

            func_updateAllMouseStateJobInternal(0);
            HedgehogLogger.Info("UNITY", "func_initMouseStatus: Called detection for mouse 0");

            func_updateAllMouseStateJobInternal(1);
            HedgehogLogger.Info("UNITY", "func_initMouseStatus: Called detection for mouse 1");

            // With no mouse present, no tab is changed and no mouse is selected; only the no-mouse
            // event fires.
            if (!currLeftMouseState && !currRightMouseState)
            {
                OnNoMouseDetected.Invoke();
            }
            else
            {
                if (!currLeftMouseState)
                {
                    _mouseTabContainer.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    _activeMouseIndex = 0;
                    _mouseTabContainer.GetChild(0).gameObject.SetActive(true);
                }

                if (!currRightMouseState)
                {
                    _mouseTabContainer.GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    _activeMouseIndex = 1;
                    _mouseTabContainer.GetChild(1).gameObject.SetActive(true);
                }

                // Both present picks the left mouse; left only also gives 0, and right only gives
                // 1. For example, left false and right true hides tab 0, shows tab 1, and selects
                // index 1.
                if (currLeftMouseState && currRightMouseState)
                    _activeMouseIndex = 0;

                if (_activeMouseIndex >= 0)
                    func_clickMouse(_activeMouseIndex);

                OnMouseDetected.Invoke();
            }
        }


        /// <summary>
        /// Runs on the main thread after each poll. A nonzero _testFlag replaces the probed states:
        /// 3 means both present, 2 right only and 1 left only.
        /// </summary>
        private void func_updateMouseStatus()
        {
            if (_testFlag == 3)
            {
                currLeftMouseState = true;
                currRightMouseState = true;
            }
            else if (_testFlag == 2)
            {
                currRightMouseState = true;
                currLeftMouseState = false;
            }
            else if (_testFlag == 1)
            {
                currRightMouseState = false;
                currLeftMouseState = true;
            }

            // The poll writes the states from another thread, so this pass reads them once.
            bool currLeft = currLeftMouseState, currRight = currRightMouseState;

            //#### Refresh the mouse status by using the event
            if (currLeft != leftMouseState || currRight != rightMouseState)
            {
                if (!currLeft && !currRight)
                {
                    OnNoMouseDetected.Invoke();
                }
                else
                {
                    if (!currLeft)
                    {
                        _mouseTabContainer.GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        _activeMouseIndex = 0;
                        _mouseTabContainer.GetChild(0).gameObject.SetActive(true);
                    }

                    if (!currRight)
                    {
                        _mouseTabContainer.GetChild(1).gameObject.SetActive(false);
                    }
                    else
                    {
                        _activeMouseIndex = 1;
                        _mouseTabContainer.GetChild(1).gameObject.SetActive(true);
                    }

                    // Both present: the left mouse wins even though the right branch just set the
                    // index to 1.
                    if (currLeft && currRight)
                    {
                        _activeMouseIndex = 0;
                    }

                    if (_activeMouseIndex >= 0)
                        func_clickMouse(_activeMouseIndex);

                    OnMouseDetected.Invoke();
                }

                // The snapshot is recorded only here, so a state that stays the same triggers
                // nothing on later polls.
                leftMouseState = currLeft;
                rightMouseState = currRight;
            }
        }


        /// <summary>
        /// Flipped before every probe, so the first poll checks the right mouse (1), the next the
        /// left (0), and so on.
        /// </summary>
        private static int mouseType = 0;

        private void func_updateMouseStatusJob()
        {
            if (mouseType == 0) { 
                mouseType = 1;
            } else {
                mouseType = 0;
            }
            func_updateMouseStateJobInternal(mouseType);
        }

        /// <summary>
        /// Probes one slot with a type-0 call, where type is 0 or 1, and holds _isHedgehogBusy
        /// while it runs. A return of 0 marks the mouse present. Any other value, including the -1
        /// left after an exception, marks it absent.
        /// </summary>
        public async void func_updateMouseStateJobInternal(int type)
        {
            _isHedgehogBusy = true;
            int ret = -1;

            try
            {
                if (!HedgeHogDevice.isBusy)
                {
                    ret = await hedgehogDevice.doPfuAsync(type, 0, 0, null, 0, 0, 0, 0, 0);
                }
                else
                {
                    // A device busy with another call says nothing of the mouse: its state stays.
                    _isHedgehogBusy = false;
                    return;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("doPfuEx Error: " + e.Message);
            }

            if (type == 0)
            {
                if (ret == 0)
                {
                    currLeftMouseState = true;
                }
                else
                {
                    currLeftMouseState = false;
                }
            }
            else if (type == 1)
            {
                if (ret == 0)
                {
                    currRightMouseState = true;
                }
                else
                {
                    currRightMouseState = false;
                }
            }
            _isHedgehogBusy = false;
        }

        /// <summary>
        /// Probe used at startup. It writes both the current and the last-applied state and does
        /// not touch _isHedgehogBusy. When the device is busy, ret stays -1, so that slot is
        /// recorded as absent.
        /// </summary>
        public async void func_updateAllMouseStateJobInternal(int type)
        {
            int ret = -1;

            HedgehogLogger.Info("UNITY", $"func_updateAllMouseStateJobInternal: Detecting mouse type={type}");

            try
            {
                if (!HedgeHogDevice.isBusy)
                {
                    HedgehogLogger.Info("UNITY", $"Calling native doPfu for mouse type={type}");
                    ret = await hedgehogDevice.doPfuAsync(type, 0, 0, null, 0, 0, 0, 0, 0);
                    HedgehogLogger.Info("UNITY", $"Native doPfu returned: {ret} for mouse type={type}");
                }
                else
                {
                    HedgehogLogger.Warn("UNITY", $"HedgeHogDevice busy, skipping detection for type={type}");
                }
            }
            catch (Exception e)
            {
                HedgehogLogger.Error("UNITY", $"doPfu exception for type={type}: {e.GetType().Name} - {e.Message}");
                UnityEngine.Debug.LogError("doPfuEx Error: " + e.Message);
            }

            if (type == 0)
            {
                if (ret == 0)
                {
                    leftMouseState = currLeftMouseState = true;
                }
                else
                {
                    leftMouseState = currLeftMouseState = false;
                }
            }
            else if (type == 1)
            {
                if (ret == 0)
                {
                    rightMouseState = currRightMouseState = true;
                }
                else
                {
                    rightMouseState = currRightMouseState = false;
                }
            }
        }

        /// <summary>
        /// Skips the poll while another device operation holds the flag; the probe runs on the
        /// thread pool, and this method returns to Update at the await.
        /// </summary>
        private async void func_updateMouseStatusThread()
        {
            if (!_isHedgehogBusy)
            {
                await Task.Run(() => func_updateMouseStatusJob());
            }
        }

        /// <summary>
        /// Starting and resetting both load the full interval; OnEnable starts the timer and Update
        /// resets it after each poll.
        /// </summary>
        private void func_startTimer()
        {
            timer = countdownDuration;
        }

        private void func_resetTimer()
        {
            timer = countdownDuration;
        }


        /// <summary>
        /// Generates the device config file for profile slot index, e.g. index 2 gives
        /// "profile2.cfg", from profile.json, using the active mouse and the profile name
        /// ProfileManager has for that slot. Returns true only when doPfg returns 0.
        /// </summary>
        public bool func_syncMouseProfileJobConvertProfile(int index)
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, "profile" + index.ToString() + ".cfg");
            string jsonPath = Path.Combine(Application.streamingAssetsPath, "profile.json");

            string profileName = ProfileManager.instance.func_getProfileNameByIndex(index);

            if (HedgeHogDevice.doPfg(jsonPath, _activeMouseIndex, profileName, filePath) == 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Uploads the generated config file for one slot, sending it as 1-based slot index+1.
        /// Nothing happens when the file was not generated. A return of 32 is logged as success,
        /// and anything else as failure with the code in hex, e.g. 5 is logged as "0x05".
        /// </summary>
        public async void func_syncMouseProfileJobInternal(int index)
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, "profile" + index.ToString() + ".cfg");

            int ret = -1;
            if (File.Exists(filePath))
            {
                try
                {
                    if (!HedgeHogDevice.isBusy)
                    {
                        // ret stays -1 when the device is busy, so that case is logged as a
                        // failure.
                        ret = await hedgehogDevice.doPfuAsync(_activeMouseIndex, 2, index + 1, filePath, 0, 0, 0, 0, 0);
                    }
                }
                catch (Exception e)
                {
                    HedgehogLogger.Error("UNITY", "doPfuEx Error: " + e.Message);
                }

                if (ret != 32)
                {
                    HedgehogLogger.Error("UNITY", "Upload profile to mouse failed slot=" + (index + 1).ToString() + " code=0x" + ret.ToString("X2"));
                }
                else
                {
                    HedgehogLogger.Info("UNITY", "Upload profile to mouse success slot=" + (index + 1).ToString());
                }
            }
        }


        /// <summary>
        /// Sends a type-7 call with the level to the active mouse; levels of 0 or below skip the
        /// device call but still take and release the flag.
        /// </summary>
        public async void func_setMousePollingRateLevel(int level)
        {
            while (_isHedgehogBusy)
            {
                Thread.Sleep(100);
            }
            _isHedgehogBusy = true;

            if (level > 0)
            {
                try
                {
                    if (!HedgeHogDevice.isBusy)
                    {
                        await hedgehogDevice.doPfuAsync(_activeMouseIndex, 7, level, null, 0, 0, 0, 0, 0);
                    }
                }
                catch (Exception e)
                {
                    HedgehogLogger.Error("UNITY", "doPfuAsync Error: " + e.Message);
                }
            }

            _isHedgehogBusy = false;
        }


        /// <summary>
        /// Sends the active profile's LED color, mode, brightness and speed to the active mouse.
        /// The profile maps to mode as follows: static 2, off 0, spectrum 1, dark -1. Any other
        /// profile keeps 0.
        /// </summary>
        public async void func_updateMouseLed()
        {
            while (_isHedgehogBusy)
            {
                Thread.Sleep(100);
            }
            _isHedgehogBusy = true;

            ST_LED_DATA led_data = ProfileManager._activeProfile._led_data;
            uint color = led_data.led_color;
            int mode = 0;
            if (led_data.profile == EN_LED_PROFILE.EN_LED_STATIC)
            {
                mode = 2;
            }
            else if (led_data.profile == EN_LED_PROFILE.EN_LED_OFF)
            {
                mode = 0;
            }
            else if (led_data.profile == EN_LED_PROFILE.EN_LED_SPECTRUM)
            {
                mode = 1;
            }
            else if (led_data.profile == EN_LED_PROFILE.EN_DARK)
            {
                mode = -1;
            }

            try
            {
                if (!HedgeHogDevice.isBusy)
                {
                    await hedgehogDevice.doPfuAsync(activeMouseIndex, 4, 0, null, color, mode, led_data.led_brightness, led_data.led_speed, 0);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("doPfuAsync Error: " + e.Message);
            }

            _isHedgehogBusy = false;
        }


        /// <summary>
        /// Tells the active mouse to switch to the profile selected in ProfileManager, sent as the
        /// 1-based slot activeProfileIndex+1. This call does not wait on or set _isHedgehogBusy.
        /// </summary>
        public async void func_activeCurrentProfile()
        {
            UnityEngine.Debug.Log("### Activate the profile which currently selected " + ProfileManager.activeProfileIndex.ToString());

            try
            {
                if (!HedgeHogDevice.isBusy)
                {
                    await hedgehogDevice.doPfuAsync(_activeMouseIndex, 6, ProfileManager.activeProfileIndex + 1, null, 0, 0, 0, 0, 0);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("doPfuAsync Error: " + e.Message);
            }
        }

        /// <summary>
        /// Pushes every profile slot to the active mouse, then activates the selected profile and
        /// applies its LED and polling settings.
        /// </summary>
        public void func_syncMouseProfileJob()
        {
            MouseFunctions.func_deselctButtonIfSelected();

            while (_isHedgehogBusy)
            {
                Thread.Sleep(100);
            }
            HedgehogLogger.Info("UNITY", "Profile sync start mouse=" + (_activeMouseIndex == 0 ? "left" : "right"));
            _isHedgehogBusy = true;

            for (int i = 0; i < ProfileManager.instance._profileCount; i++)
            {
                // A slot whose config could not be generated is skipped and not uploaded.
                if (func_syncMouseProfileJobConvertProfile(i))
                {
                    HedgehogLogger.Info("UNITY", "Uploading profile slot=" + i);
                    func_syncMouseProfileJobInternal(i);
                }
            }

            // Cleared before the LED and polling calls, because both wait on this flag and would
            // otherwise wait here forever.
            _isHedgehogBusy = false;

            func_activeCurrentProfile();

            func_updateMouseLed();

            // A rate in Hz becomes level 1000/rate with integer division: 1000 gives 1, 500 gives
            // 2, 125 gives 8, 300 gives 3. A rate of 0 gives level 1, and a rate above 1000 gives
            // 0, which func_setMousePollingRateLevel skips.
            int profilePollingRate = ProfileManager._activeProfile._control_data.polling_rate;
            int level;
            if (profilePollingRate == 0)
            {
                level = 1;
            }
            else
            {
                level = 1000 / profilePollingRate;
            }

            func_setMousePollingRateLevel(level);
        }


        /// <summary>
        /// Replaces _profiles with the contents of profile.json, trims each mouse's profile list,
        /// adds a tab per mouse, and tells ProfileManager which mouse to show. When the file is
        /// missing, it logs and returns with _profiles unchanged.
        /// </summary>
        public void func_loadProfileFromJsonFile()
        {
            string jsonPath = Path.Combine(Application.streamingAssetsPath, "profile.json");

            if (!File.Exists(jsonPath))
            {
                HedgehogLogger.Error("UNITY", "profile.json does not exist");
                return;
            }

            string jsonContent = File.ReadAllText(jsonPath);
            TestData wrapper = JsonUtility.FromJson<TestData>(jsonContent);

            _profiles = wrapper.testData;

            foreach (var mp in _profiles)
            {
                // Removes from the end down to MAX_PROFILE_COUNT; for example, 7 entries with a
                // limit of 5 remove indices 6 and 5.
                for (int ii = mp.profiles.Count - 1; ii >= HedgeHogConst.MAX_PROFILE_COUNT; ii--)
                {
                    mp.profiles.RemoveAt(ii);
                }
            }

            for (int i = 0; i < _profiles.Count; i++)
            {
                event_onDetectNewMouse(_profiles[i].name, _profiles[i].type);
            }

            // Turning the first tab's toggle on runs its listener, which selects that tab through
            // func_clickMouse.
            _mouseTabContainer.GetChild(0).GetComponent<Toggle>().isOn = true;

            // The left mouse takes precedence; with neither mouse detected, ProfileManager is not
            // told to change.
            if (currLeftMouseState)
            {
                ProfileManager.instance.event_onChangeMouse(0);
            }
            else if (currRightMouseState)
            {
                ProfileManager.instance.event_onChangeMouse(1);
            }
        }


        /// <summary>
        /// Writes all mice and their profiles back to profile.json in indented form, overwriting
        /// the file.
        /// </summary>
        public void func_saveProfileToJsonFile()
        {
            TestData wrapper = new TestData();
            
            wrapper.testData = _profiles;
            string jsonData = JsonUtility.ToJson(wrapper, true);

            string filePath = Path.Combine(Application.streamingAssetsPath, "profile.json");

            File.WriteAllText(filePath, jsonData);
        }

        [Header("Events")]
        public UnityEvent OnNoMouseDetected;
        public UnityEvent OnMouseDetected;

        /// <summary>
        /// Creates a tab for one mouse under the container, so tab order follows the order of the
        /// calls. type indexes _mouseTabSprites and must be within its range; the tab's third child
        /// holds the icon Image.
        /// </summary>
        public void event_onDetectNewMouse(string mouseName, int type)
        {
            Transform mouseTab = Instantiate(_prefab_mouseTab, _mouseTabContainer).transform;
            mouseTab.GetComponentInChildren<TextMeshProUGUI>().text = mouseName;
            mouseTab.GetChild(2).GetComponent<Image>().sprite = _mouseTabSprites[type];

            var tg = mouseTab.GetComponent<Toggle>();
            tg.group = _mouseTabToggleGroup;
            // The toggle value is ignored here because func_clickMouse(Toggle) acts only when the
            // toggle is on; the tab switched off by the group does nothing.
            tg.onValueChanged.AddListener((active)=> {
                func_clickMouse(tg);
            });
            OnMouseDetected.Invoke();
        }

        /// <summary>
        /// Waits for other device work, shows the update dialog, and starts the coroutine. Its
        /// first line runs before StartCoroutine returns, so the busy flag is set at once.
        /// </summary>
        public void func_updateMouseFirmwareJob()
        {
            while (_isHedgehogBusy)
            {
                Thread.Sleep(100);
            }

            HedgehogLogger.Info("UNITY", "Firmware update start mouse=" + (_activeMouseIndex == 0 ? "left" : "right"));
            _txt_firmwareUpdateStatus.text = "Updating firmware ...";

            _ui_firmwareUpdate.gameObject.SetActive(true);
            _dlg_firmwareUpdate.Show();

            StartCoroutine(func_updateMouseFirmwareJobThread());
        }

        /// <summary>
        /// Waits 2 s so the dialog can draw, then downloads the firmware and the update info in
        /// turn, straight to files. It flashes only when the downloaded firmware version is higher
        /// than the mouse's. Every path ends the same way: it releases the flag, disposes both
        /// requests, deletes both files and hides the dialog after 5 s.
        /// </summary>
        private IEnumerator func_updateMouseFirmwareJobThread()
        {
            _isHedgehogBusy = true;

            yield return new WaitForSeconds(2f); // Wait a bit to ensure the UI is updated
            UnityWebRequest uwrFirmwareFile = new UnityWebRequest(firmwareFileUrl, UnityWebRequest.kHttpVerbGET);
            UnityWebRequest uwrUpdateInfo = new UnityWebRequest(firmwareInfoUrl, UnityWebRequest.kHttpVerbGET);
            
            // Define the save path
            string firmwareSavePath = Path.Combine(Application.streamingAssetsPath, firmwareFileName);
            string infoSavePath = Path.Combine(Application.streamingAssetsPath, updateInfoName);

            // Set the download handler to save the file directly to disk
            uwrFirmwareFile.downloadHandler = new DownloadHandlerFile(firmwareSavePath);
            uwrUpdateInfo.downloadHandler = new DownloadHandlerFile(infoSavePath);

            yield return uwrFirmwareFile.SendWebRequest();
            yield return uwrUpdateInfo.SendWebRequest();

            if (uwrFirmwareFile.result != UnityWebRequest.Result.Success || uwrUpdateInfo.result != UnityWebRequest.Result.Success)
            {
                _txt_firmwareUpdateStatus.text = "Failed to download firmware. \n" +
                    "Please check your internet connection and try again.";
                // Only the firmware request's error is logged, even when only the info request
                // failed.
                HedgehogLogger.Error("UNITY", "Firmware download failed: " + uwrFirmwareFile.error);
            }
            else
            {
                if (File.Exists(firmwareSavePath) && File.Exists(infoSavePath))
                {
                    string jsonContent = File.ReadAllText(infoSavePath);
                    UpdateData wrapper = JsonUtility.FromJson<UpdateData>(jsonContent);
                    updateDataInternal updateData = wrapper.updateData;
                    string sw_version = updateData.software_version;
                    string fw_version = updateData.firmware_version;
                    HedgehogLogger.Info("UNITY", "Firmware version: " + fw_version + ", Software version: " + sw_version);

                    // Versions compare as decimal numbers in invariant culture; for example, "1.2"
                    // parses to 1.2, so a mouse reporting 1.15 is flashed and one reporting 1.2 is
                    // not.
                    float newVersion = float.Parse(fw_version, CultureInfo.InvariantCulture);
                    float mouseVersion = HedgeHogDevice.getFwVersion(_activeMouseIndex);

                    if (mouseVersion >= newVersion)
                    {
                        _txt_firmwareUpdateStatus.text = "The firmware is currently up to date. \n" +
                            "Kindly await completion of the update process before proceeding.";
                    }
                    else
                    {
                        int ret = -1;
                        try
                        {
                            // A type-1 call with the firmware path does the flash; 0x30 is treated
                            // as success, and ret stays -1 if it throws.
                            ret = HedgeHogDevice.doPfu(_activeMouseIndex, 1, 0, firmwareSavePath, 0, 0, 0, 0, 0);
                        }
                        catch (Exception e)
                        {
                            HedgehogLogger.Error("UNITY", "doPfu Error: " + e.Message);
                        }

                        if (ret == 0x30)
                        {
                            _txt_firmwareUpdateStatus.text = "Firmware update completed successfully. \n" +
                                "The mouse will be temporarily disconnected. \n" +
                                "Please wait until the mouse is available again.";
                            HedgehogLogger.Info("UNITY", "Firmware update success");
                        }
                        else
                        {
                            _txt_firmwareUpdateStatus.text = "The firmware update has failed. \n" +
                                "Please try again after restarting the software.";
                            HedgehogLogger.Error("UNITY", "Firmware update failed code=0x" + ret.ToString("X2"));
                        }
                    }
                }
                else
                {
                    _txt_firmwareUpdateStatus.text = "The firmware update has failed. \n" +
                        "Please try again after restarting the software.";
                    HedgehogLogger.Error("UNITY", "Firmware file not found, download failed");
                }
            }

            _isHedgehogBusy = false;
            uwrFirmwareFile.Dispose();
            uwrUpdateInfo.Dispose();

            // Clean up firmware files after update attempt
            File.Delete(firmwareSavePath);
            File.Delete(infoSavePath);

            // Hide the firmware update UI after a delay
            StartCoroutine(HideFirmwareUpdateWindowAfterDelay(5f));
        }

        /// <summary>
        /// Lets the user read the final status before the dialog closes.
        /// </summary>
        private IEnumerator HideFirmwareUpdateWindowAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            _dlg_firmwareUpdate.Hide();
            _ui_firmwareUpdate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes the profile entry and the tab at the same index so list positions and tab
        /// sibling positions stay aligned.
        /// </summary>
        public void event_onRemoveMouse(int index)
        {
            _profiles.RemoveAt(index);

            // Remove the object from scene
            Destroy(_mouseTabContainer.GetChild(index).gameObject);

            if (_profiles.Count == 0)
            {
                OnNoMouseDetected.Invoke();
            }
            else
            {
                // Reset before the click so activeMouseProfile returns null until the delayed
                // change event runs for index 0.
                _activeMouseIndex = -1;
                func_clickMouse(0);
            }
        }

        /// <summary>
        /// In test mode, keys set _testFlag or send simulated button presses to the device with a
        /// type-5 call. Any key, keyboard or mouse, then becomes the binding for the InputKey field
        /// waiting for one.
        /// </summary>
        private void event_onKeyDown(KeyCode key)
        {
            if (_testMode)
            {
                if (key.ToString() == "Z")
                {
                    UnityEngine.Debug.Log("Set _testFlag as 3");
                    _testFlag = 3;
                }
                else if (key.ToString() == "Alpha1")
                {
                    UnityEngine.Debug.Log("Simulate left click button press");
                    HedgeHogDevice.doPfu(_activeMouseIndex, 5, 0, null, 0, 0, 0, 0, 0);
                }
                else if (key.ToString() == "Alpha2")
                {
                    UnityEngine.Debug.Log("Simulate left click button release");
                    HedgeHogDevice.doPfu(_activeMouseIndex, 5, 0, null, 0, 0, 0, 0, 1);
                }
                else if (key.ToString() == "Alpha3")
                {
                    UnityEngine.Debug.Log("Simulate right click button press");
                    HedgeHogDevice.doPfu(_activeMouseIndex, 5, 0, null, 0, 0, 0, 0, 2);
                }
                else if (key.ToString() == "Alpha4")
                {
                    UnityEngine.Debug.Log("Simulate right click button release");
                    HedgeHogDevice.doPfu(_activeMouseIndex, 5, 0, null, 0, 0, 0, 0, 3);
                }
            }

            if (InputKey._activeInputField == null)
                return;

            // A field that lost focus is dropped without taking the key, so a key pressed after
            // clicking away is not bound.
            if (!InputKey._activeInputField.isFocused)
            {
                InputKey._activeInputField.DeactivateInputField();
                InputKey._activeInputField = null;
                return;
            }

            // 순수 UI 마우스 버튼은 InputField 자체 클릭으로 발생한 이벤트는 무시한다.
            // InputField 외부를 클릭한 경우에는 방금 누른 마우스 버튼을 바인딩 값으로 저장한다.
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
            {
                // 마우스 버튼은 자신의 InputField 안에서 누른 경우 무시
                // Actual mouse clicks on this input field should be ignored (the underlying mouse event is handled by the mouse system)
                InputKey activeKeyBind = InputKey._activeInputField.GetComponent<InputKey>();
                if (activeKeyBind != null && activeKeyBind._ignoreMouseButtons)
                    return;

                // Ignore any mouse event that arrives on the same frame the input field gained focus.
                if (Time.frameCount == InputKey._activeInputFieldFocusedFrame)
                    return;
            }

            // The stored binding is the KeyCode name, e.g. "Mouse1" or "A", which onEndEdit
            // receives as the entered text.
            var keyName = key.ToString();

            InputKey._activeInputField.text = keyName;
            InputKey._activeInputField.onEndEdit?.Invoke(keyName);

            InputKey._activeInputField.DeactivateInputField();
            InputKey._activeInputField = null;

            // Clearing the selection keeps the UI from refocusing the field that just took the
            // key.
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// The tab's sibling index is its position in the container, which is also the index of its
        /// entry in _profiles.
        /// </summary>
        public void func_clickMouse(Toggle mouseTab)
        {
            if (mouseTab.isOn)
                func_clickMouse(mouseTab.transform.GetSiblingIndex());
        }

        /// <summary>
        /// MouseTab 을 선택하게 되면 발생되는 이벤트
        /// </summary>
        public void func_clickMouse(int index = 0)
        {
            // Set before the delayed event so listeners reading activeMouseIndex see the new
            // value.
            _activeMouseIndex = index;

            // 마우스탭이 전환되면 버튼 선택 상태를 초기화해준다.
            MouseFunctions.func_deselctButtonIfSelected();

            // Delay the event trigger to allow UI to update first
            StartCoroutine(TriggerMouseChangeEvent());
        }

        /// <summary>
        /// Reports the index current when the delay ends; two clicks within 0.1 s both report the
        /// second index.
        /// </summary>
        private IEnumerator TriggerMouseChangeEvent()
        {
            yield return new WaitForSeconds(0.1f); // Small delay to let UI render
            OnChangeMouse?.Invoke(_activeMouseIndex);
        }

        /// <summary>
        /// Raises the change event at once, with no UI delay, for the current mouse.
        /// </summary>
        public void func_reloadMouse()
        {
            OnChangeMouse?.Invoke(_activeMouseIndex);
        }

        /// <summary>
        /// Registered through logMessageReceivedThreaded, so it may run on any thread that logs.
        /// Error, Assert and Exception go to Error, Warning goes to Warn, and Log goes to Info.
        /// </summary>
        void LogMessageToFile(string logString, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    HedgehogLogger.Error("UNITY", logString);
                    break;

                case LogType.Warning:
                    HedgehogLogger.Warn("UNITY", logString);
                    break;

                case LogType.Log:
                    HedgehogLogger.Info("UNITY", logString);
                    break;
            }
        }

        /// <summary>
        /// Relative paths such as "test.flag" resolve against the process working directory.
        /// </summary>
        public static bool CheckFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Keeps the first _profiles.Count placed tabs and destroys the rest, going downward so
        /// remaining indices stay valid; for example, 4 children and 2 profiles destroy children 3
        /// and 2. DestroyImmediate lowers childCount at once.
        /// </summary>
        void Awake()
        {
            instance = this;

            // profiles 수만큼 초기 생성되므로, 초기 생성된 수를 제거
            for (int i = _mouseTabContainer.childCount - 1; i >= _profiles.Count; i--)
            {
                DestroyImmediate(_mouseTabContainer.GetChild(i).gameObject);
            }
        }

        void Start()
        {
            // Wrap every Start() call in try/catch so a single failure cannot crash the whole app.
            try { StartInternal(); } catch (System.Exception ex)
            {
                HedgehogLogger.Error("UNITY", "FATAL: Start() crashed: " + ex.GetType().Name + " - " + ex.Message);
                HedgehogLogger.Error("UNITY", "Stack trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each step after the DLL test has its own try, so a failure there is logged and the later
        /// steps still run. Profiles load before the mouse status because the status code shows and
        /// hides tab children 0 and 1.
        /// </summary>
        void StartInternal()
        {
            // 프로그램 시작 시 오래된 로그 파일 정리
            CleanupOldLogFiles();

            HedgehogLogger.Info("UNITY", "Application started");
            if (CheckFileExists("test.flag"))
            {
                HedgehogLogger.Info("UNITY", "Test mode enabled");
                _testMode = true; 
            }

            hedgehogDevice = new HedgeHogDevice();

            // DLL load test
            try
            {
                // The library passes the check only if it returns the request plus one; a mismatch
                // is logged, and startup continues.
                const int MAGIC_REQ = 1013;
                const int MAGIC_RESP = MAGIC_REQ + 1; // 1014
                int testResult = HedgeHogDevice.testLib(MAGIC_REQ);
                HedgehogLogger.Info("UNITY", $"DLL load test: testLib({MAGIC_REQ}) = {testResult}");
                if (testResult != MAGIC_RESP)
                {
                    HedgehogLogger.Error("UNITY", $"DLL test failed: expected {MAGIC_RESP}, got {testResult}");
                }
            }
            catch (Exception e)
            {
                HedgehogLogger.Error("UNITY", "DLL load failed: " + e.GetType().Name + " - " + e.Message);
            }

            try { func_updateSoftwareVersionTxt(); HedgehogLogger.Info("UNITY", "Software version updated"); } 
            catch (Exception e) { HedgehogLogger.Error("UNITY", "func_updateSoftwareVersionTxt failed: " + e.Message); }

            try { func_loadProfileFromJsonFile(); HedgehogLogger.Info("UNITY", "Profile loaded from JSON"); } 
            catch (Exception e) { HedgehogLogger.Error("UNITY", "func_loadProfileFromJsonFile failed: " + e.Message); }

            try { func_initMouseStatus(); HedgehogLogger.Info("UNITY", "Mouse status initialized"); } 
            catch (Exception e) { HedgehogLogger.Error("UNITY", "func_initMouseStatus failed: " + e.Message); }
            
            HedgehogLogger.Info("UNITY", "Start() completed successfully");
        }

        /// <summary>
        /// Deletes fixed log names from the working directory and rotates HedgehogGaming.log once
        /// it passes 10 MB; any failure is only logged as a warning.
        /// </summary>
        private void CleanupOldLogFiles()
        {
            try
            {
                // 현재 디렉토리에서 오래된 루트 로그 파일 삭제
                string[] oldFiles = { "driver.log", "pfu.log", "pfg.log", "unity.log" };
                foreach (string file in oldFiles)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                
                // HedgehogGaming.log 파일 크기 체크 (10MB 이상이면 백업 후 새로 생성)
                string logFile = "HedgehogGaming.log";
                if (File.Exists(logFile))
                {
                    var fileInfo = new System.IO.FileInfo(logFile);
                    if (fileInfo.Length > 10 * 1024 * 1024) // 10MB
                    {
                        // The timestamp pattern makes backup names sort in time order, so a
                        // descending name sort puts the newest first.
                        string backupFile = $"HedgehogGaming_{DateTime.Now:yyyyMMdd_HHmmss}.log";
                        File.Move(logFile, backupFile);
                        
                        // 5개 이상의 백업 파일이 있으면 오래된 것 삭제
                        var backupFiles = Directory.GetFiles(".", "HedgehogGaming_*.log")
                            .OrderByDescending(f => f)
                            .Skip(5);
                        foreach (string old in backupFiles)
                        {
                            File.Delete(old);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 로그 정리 실패는 무시
                UnityEngine.Debug.LogWarning("Failed to cleanup log files: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts the timer down each frame. When it runs out, it starts a background probe,
        /// applies the states probed so far, and restarts the interval, giving one poll about every
        /// 3 s.
        /// </summary>
        void Update()
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                return;
            }

            func_updateMouseStatusThread();
            func_updateMouseStatus();
            func_resetTimer();
        }

        /// <summary>
        /// Starting the timer delays the first poll by the full interval after the component is
        /// enabled.
        /// </summary>
        private void OnEnable()
        {
            InputController.OnKeyDown += event_onKeyDown;
            Application.logMessageReceivedThreaded += LogMessageToFile;

            func_startTimer();
        }

        /// <summary>
        /// Removes the same handlers added in OnEnable, so a disabled manager gets no key or log
        /// callbacks.
        /// </summary>
        private void OnDisable()
        {
            InputController.OnKeyDown -= event_onKeyDown;
            Application.logMessageReceivedThreaded -= LogMessageToFile;
        }
    }
}
