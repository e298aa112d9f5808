/*
 * Drives the profile editing panel. On each enable and each active-profile change it shows the
 * edit panel, hides the create panel, fills the name field with the active profile's name, sets
 * button visibility from the profile count, lays out the top bar's file actions and plays the show
 * effect. Creating or deleting a profile re-evaluates only the buttons. Three public handlers pass
 * import, replace and backup requests to the ProfileManager instance when one exists.
 */
using EVVOTIA.DataStructure;
using EVVOTIA.Managers;
using EVVOTIA.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EVVOTIA.Controllers
{
    public class EditProfile : MonoBehaviour
    {
        [Header("UI Controls")]
        public GameObject _but_deleteProfile;

        public GameObject _but_createProfile;
        public GameObject _but_duplicateProfile;
        
        [Space(10)]
        public AnimateObjects _panel_edit_profile;
        public TMP_InputField _input_edit_profile_name;
        [Space(10)]
        public AnimateObjects _panel_create_profile;
        public TMP_InputField _input_create_profile_name;


        private void event_refresh_ui() 
        {
            func_updateButtons();

            _panel_edit_profile.gameObject.SetActive(true);
            _panel_create_profile.gameObject.SetActive(false);
            _input_edit_profile_name.text = ProfileManager._activeProfile._profile_name;
            func_layoutTopBarProfileActions();

            _panel_edit_profile.func_showEffect();
        }

        /// <summary>
        /// The int parameter lets the method group bind to a delegate that takes an int, and the
        /// argument is ignored. The inner call resolves to the parameterless overload, because C#
        /// prefers a candidate with no omitted optional arguments, so it does not recurse.
        /// </summary>
        private void func_updateButtons(int unused = 0) => func_updateButtons();
        
        /// <summary>
        /// Delete shows only while the count exceeds MIN_PROFILE_COUNT; create and duplicate show
        /// only while it is below MAX_PROFILE_COUNT.
        /// </summary>
        private void func_updateButtons() {
            int profiles = Manager.activeMouseProfile.profiles.Count;
            _but_deleteProfile.SetActive(profiles > HedgeHogConst.MIN_PROFILE_COUNT);
            _but_createProfile.SetActive(profiles < HedgeHogConst.MAX_PROFILE_COUNT);
            _but_duplicateProfile.SetActive(profiles < HedgeHogConst.MAX_PROFILE_COUNT);
        }

        public void event_onAddProfilesFromFile()
        {
            // Without a ProfileManager instance the click does nothing.
            if (ProfileManager.instance != null)
            {
                ProfileManager.instance.func_addProfilesFromFile();
            }
        }

        public void event_onReplaceProfilesWithFile()
        {
            if (ProfileManager.instance != null)
            {
                ProfileManager.instance.func_replaceProfilesFromFile();
            }
        }

        public void event_onSaveBackupOfAllProfiles()
        {
            if (ProfileManager.instance != null)
            {
                ProfileManager.instance.func_saveBackupOfAllProfiles();
            }
        }

        /// <summary>
        /// Returns unchanged if the top bar or any of the three action buttons is missing; the
        /// delete button only supplies height and row position.
        /// </summary>
        private void func_layoutTopBarProfileActions()
        {
            Transform topBar = transform.Find("top_bar");
            if (topBar == null)
            {
                return;
            }

            RectTransform backup = topBar.Find("but_add_profiles_from_file") as RectTransform;
            RectTransform replace = topBar.Find("but_replace_profiles_with_file") as RectTransform;
            RectTransform save = topBar.Find("but_save_backup_of_all_profiles") as RectTransform;
            if (backup == null || replace == null || save == null)
            {
                return;
            }

            RectTransform deleteProfile = topBar.Find("but_delete_profile") as RectTransform;
            // Height comes from the delete button, else from the add-from-file button, with 200×60
            // used when that size is not positive; the width is then fixed at 200 in every case.
            Vector2 buttonSize = deleteProfile != null ? deleteProfile.sizeDelta : backup.sizeDelta;
            if (buttonSize.x <= 0f || buttonSize.y <= 0f)
            {
                buttonSize = new Vector2(200f, 60f);
            }
            buttonSize.x = 200f;
            float rowY = deleteProfile != null ? deleteProfile.anchoredPosition.y : -10f;

            RectTransform titleLabel = GetOrCreateProfileActionsLabel(topBar, buttonSize);

            // Offsets are right edges measured from the bar's right edge, each 5 units left of the
            // previous item. Save at −15 spans −215 to −15, replace sits at −220, add-from-file at
            // −425, and the label's right edge at −635, 10 units past the −625 button edge.
            float savePos = -15f;
            float replacePos = savePos - (buttonSize.x + 5f);
            float backupPos = replacePos - (buttonSize.x + 5f);
            float labelPos = backupPos - buttonSize.x - 10f;

            ConfigureTopBarRightItem(save, buttonSize, savePos, rowY);
            ConfigureTopBarRightItem(replace, buttonSize, replacePos, rowY);
            ConfigureTopBarRightItem(backup, buttonSize, backupPos, rowY);
            if (titleLabel != null)
            {
                Vector2 labelSize = new Vector2(titleLabel.sizeDelta.x > 0f ? titleLabel.sizeDelta.x : 260f, buttonSize.y);
                ConfigureTopBarRightItem(titleLabel, labelSize, labelPos, rowY);
            }

            RectTransform topBarRt = topBar as RectTransform;
            if (topBarRt != null)
            {
                // Rebuilds now so the new sizes and positions apply this frame instead of at the
                // next layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(topBarRt);
            }
        }

        /// <summary>
        /// Reuses an existing child with this name, so repeated refreshes do not add duplicate
        /// labels.
        /// </summary>
        private static RectTransform GetOrCreateProfileActionsLabel(Transform topBar, Vector2 buttonSize)
        {
            Transform existing = topBar.Find("txt_profiles_action_label");
            GameObject labelObject;
            if (existing != null)
            {
                labelObject = existing.gameObject;
            }
            else
            {
                labelObject = new GameObject("txt_profiles_action_label");
                labelObject.transform.SetParent(topBar, false);
                labelObject.AddComponent<RectTransform>();
                labelObject.AddComponent<CanvasRenderer>();
                labelObject.AddComponent<TextMeshProUGUI>();
            }

            labelObject.layer = topBar.gameObject.layer;
            RectTransform rt = labelObject.GetComponent<RectTransform>();
            if (rt == null)
            {
                rt = labelObject.AddComponent<RectTransform>();
            }
            rt.sizeDelta = new Vector2(260f, buttonSize.y);

            LayoutElement le = labelObject.GetComponent<LayoutElement>();
            if (le == null)
            {
                le = labelObject.AddComponent<LayoutElement>();
            }
            // ignoreLayout keeps any layout group on the bar from moving the label away from its
            // manual position.
            le.ignoreLayout = true;

            TextMeshProUGUI tmp = labelObject.GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                // Font, material and colour follow the delete button's title, else the first
                // TextMeshProUGUI under the bar, including inactive ones.
                TextMeshProUGUI template = topBar.Find("but_delete_profile/txt_title")?.GetComponent<TextMeshProUGUI>();
                if (template == null)
                {
                    template = topBar.GetComponentInChildren<TextMeshProUGUI>(true);
                }
                if (template != null)
                {
                    tmp.font = template.font;
                    tmp.fontSharedMaterial = template.fontSharedMaterial;
                    tmp.color = template.color;
                }

                tmp.raycastTarget = false;
                tmp.text = "Mouse Profiles Action:";
                tmp.enableWordWrapping = false;
                tmp.enableAutoSizing = false;
                tmp.fontSize = 28f;
                tmp.fontStyle = FontStyles.Bold;
                tmp.alignment = TextAlignmentOptions.MidlineRight;
            }

            return rt;
        }

        /// <summary>
        /// With anchors and pivot at the top-right corner, anchoredPosition is the offset of the
        /// item's top-right corner from the bar's; negative x moves it left and negative y moves it
        /// down.
        /// </summary>
        private static void ConfigureTopBarRightItem(RectTransform rt, Vector2 size, float x, float y)
        {
            if (rt == null)
            {
                return;
            }

            LayoutElement le = rt.GetComponent<LayoutElement>();
            if (le == null)
            {
                le = rt.gameObject.AddComponent<LayoutElement>();
            }
            le.ignoreLayout = true;

            rt.anchorMin = new Vector2(1f, 1f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(1f, 1f);
            rt.sizeDelta = size;
            rt.anchoredPosition = new Vector2(x, y);
        }


        /// <summary>
        /// Refreshes once immediately, because the events fire only on later changes.
        /// </summary>
        void OnEnable()
        {
            event_refresh_ui();

            ProfileManager.OnChangeProfile += event_refresh_ui;
            ProfileManager.OnCreateProfile += func_updateButtons;
            ProfileManager.OnDeleteProfile += func_updateButtons;
        }

        void OnDisable()
        {

            // Each removal matches an addition in OnEnable; without it, a disabled panel would
            // still be in the event lists and would keep refreshing.
            ProfileManager.OnChangeProfile -= event_refresh_ui;
            ProfileManager.OnCreateProfile -= func_updateButtons;
            ProfileManager.OnDeleteProfile -= func_updateButtons;
        }

        void Start()
        {
            
        }

        void Update()
        {
            
        }
    }

}
