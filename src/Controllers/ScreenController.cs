using UnityEngine;

namespace EVVOTIA.Controllers
{
    /// <summary>
    /// Scales _target by the smaller of the width and height ratios to 1920x1080. For example,
    /// 1280x1080 gives min(0.667, 1) = 0.667.
    /// </summary>
    public class ScreenController : MonoBehaviour
    {
        public int _defaultWidth = 1920;
        public int _defaultHeight = 1080;

        public RectTransform _target;
        public RectTransform  _canvas;


        private float _lastScale;
        private Vector2 _lastSize;

        private void Update()
        {
            if (_canvas == null) 
                return;

            // 캔버스 스케일이 변경되었는지 확인
            float currentScale = _canvas.localScale.x;
            // Recomputes only when the canvas x scale or its size changes.
            if (currentScale == _lastScale && _canvas.sizeDelta == _lastSize)
                return; // 변경이 없으면 아무것도 하지 않음

            // 변경된 스케일을 저장
            _lastScale = currentScale;
            _lastSize = _canvas.sizeDelta;

            // 기본 해상도 대비 현재 화면 비율 계산
            _target.localScale = Vector3.one * 
                                        Mathf.Min(_canvas.sizeDelta.x / _defaultWidth, 
                                                  _canvas.sizeDelta.y / _defaultHeight); 
        }
    }   
}
