/*
 * Shows one of two sprites on its Image depending on the active mouse profile: type 0 uses index
 * 0, and any other type uses index 1. It updates on enable and on every Manager.OnChangeMouse
 * while enabled. Either sprite can be replaced at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using EVVOTIA.Managers;

namespace EVVOTIA.UI
{
    [RequireComponent(typeof(Image))]
    public class SwitchUI : MonoBehaviour
    {
        Image _image;
        RectTransform _rt;
        public Sprite[] _sprites;
        public float[] _scale;

        private void event_onChangeMouse(int unused=0)
        {
            int index = Manager.activeMouseProfile.type == 0 ? 0 : 1;
            _image.sprite = _sprites[index];

            // Only the X scale keeps its sign, so a negative entry mirrors the image horizontally;
            // for example, -1.2 gives (-1.2, 1.2, 1.2).
            float s = Mathf.Abs(_scale[index]);
            _rt.localScale = new Vector3(_scale[index], s, s);
        }

        public void func_changeFirstSprite(Sprite sp)
        {
            _sprites[0] = sp;
            // Shown at once for type 0, the only type that uses index 0.
            if (Manager.activeMouseProfile.type == 0)
            {
                _image.sprite = sp;
            }
        }
        public void func_changeSecondSprite(Sprite sp)
        {
            _sprites[1] = sp;
            // Shown at once for every type other than 0, which all use index 1.
            if (Manager.activeMouseProfile.type != 0)
            {
                _image.sprite = sp;
            }
        }

        private void Awake()
        {
            _image = GetComponent<Image>();
            // Both components are looked up before OnEnable first uses them.
            _rt = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            event_onChangeMouse();
            Manager.OnChangeMouse += event_onChangeMouse;
        }

        private void OnDisable()
        {
            Manager.OnChangeMouse -= event_onChangeMouse;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
