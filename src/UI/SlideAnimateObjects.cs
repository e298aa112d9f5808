/*
 * Switches which one of several canvas groups is shown. It hides the active item and shows the new
 * one at the same time, each with its own scale, alpha and position-offset curves. Requests go
 * through func_showEffect, which drops them while a transition runs, when the index is already
 * active, or when it is at or past the length. Next and previous wrap around, and -1 hides the
 * active item without showing another. When a transition ends, OnSlideFinished receives the old
 * and new indices, and _activeIndex takes the new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EVVOTIA.UI
{
    public class SlideAnimateObjects : MonoBehaviour
    {
        [Header("Control Variables")]
        public bool _autoStart = true, _disableHiddenObject =true;
        /// <summary>
        /// -1 means no item is shown.
        /// </summary>
        public int _activeIndex = -1;
        public float _delay = 1f;
        public float _duration = 0.5f;
        [Header("Hide Animation")]
        public AnimationCurve _scaleAnimationCurveOld;
        public AnimationCurve _alphaAnimationCurveOld;
        public AnimationCurve _PositionXCurveOld = AnimationCurve.Constant(0, 1, 0), _PositionYCurveOld = AnimationCurve.Constant(0, 1, 0), _PositionZCurveOld = AnimationCurve.Constant(0, 1, 0);
        [Header("Show Animation")]
        public AnimationCurve _scaleAnimationCurveNew;
        public AnimationCurve _alphaAnimationCurveNew;
        public AnimationCurve _PositionXCurveNew = AnimationCurve.Constant(0, 1, 0), _PositionYCurveNew = AnimationCurve.Constant(0, 1, 0), _PositionZCurveNew = AnimationCurve.Constant(0, 1, 0);

        public CanvasGroup[] _animObjects;
        public UnityEvent<int, int> OnSlideFinished;

        public bool _working = false;

        #region Animation Functions.
        public void func_showNextOne()
        {
            // This wraps past the end; for example, with 3 items, index 2 moves to 0.
            func_showEffect((_activeIndex + 1) % _animObjects.Length);
        }
        public void func_showPreviousOne()
        {
            // Adding the length keeps the value from going negative; for example, with 3 items,
            // index 0 gives (0 + 3 - 1) % 3 = 2.
            func_showEffect((_activeIndex + _animObjects.Length - 1) % _animObjects.Length);
        }
        public void func_hideActiveOne()
        {
            func_showEffect(-1);
        }
        public void func_showEffect(int index)
        {
            // _working stays set from the start of a transition until it ends or the component is
            // disabled.
            if(_working)
            {
                return;
            }
            if (index == _activeIndex || index >= _animObjects.Length)
            {
                return;
            }
            StartCoroutine(routine_showEffect(index));
        }

        IEnumerator routine_showEffect(int newIndex)
        {
            _working = true;

            bool oldOneExist = (_activeIndex >= 0), newOneExist = newIndex >= 0;

            // Every item turns transparent first. The outgoing item is then set fully visible so
            // it stays in view through the delay, while the incoming one is activated at alpha 0.
            foreach (var item in _animObjects)
            {
                item.alpha = 0f;
            }
            if (newOneExist)
            {
                _animObjects[newIndex].gameObject.SetActive(true);
                _animObjects[newIndex].alpha = 0f;
            }
            if (oldOneExist)
            {
                _animObjects[_activeIndex].gameObject.SetActive(true);
                _animObjects[_activeIndex].alpha = 1f;
            }

            if (_delay > 0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            float t = 0f;


            Transform oldOne = oldOneExist ? _animObjects[_activeIndex].transform : null;
            Transform newOne = newOneExist ? _animObjects[newIndex].transform : null;

            // Positions are read after the delay, the curves add offsets to them, and they are
            // restored after the loop so repeated transitions start from the same place.
            Vector3 initPosOld = oldOneExist ? oldOne.transform.localPosition : Vector3.zero;
            Vector3 initPosNew = newOneExist ? newOne.transform.localPosition : Vector3.zero;

            // The loop runs 0.1 s past _duration with the time clamped at 1, so the final steps
            // use the curves' end values; for example, a 0.5 s duration with a 0.02 s step gives
            // about 31 steps.
            while (t <= _duration + 0.1f)
            {
                float tLocal = Mathf.Clamp01(t / _duration);

                if (oldOneExist)
                {
                    oldOne.localScale = Vector3.one * _scaleAnimationCurveOld.Evaluate(tLocal);
                    oldOne.localPosition = initPosOld + new Vector3(_PositionXCurveOld.Evaluate(tLocal), _PositionYCurveOld.Evaluate(tLocal), _PositionZCurveOld.Evaluate(tLocal));
                    _animObjects[_activeIndex].alpha = _alphaAnimationCurveOld.Evaluate(tLocal);
                }
                if (newOneExist)
                {
                    newOne.localScale = Vector3.one * _scaleAnimationCurveNew.Evaluate(tLocal);
                    newOne.localPosition = initPosNew + new Vector3(_PositionXCurveNew.Evaluate(tLocal), _PositionYCurveNew.Evaluate(tLocal), _PositionZCurveNew.Evaluate(tLocal));
                    _animObjects[newIndex].alpha = _alphaAnimationCurveNew.Evaluate(tLocal);
                }

                t += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            if (oldOneExist)
            {
                if (_disableHiddenObject)
                {
                    _animObjects[_activeIndex].gameObject.SetActive(false);
                }
                oldOne.localPosition = initPosOld;
            }
            if (newOneExist)
            {
                newOne.localPosition = initPosNew;
            }

            // This runs before _activeIndex is updated, so listeners that read the field still see
            // the old index.
            OnSlideFinished.Invoke(_activeIndex, newIndex);
            _activeIndex = newIndex;
            _working = false;
        }
        #endregion

        private void OnEnable()
        {
            if (_autoStart)
            {
                // The stored index, or 0 when none is active, is requested. If that index is
                // already active, func_showEffect ignores the request.
                func_showEffect(Mathf.Max(_activeIndex, 0));
            }
        }

        private void OnDisable()
        {
            // Disabling stops the running transition, so the next request is taken.
            _working = false;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
