/*
 * Keeps the profile dropdown in step with the active mouse's list of ProfileData and handles
 * creating, renaming, duplicating, deleting, backing up and importing profiles. The dropdown
 * options and Manager.activeMouseProfile.profiles are kept index for index, and
 * _activeProfileIndex selects into both. Each edit is saved through
 * Manager.instance.func_saveProfileToJsonFile and announced through static events. File import
 * accepts JSON in two layouts, copies each profile with a JsonUtility round trip, makes names
 * unique and fills missing sections with defaults. Results and errors appear in a dialog that is
 * found by name in the scene and cached; if it cannot be found, the edit-profile message label is
 * used instead.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using EVVOTIA.DataStructure;
using Crosstales.FB;
using Crosstales.Common.Util;

namespace EVVOTIA.Managers
{
    public class ProfileManager : MonoBehaviour
    {
        [Header("UI Controls")]
        public GameObject _ui_edit_profile;
        public GameObject _ui_mouse_functions;
        [Space(10)]

        public TextMeshProUGUI _txt_edit_profile_error_message;
        public TextMeshProUGUI _txt_create_profile_error_message;
        public TMP_InputField  _input_profile_name;
        public TMP_InputField  _input_new_profile_name;
        public TMP_Dropdown    _dropdown_profiles;

        [Header("Control Variables")]
        private int            _activeProfileIndex;

        /// <summary>
        /// These are static so listeners can subscribe without a reference to the manager.
        /// OnDeleteProfile receives the index before that profile is removed.
        /// </summary>
        public  static System.Action OnChangeProfile;
        public  static System.Action OnChangeProfileName;
        public  static System.Action OnCreateProfile;
        public  static System.Action<int> OnDeleteProfile;

        /// <summary>
        /// Set in Awake. Every static accessor below reads through it, so they need this component
        /// to have awoken first.
        /// </summary>
        public  static ProfileManager instance;

        // Event for creating new profile
        public UnityEvent EventOnCreateProfile;

        /// <summary>
        /// Cached by func_tryInitProfileFileDialog. It holds the dialog's parent when there is one,
        /// so the whole container can be switched on.
        /// </summary>
        private GameObject _ui_profileFileDialog;
        private DuloGames.UI.UIWindow _dlg_profileFileDialog;
        private TextMeshProUGUI _txt_profileFileDialogTitle;
        private TextMeshProUGUI _txt_profileFileDialogContent;
        private Button _but_profileFileDialogAction;
        private TextMeshProUGUI _txt_profileFileDialogAction;

        private const string PROFILE_ACTION_DIALOG_NAME = "dialog_profile_action";

        /// <summary>
        /// Counts dropdown options, not profiles; callers rely on the two counts being equal.
        /// </summary>
        public int _profileCount
        {
            get {
                return _dropdown_profiles.options.Count;
            }
        }

        /// <summary>
        /// Reads the profile at the shared index and returns null only when no mouse profile is
        /// active. The setter replaces the list slot at that index.
        /// </summary>
        public static ProfileData _activeProfile
        {
            get {
                if(Manager.activeMouseProfile == null) return null;
                return Manager.activeMouseProfile.profiles[instance._activeProfileIndex];
            }
            set {
                Manager.activeMouseProfile.profiles[instance._activeProfileIndex] = value;
            }
        }

        /// <summary>
        /// Checks the index against the dropdown count, so any index at or past it returns null.
        /// </summary>
        public string func_getProfileNameByIndex(int index)
        {
            if(index < _profileCount)
                return Manager.activeMouseProfile.profiles[index]._profile_name;
            return null;
        }

        public static bool func_isSameAsActiveIndex(int index)
        {
            return instance._activeProfileIndex == index;
        }

        public static int activeProfileIndex
        {
            get {
                return instance._activeProfileIndex;
            }
        }

        /// <summary>
        /// Appends _1, _2 and so on to the base name until a free name is found; with Macro and
        /// Macro_1 taken, Macro gives Macro_2. An empty name becomes Profile first. The set's
        /// comparer decides whether case matters, and the callers pass OrdinalIgnoreCase sets. A
        /// null set returns desiredName unchanged.
        /// </summary>
        private static string func_getUniqueProfileName(string desiredName, HashSet<string> existingNames)
        {
            if(existingNames == null)
                return desiredName;

            string baseName = string.IsNullOrEmpty(desiredName) ? "Profile" : desiredName;
            if(!existingNames.Contains(baseName))
                return baseName;

            int index = 1;
            while(true)
            {
                string candidate = string.Format("{0}_{1}", baseName, index);
                if(!existingNames.Contains(candidate))
                    return candidate;
                index++;
            }
        }

        /// <summary>
        /// Replaces only null sections, using the same defaults as the ProfileData constructor, and
        /// leaves present sections as they are. This lets later code read every section of an
        /// imported or fallback profile without null checks.
        /// </summary>
        private static void func_ensureProfileDefaults(ProfileData pd)
        {
            if(pd == null)
                return;

            if(pd._control_data == null)
            {
                pd._control_data = new ST_CONTROL_MODE_DATA
                {
                    mode = EN_CONTROL_MODE.EN_ANALOG_MODE,
                    dead_zone = 35,
                    freeform_center_joystick_mode = false,
                    polling_rate = 1000
                };
            }

            if(pd._key_data == null)
                pd._key_data = new List<ST_KEY_DATA>();

            if(pd._macro_data == null)
                pd._macro_data = new List<ST_MACRO_DATA>();

            if(pd._led_data == null)
            {
                pd._led_data = new ST_LED_DATA
                {
                    led_color = 0xffffff,
                    profile = EN_LED_PROFILE.EN_LED_STATIC
                };
            }

            if(pd._dpi_data == null)
            {
                pd._dpi_data = new ST_DPI_DATE
                {
                    dpi0 = 100,
                    dpi1 = 200,
                    dpi2 = 400,
                    dpi3 = 800,
                    dpi4 = 1600,
                    dpi5 = 3200,
                    freeform_dpi = 50,
                    dpi0_ison = true,
                    dpi1_ison = true,
                    dpi2_ison = true,
                    dpi3_ison = true,
                    dpi4_ison = true,
                    dpi5_ison = true
                };
            }
        }

        /// <summary>
        /// Logs a warning instead when no message label is assigned.
        /// </summary>
        private void func_showEditProfileMessage(string message)
        {
            if(_txt_edit_profile_error_message == null)
            {
                Debug.LogWarning(message);
                return;
            }

            _txt_edit_profile_error_message.text = message;
            _txt_edit_profile_error_message.gameObject.SetActive(true);
        }

        private void func_hideEditProfileMessage()
        {
            if(_txt_edit_profile_error_message != null)
                _txt_edit_profile_error_message.gameObject.SetActive(false);
        }

        /// <summary>
        /// FindObjectsOfTypeAll also returns inactive objects and assets. The scene validity check
        /// keeps only objects in a loaded scene, so a hidden dialog is still found while prefab
        /// assets are skipped. The first object with a matching name wins.
        /// </summary>
        private static GameObject func_findSceneGameObject(string objectName)
        {
            GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>();
            for(int i = 0; i < allObjects.Length; i++)
            {
                GameObject candidate = allObjects[i];
                if(candidate == null || !candidate.scene.IsValid() || candidate.name != objectName)
                    continue;

                return candidate;
            }

            return null;
        }

        /// <summary>
        /// Tries root.Find first, which accepts a slash path such as Header/txt_title. Only when
        /// nothing exists at that path does it search all descendants, inactive ones included, for
        /// an object with exactly that name. If the path hits an object without a TextMeshProUGUI,
        /// it returns null and does not search further.
        /// </summary>
        private static TextMeshProUGUI func_findTmpByPathOrName(Transform root, string pathOrName)
        {
            if(root == null || string.IsNullOrEmpty(pathOrName))
                return null;

            Transform direct = root.Find(pathOrName);
            if(direct != null)
                return direct.GetComponent<TextMeshProUGUI>();

            TextMeshProUGUI[] all = root.GetComponentsInChildren<TextMeshProUGUI>(true);
            for(int i = 0; i < all.Length; i++)
            {
                TextMeshProUGUI tmp = all[i];
                if(tmp == null)
                    continue;

                if(tmp.gameObject.name == pathOrName)
                    return tmp;
            }

            return null;
        }

        private static Button func_findActionButton(Transform root)
        {
            if(root == null)
                return null;

            // Known action button names from dialog_profile_action prefab.
            string[] preferredNames = { "but_action", "but_ok", "but_confirm", "but_delete_profile" };
            // root.Find looks only at the given path, so these names must sit directly under the
            // dialog root; the first one in list order that has a Button wins.
            for(int i = 0; i < preferredNames.Length; i++)
            {
                Transform t = root.Find(preferredNames[i]);
                if(t == null)
                    continue;

                Button b = t.GetComponent<Button>();
                if(b != null)
                    return b;
            }

            // Generic fallback: pick a non-close button.
            Button[] buttons = root.GetComponentsInChildren<Button>(true);
            for(int i = 0; i < buttons.Length; i++)
            {
                Button b = buttons[i];
                if(b == null || b.gameObject == null)
                    continue;

                // The name is lowercased so Close, CLOSE and close are all skipped. The first
                // remaining button in hierarchy order is used.
                string lower = b.gameObject.name.ToLowerInvariant();
                if(lower.Contains("close") || lower.Contains("exit"))
                    continue;

                return b;
            }

            return null;
        }

        /// <summary>
        /// Returns true at once when all five references are cached. Otherwise it looks the dialog
        /// up by name and resolves the title, content, action button and button label. A later call
        /// retries whenever any of them is still missing, reusing whatever was found.
        /// </summary>
        private bool func_tryInitProfileFileDialog()
        {
            if(_dlg_profileFileDialog != null && _txt_profileFileDialogTitle != null && _txt_profileFileDialogContent != null && _but_profileFileDialogAction != null && _txt_profileFileDialogAction != null)
                return true;

            GameObject uiProfileFileDialog = func_findSceneGameObject(PROFILE_ACTION_DIALOG_NAME);
            if(uiProfileFileDialog == null)
                return false;

            DuloGames.UI.UIWindow dlgProfileFileDialog = uiProfileFileDialog.GetComponent<DuloGames.UI.UIWindow>();
            if(dlgProfileFileDialog == null)
                return false;

            _dlg_profileFileDialog = dlgProfileFileDialog;
            _ui_profileFileDialog = uiProfileFileDialog.transform.parent != null
                ? uiProfileFileDialog.transform.parent.gameObject
                : uiProfileFileDialog;

            // The title may sit under a Header child or directly under the root.
            _txt_profileFileDialogTitle = func_findTmpByPathOrName(uiProfileFileDialog.transform, "Header/txt_title")
                ?? func_findTmpByPathOrName(uiProfileFileDialog.transform, "txt_title");
            _txt_profileFileDialogContent = func_findTmpByPathOrName(uiProfileFileDialog.transform, "txt_content");
            _but_profileFileDialogAction = func_findActionButton(uiProfileFileDialog.transform);
            _txt_profileFileDialogAction = _but_profileFileDialogAction != null
                ? _but_profileFileDialogAction.GetComponentInChildren<TextMeshProUGUI>(true)
                : null;

            return _txt_profileFileDialogTitle != null && _txt_profileFileDialogContent != null && _but_profileFileDialogAction != null && _txt_profileFileDialogAction != null;
        }

        /// <summary>
        /// When the dialog cannot be set up, only message is shown, in the edit-profile label, and
        /// onAction never runs.
        /// </summary>
        private void func_showProfileFileDialog(string title, string message, string actionText, System.Action onAction = null)
        {
            func_hideEditProfileMessage();
            if(!func_tryInitProfileFileDialog())
            {
                func_showEditProfileMessage(message);
                return;
            }

            _txt_profileFileDialogTitle.text = title ?? string.Empty;
            _txt_profileFileDialogContent.text = message ?? string.Empty;
            _txt_profileFileDialogAction.text = actionText ?? "OK";

            // Removes listeners left by earlier calls so a click runs only this call's action.
            _but_profileFileDialogAction.onClick.RemoveAllListeners();
            _but_profileFileDialogAction.onClick.AddListener(() =>
            {
                try
                {
                    // An exception thrown by the action is logged, and the dialog is hidden
                    // afterwards either way.
                    onAction?.Invoke();
                }
                catch(System.Exception ex)
                {
                    Debug.LogWarning("Profile file dialog action failed: " + ex.Message);
                }

                if(_dlg_profileFileDialog != null)
                    _dlg_profileFileDialog.Hide(true);
            });

            if(_ui_profileFileDialog != null)
                _ui_profileFileDialog.SetActive(true);
            if(_dlg_profileFileDialog != null && _dlg_profileFileDialog.gameObject != null)
                _dlg_profileFileDialog.gameObject.SetActive(true);
            _dlg_profileFileDialog.Show(true);
        }

        /// <summary>
        /// Opens Windows Explorer with the file selected. The absolute path is quoted after /select
        /// so that paths with spaces stay whole. Blank paths are ignored, and a failure to start
        /// the process is only logged.
        /// </summary>
        private static void func_showFileInExplorer(string path)
        {
            if(string.IsNullOrWhiteSpace(path))
                return;

            try
            {
                string fullPath = System.IO.Path.GetFullPath(path);
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", "/select,\"" + fullPath + "\"") { UseShellExecute = true });
            }
            catch(System.Exception ex)
            {
                Debug.LogWarning("Failed to open explorer: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true with the parsed list, or false with a user-facing message in error. It
        /// tries two JSON layouts in turn and swallows parse exceptions from the first so the
        /// second still runs.
        /// </summary>
        private static bool func_tryReadProfilesFromFile(string path, out List<ProfileData> profiles, out string error)
        {
            profiles = null;
            error = null;

            if(string.IsNullOrEmpty(path))
            {
                error = "No file selected.";
                return false;
            }

            if(!System.IO.File.Exists(path))
            {
                error = "File not found.";
                return false;
            }

            string json;
            try
            {
                json = System.IO.File.ReadAllText(path);
            }
            catch(System.Exception ex)
            {
                error = "Failed to read file: " + ex.Message;
                return false;
            }

            if(string.IsNullOrWhiteSpace(json))
            {
                error = "Selected file is empty.";
                return false;
            }

            // Preferred format: MouseProfile JSON.
            try
            {
                MouseProfile mouse = JsonUtility.FromJson<MouseProfile>(json);
                // A parse is accepted only if it yields a profiles list and either a name or at
                // least one profile, so JSON of another shape is not taken as an empty
                // MouseProfile.
                if(mouse != null && mouse.profiles != null && (!string.IsNullOrEmpty(mouse.name) || mouse.profiles.Count > 0))
                {
                    profiles = mouse.profiles;
                    return true;
                }
            }
            catch
            {
            }

            // Fallback: TestData with a testData list.
            try
            {
                // The second layout is a TestData object whose testData list holds several mice.
                TestData wrapper = JsonUtility.FromJson<TestData>(json);
                if(wrapper != null && wrapper.testData != null && wrapper.testData.Count > 0)
                {
                    int activeType = Manager.activeMouseProfile != null ? Manager.activeMouseProfile.type : -1;
                    MouseProfile matched = null;

                    // Picks the entry whose type equals the active mouse's type; with entries of
                    // type 0 and 1 and active type 1, it takes the second. With no match, a
                    // single-entry list is used anyway, and several non-matching entries fail.
                    if(activeType >= 0)
                    {
                        for(int i = 0; i < wrapper.testData.Count; i++)
                        {
                            MouseProfile item = wrapper.testData[i];
                            if(item != null && item.type == activeType)
                            {
                                matched = item;
                                break;
                            }
                        }
                    }

                    if(matched == null && wrapper.testData.Count == 1)
                        matched = wrapper.testData[0];

                    if(matched != null && matched.profiles != null)
                    {
                        profiles = matched.profiles;
                        return true;
                    }
                }
            }
            catch
            {
            }

            error = "Invalid profile file format.";
            return false;
        }

        /// <summary>
        /// Writes the whole active MouseProfile as pretty-printed JSON. That is the first layout
        /// func_tryReadProfilesFromFile accepts, so a backup can be imported again.
        /// </summary>
        public void func_saveBackupOfAllProfiles()
        {
            if(Manager.activeMouseProfile == null)
                return;

            func_hideEditProfileMessage();
            string mouseName = (Manager.activeMouseProfile.type == 0) ? "Left" : "Right";
            // Example file name: LanriLio_Left_profiles_20240101_093000.json. Type 0 is Left and
            // every other type is Right.
            string defaultFileName = string.Format("LanriLio_{0}_profiles_{1:yyyyMMdd_HHmmss}.json", mouseName, System.DateTime.Now);
            string path = Singleton<FileBrowser>.Instance.SaveFile("Save Profiles Backup", "", defaultFileName, new string[] { "json" });
            // An empty path, or the string disabled, returned by the file browser counts as a
            // cancel.
            if(string.IsNullOrEmpty(path) || path == "disabled")
                return;

            // Appends .json unless the path already ends with it in any case.
            if(!path.EndsWith(".json", System.StringComparison.OrdinalIgnoreCase))
                path = path + ".json";

            try
            {
                string json = JsonUtility.ToJson(Manager.activeMouseProfile, true);
                System.IO.File.WriteAllText(path, json);
                int profileCount = Manager.activeMouseProfile.profiles != null ? Manager.activeMouseProfile.profiles.Count : 0;
                string infoText = (profileCount == 1)
                    ? "Backed up 1 profile:\n"
                    : string.Format("Backed up {0} profiles", profileCount);
                // The lambda captures the final path, so OPEN FILE selects the file just written.
                func_showProfileFileDialog("PROFILES BACKUP", infoText, "OPEN FILE", () => func_showFileInExplorer(path));
            }
            catch(System.Exception ex)
            {
                func_showProfileFileDialog("ERROR", "Error saving backup: " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Appends the file's profiles after the existing ones up to MAX_PROFILE_COUNT, renaming
        /// clashes and adding one dropdown option per profile. It then saves and makes the first
        /// profile active.
        /// </summary>
        public void func_addProfilesFromFile()
        {
            if(Manager.activeMouseProfile == null)
                return;

            func_hideEditProfileMessage();
            string path = Singleton<FileBrowser>.Instance.OpenSingleFile("Add Profiles From File", "", "", new string[] { "json" });
            if(string.IsNullOrEmpty(path) || path == "disabled")
                return;

            List<ProfileData> fileProfiles;
            string error;
            if(!func_tryReadProfilesFromFile(path, out fileProfiles, out error))
            {
                func_showProfileFileDialog("ERROR", error, "OK");
                return;
            }

            if(fileProfiles == null || fileProfiles.Count == 0)
            {
                func_showProfileFileDialog("ERROR", "No profiles found in file.", "OK");
                return;
            }

            MouseProfile mouse = Manager.activeMouseProfile;
            if(mouse.profiles == null)
                mouse.profiles = new List<ProfileData>();

            // If the limit leaves room for two profiles and the file holds five, only the first
            // two non-null profiles are added.
            int remainingCapacity = HedgeHogConst.MAX_PROFILE_COUNT - mouse.profiles.Count;
            if(remainingCapacity <= 0)
            {
                func_showProfileFileDialog("ERROR", "Error: You can't create more than 12 profiles.", "OK");
                return;
            }

            // Seeded with the current names so imports never repeat an existing name, ignoring
            // case. Each accepted name is added too, so later imports in the same file cannot take
            // it.
            HashSet<string> usedNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            for(int i = 0; i < mouse.profiles.Count; i++)
            {
                ProfileData existing = mouse.profiles[i];
                if(existing == null || string.IsNullOrEmpty(existing._profile_name))
                    continue;

                usedNames.Add(existing._profile_name);
            }

            int addedCount = 0;
            for(int i = 0; i < fileProfiles.Count && remainingCapacity > 0; i++)
            {
                ProfileData source = fileProfiles[i];
                if(source == null)
                    continue;

                // The JSON round trip makes a separate copy, so the stored profile shares no
                // objects with the parsed file data.
                ProfileData cloned = JsonUtility.FromJson<ProfileData>(JsonUtility.ToJson(source));
                if(cloned == null)
                    continue;

                // Unnamed profiles are numbered from the current count before the uniqueness
                // check; with 3 profiles, the next one becomes Profile 4.
                if(string.IsNullOrEmpty(cloned._profile_name))
                    cloned._profile_name = string.Format("Profile {0}", mouse.profiles.Count + 1);

                cloned._profile_name = func_getUniqueProfileName(cloned._profile_name, usedNames);
                usedNames.Add(cloned._profile_name);
                func_ensureProfileDefaults(cloned);

                // The dropdown option is added before the profile, so if the dropdown is full the
                // loop stops with both lists still the same length.
                if(!func_createNewProfileWithoutData(cloned._profile_name))
                    break;

                mouse.profiles.Add(cloned);
                addedCount++;
                remainingCapacity--;
            }

            if(addedCount == 0)
            {
                func_showProfileFileDialog("INFO", "No profiles were added.", "OK");
                return;
            }

            Manager.instance.func_saveProfileToJsonFile();
            // The caption is set by hand next to value, and the active index is reset to the first
            // profile.
            _dropdown_profiles.value = 0;
            _dropdown_profiles.captionText.text = _dropdown_profiles.options[0].text;
            event_onChangeProfile(0);
            func_showProfileFileDialog("PROFILES ADDED", (addedCount == 1) ? "Added 1 profile." : string.Format("Added {0} profiles.", addedCount), "OK");
        }

        /// <summary>
        /// Discards every profile of the active mouse, loads the file's profiles up to
        /// MAX_PROFILE_COUNT and rebuilds the dropdown alongside them.
        /// </summary>
        public void func_replaceProfilesFromFile()
        {
            if(Manager.activeMouseProfile == null)
                return;

            func_hideEditProfileMessage();
            string path = Singleton<FileBrowser>.Instance.OpenSingleFile("Replace Profiles From File", "", "", new string[] { "json" });
            if(string.IsNullOrEmpty(path) || path == "disabled")
                return;

            List<ProfileData> fileProfiles;
            string error;
            if(!func_tryReadProfilesFromFile(path, out fileProfiles, out error))
            {
                func_showProfileFileDialog("ERROR", error, "OK");
                return;
            }

            // A null list counts as empty, which leads to the single fallback profile below.
            if(fileProfiles == null)
                fileProfiles = new List<ProfileData>();

            MouseProfile mouse = Manager.activeMouseProfile;
            if(mouse.profiles == null)
                mouse.profiles = new List<ProfileData>();

            int oldProfileCount = mouse.profiles.Count;
            mouse.profiles.Clear();
            _dropdown_profiles.options.Clear();

            // Starts empty because the old profiles are gone, so names only need to be unique
            // among the imported ones.
            HashSet<string> usedNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            int replacedCount = 0;
            for(int i = 0; i < fileProfiles.Count && replacedCount < HedgeHogConst.MAX_PROFILE_COUNT; i++)
            {
                ProfileData source = fileProfiles[i];
                if(source == null)
                    continue;

                ProfileData cloned = JsonUtility.FromJson<ProfileData>(JsonUtility.ToJson(source));
                if(cloned == null)
                    continue;

                // Numbered by position among the accepted profiles; the third accepted profile
                // becomes Profile 3 if it has no name.
                if(string.IsNullOrEmpty(cloned._profile_name))
                    cloned._profile_name = string.Format("Profile {0}", replacedCount + 1);

                cloned._profile_name = func_getUniqueProfileName(cloned._profile_name, usedNames);
                usedNames.Add(cloned._profile_name);
                func_ensureProfileDefaults(cloned);

                mouse.profiles.Add(cloned);
                _dropdown_profiles.options.Add(new TMP_Dropdown.OptionData(cloned._profile_name));
                replacedCount++;
            }

            // Guarantees at least one profile, so options[0] and active index 0, used right after,
            // stay valid.
            if(mouse.profiles.Count == 0)
            {
                ProfileData fallback = new ProfileData();
                fallback._profile_name = "Profile 1";
                func_ensureProfileDefaults(fallback);
                mouse.profiles.Add(fallback);
                _dropdown_profiles.options.Add(new TMP_Dropdown.OptionData(fallback._profile_name));
            }

            _dropdown_profiles.value = 0;
            _dropdown_profiles.captionText.text = _dropdown_profiles.options[0].text;
            event_onChangeProfile(0);
            Manager.instance.func_saveProfileToJsonFile();

            // oldProfileCount was taken before clearing, so the message reports both what was
            // removed and what now exists, counting the fallback profile.
            int newProfileCount = mouse.profiles != null ? mouse.profiles.Count : 0;
            string replaceMessage = string.Format("Deleted {0} profiles.\nAdded {1} profiles.", oldProfileCount, newProfileCount);
            func_showProfileFileDialog("PROFILES REPLACED", replaceMessage, "OK");
        }

        /// <summary>
        /// Adds only a dropdown option, not a ProfileData, so the caller must add the matching
        /// profile at the same index. Once the dropdown holds MAX_PROFILE_COUNT options, it returns
        /// false and changes nothing. An empty name becomes Profile N, where N is one past the
        /// current count.
        /// </summary>
        public bool func_createNewProfileWithoutData(string profileName)
        {
            if(_dropdown_profiles.options.Count >= HedgeHogConst.MAX_PROFILE_COUNT)
                return false;

            if(string.IsNullOrEmpty(profileName))
                profileName = string.Format("Profile {0}", _profileCount + 1);

            _dropdown_profiles.options.Add(new TMP_Dropdown.OptionData(profileName));
            return true;
        }

        /// <summary>
        /// Checks the limit and the name, then adds the option and a default ProfileData at the end
        /// of both lists and saves. It then makes the new profile active and raises both the static
        /// creation event and the one wired in the inspector.
        /// </summary>
        public void func_createNewProfile()
        {
            if(_profileCount >= HedgeHogConst.MAX_PROFILE_COUNT)
            {
                _txt_create_profile_error_message.text = "Error : You can't create more than 12 profiles.";
                _txt_create_profile_error_message.gameObject.SetActive(true);
                return;
            }

            string profileName = _input_new_profile_name.text;

            if(string.IsNullOrEmpty(profileName))
            {
                _txt_create_profile_error_message.text = "Error : Profile name cannot be empty.";
                _txt_create_profile_error_message.gameObject.SetActive(true);
                return;
            }

            _dropdown_profiles.options.Add(new TMP_Dropdown.OptionData(profileName));

            MouseProfile mouse = Manager.activeMouseProfile;
            ProfileData pd = new ProfileData();
            pd._profile_name = profileName;
            mouse.profiles.Add(pd);
            Manager.instance.func_saveProfileToJsonFile();
            
            // Switch to newly created profile
            int newIndex = mouse.profiles.Count - 1;
            UnityEngine.Debug.Log(string.Format("func_createNewProfile: Switching to profile index {0}", newIndex));
            // Points the dropdown at the new last index so that it and _activeProfileIndex select
            // the same profile.
            _dropdown_profiles.value = newIndex;
            event_onChangeProfile(newIndex);
            
            OnCreateProfile?.Invoke();
            EventOnCreateProfile?.Invoke();
        }

        /// <summary>
        /// Renames the option at the dropdown's current value and the profile at
        /// _activeProfileIndex, so it relies on those being the same index, then saves.
        /// </summary>
        public void func_saveProfile()
        {
            string profileName = _input_profile_name.text;

            if(string.IsNullOrEmpty(profileName))
            {
                _txt_edit_profile_error_message.text = "Error : Profile name cannot be empty.";
                _txt_edit_profile_error_message.gameObject.SetActive(true);
                return;
            }

            _dropdown_profiles.captionText.text = profileName;
            _dropdown_profiles.options[_dropdown_profiles.value].text = profileName;
            _activeProfile._profile_name = profileName;
            Manager.instance.func_saveProfileToJsonFile();

            OnChangeProfileName?.Invoke();
        }

        /// <summary>
        /// Deep-copies the active profile through a JSON round trip and appends it with _2 added to
        /// its name; the active profile stays selected. Nothing is added when the dropdown is full.
        /// </summary>
        public void func_duplicateProfile()
        {
            ProfileData pd = JsonUtility.FromJson<ProfileData>(JsonUtility.ToJson(_activeProfile));
            pd._profile_name += "_2";
            if(!func_createNewProfileWithoutData(pd._profile_name))
                return;
            Manager.activeMouseProfile.profiles.Add(pd);
            Manager.instance.func_saveProfileToJsonFile();
            OnCreateProfile?.Invoke();
        }

        /// <summary>
        /// Order matters here. Listeners get the index before removal, then the profile and its
        /// dropdown option are removed at the same index so both lists stay aligned, and profile 0
        /// becomes active before saving.
        /// </summary>
        public void func_deleteActiveProfile()
        {
            OnDeleteProfile?.Invoke(_activeProfileIndex);
            Manager.activeMouseProfile.profiles.RemoveAt(_activeProfileIndex);
            func_deleteProfile(_activeProfileIndex);
            _dropdown_profiles.captionText.text = _dropdown_profiles.options[0].text;
            event_onChangeProfile(0);
            Manager.instance.func_saveProfileToJsonFile();
        }

        /// <summary>
        /// Removes the option of profile idx, so the remaining options keep naming their profiles.
        /// </summary>
        public void func_deleteProfile(int idx)
        {
            _dropdown_profiles.options.RemoveAt(idx);
            // Resetting value to 0 keeps it inside the shortened option list.
            _dropdown_profiles.value = 0;
        }

        /// <summary>
        /// Rebuilds the dropdown for the newly active mouse: it renames the entries both lists
        /// share, removes or adds the difference, then selects profile 0. Going from 5 options to 3
        /// renames 0 to 2 and deletes 4, then 3. Going from 3 to 5 renames 0 to 2 and adds 3 and 4,
        /// unless the profile limit blocks the adds.
        /// </summary>
        public void event_onChangeMouse(int mouseIndex = 0)
        {
            var mouseProfile = Manager.activeMouseProfile;
            
            int newProfileCount = mouseProfile.profiles.Count;
            int oldProfileCount = _profileCount;
            
            // Update existing profiles in dropdown
            if(newProfileCount < oldProfileCount)
            {
                for (int i = 0; i < newProfileCount; i++)
                {
                    _dropdown_profiles.options[i].text = mouseProfile.profiles[i]._profile_name;
                }
                // Remove extra entries
                for (int i = oldProfileCount - 1; i >= newProfileCount; i--)
                {
                    // Deleting from the end keeps the lower indices valid while the list shrinks.
                    func_deleteProfile(i);
                }
            }
            else
            {
                for (int i = 0; i < oldProfileCount; i++)
                {
                    _dropdown_profiles.options[i].text = mouseProfile.profiles[i]._profile_name;
                }
                // Add new entries
                for (int i = oldProfileCount; i < newProfileCount; i++)
                {
                    func_createNewProfileWithoutData(mouseProfile.profiles[i]._profile_name);
                }
            }
            
            // Reset to first profile visually
            _dropdown_profiles.value = 0;
            _dropdown_profiles.captionText.text = _dropdown_profiles.options[0].text;
            
            // Trigger profile change event
            event_onChangeProfile(0);
        }

        /// <summary>
        /// Only records the index and notifies listeners; callers update the dropdown themselves.
        /// </summary>
        public void event_onChangeProfile(int profileIndex)
        {
            _activeProfileIndex = profileIndex;

            OnChangeProfile?.Invoke();
        }

        /// <summary>
        /// Shows exactly one of the two panels: the edit panel or the mouse-functions panel.
        /// </summary>
        public void event_onChangeUI(bool isEditProfile)
        {
            _ui_edit_profile.SetActive(isEditProfile);
            _ui_mouse_functions.SetActive(!isEditProfile);
        }

        #region Unity Functions
        /// <summary>
        /// The handler is added while enabled and removed in OnDisable, so repeated enable cycles
        /// do not stack it.
        /// </summary>
        private void OnEnable()
        {
            Manager.OnChangeMouse += event_onChangeMouse;
        }

        private void OnDisable()
        {
            Manager.OnChangeMouse -= event_onChangeMouse;
        }

        /// <summary>
        /// Registers the singleton early, before other components' Start methods and event
        /// callbacks use the static accessors.
        /// </summary>
        void Awake()
        {
            instance = this;
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        #endregion
    }
}
