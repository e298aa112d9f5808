/*
 * Writes the _alpha slider into the assigned material's _Alpha parameter every frame, in edit mode
 * as well as play mode.
 */
using UnityEngine;

namespace EVVOTIA
{
    [ExecuteInEditMode]
    public class MouseProfileControl : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float _alpha = 1f;
        public Material _mouseMaterial;

        void Start()
        {

        }

        void Update()
        {
            if (_mouseMaterial== null)
            {
                return;
            }
            _mouseMaterial.SetFloat("_Alpha", _alpha);
        }
    }

}
