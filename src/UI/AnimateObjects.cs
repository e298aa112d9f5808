/*
 * Plays a staggered show or hide animation over a list of canvas groups. After _delay, each item
 * follows curves for scale, alpha and an optional position offset; each item starts _interval
 * seconds after the one before it and lasts _duration. Hiding runs the same coroutine with the
 * curve time reversed. Starting either direction stops a run already going, func_showObject sets
 * alpha at once, and the show runs on enable when _autoStart is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EVVOTIA.UI
{
    public class AnimateObjects : MonoBehaviour
    {
        [Header("Control Variables")]
        public float _delay = 1f;
        public float _interval = 0.2f;
        public float _duration = 0.5f;
        public AnimationCurve _scaleAnimationCurve;
        public AnimationCurve _alphaAnimationCurve;
        public AnimationCurve _PositionXCurve=AnimationCurve.Constant(0,1,0), _PositionYCurve= AnimationCurve.Constant(0, 1, 0), _PositionZCurve= AnimationCurve.Constant(0, 1, 0);
        public CanvasGroup[] _animObjects;
        public bool _autoStart = true;

        public void func_showEffect()
        {
            // Started by name, so stopping it by that name cancels a run already going.
            StopCoroutine("routine_showEffect");
            StartCoroutine("routine_showEffect", true);
        }
        public void func_hideEffect()
        {
            StopCoroutine("routine_showEffect");
            StartCoroutine("routine_showEffect", false);
        }
        IEnumerator routine_showEffect(bool bShow)
        {
            foreach (var item in _animObjects)
            {
                // Every item turns transparent before the delay, for hide runs too; the first step
                // then takes alpha from the curve.
                item.alpha = 0f;
            }
            if (_delay > 0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            int count = _animObjects.Length;
            float t = 0f;
            // The total covers the last item's start plus its own duration; for example, 5 items
            // with a 0.2 interval and a 0.5 duration give 0.8 + 0.5 = 1.3 s.
            float totalDuration = _interval * (count - 1) + _duration;

            Vector3[] initPos = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                initPos[i] = _animObjects[i].transform.localPosition;
            }
            // Offsets apply only when the X curve has keys. They are added to the positions read
            // after the delay.
            bool movePos = _PositionXCurve.length > 0;
            while (t <= totalDuration)
            {
                for (int i = 0; i < count; i++)
                {
                    // For example, with t = 0.5, an interval of 0.2, a duration of 0.5 and item 1,
                    // the local time is (0.5 - 0.2) / 0.5 = 0.6. The clamp holds an item at 0
                    // before its start and at 1 after its end.
                    float tLocal = Mathf.Clamp01((t - _interval * i) / _duration);
                    if (!bShow)
                    {
                        tLocal = 1f - tLocal;
                    }
                    _animObjects[i].transform.localScale = Vector3.one * _scaleAnimationCurve.Evaluate(tLocal);
                    _animObjects[i].alpha = _alphaAnimationCurve.Evaluate(tLocal);
                    if (movePos)
                    {
                        _animObjects[i].transform.localPosition = initPos[i] + new Vector3(_PositionXCurve.Evaluate(tLocal), _PositionYCurve.Evaluate(tLocal), _PositionZCurve.Evaluate(tLocal));
                    }
                }

                t += Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
        }

        public void func_showObject(bool show)
        {
            StopCoroutine("routine_showEffect");
            // Shows or hides at once; a running effect was stopped above.
            float trueAlpha = show ? 1f : 0f;
            foreach (var item in _animObjects)
            {
                item.alpha = trueAlpha;
            }
        }

        private void OnEnable()
        {
            if (_autoStart)
            {
                func_showEffect();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
