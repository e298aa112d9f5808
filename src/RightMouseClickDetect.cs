/*
 * Opens a dialog at the cursor when this object gets a right click inside _rightClickArea.
 * func_resetDialog moves the dialog back to where it stood at Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace EVVOTIA
{
    public class RightMouseClickDetect : MonoBehaviour, IPointerClickHandler
    {
        Vector3 _initDialogPos;
        public RectTransform _rightClickArea, _dialog;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                Vector3 mousePos = Input.mousePosition;
                // Check if mouse inside right click area.
                if (RectTransformUtility.RectangleContainsScreenPoint(_rightClickArea, mousePos))
                {
                    _dialog.gameObject.SetActive(true);
                    _dialog.position = mousePos;
                }
            }
        }

        private void Awake()
        {
            // Recorded before any click can move the dialog, so a reset returns it to its starting
            // position.
            _initDialogPos = _dialog.position;
        }

        public void func_resetDialog()
        {
            _dialog.position = _initDialogPos;
        }
    }
}
