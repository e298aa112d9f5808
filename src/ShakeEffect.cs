/*
 * Jitters the object's local position at random within plus or minus _shakeAmountX and
 * _shakeAmountY, once per physics step, for _duration seconds after _delay, then puts it back
 * where it started. A shake starts on request, or on enable when _autoStart is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EVVOTIA
{
    public class ShakeEffect : MonoBehaviour
    {
        public float _duration = 1;
        public float _shakeAmountX = 10;
        public float _shakeAmountY = 10;

        public float _delay;
        public bool _autoStart;
        private Vector3 _initPos;
        private bool _shaking = false;
        public void func_shakeEffect()
        {
            StartCoroutine(routine_shakeEffect());
        }
        IEnumerator routine_shakeEffect()
        {
            yield return new WaitForSeconds(_delay);
            float time = 0f;
            // The start position is read after the delay, so moves made during the delay become
            // the new rest position.
            Vector3 initPos = transform.localPosition;
            _initPos = initPos;
            _shaking = true;
            while (time <= _duration)
            {
                transform.localPosition = initPos + new Vector3(Random.Range(-_shakeAmountX, _shakeAmountX), Random.Range(-_shakeAmountY, _shakeAmountY), 0f);
                // Time advances by the fixed step each time, so with a 0.02 s step and a duration
                // of 1 there are about 50 offsets.
                time += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            transform.localPosition = initPos;
            _shaking = false;
        }

        private void OnEnable()
        {
            if (_autoStart)
            {
                func_shakeEffect();
            }
        }

        private void OnDisable()
        {
            // Disabling stops a shake under way, so the position it started from comes back.
            if (_shaking)
            {
                transform.localPosition = _initPos;
                _shaking = false;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
