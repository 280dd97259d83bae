using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Darkens and clears a full-screen image over a given time; 0 seconds acts at once.
    /// </summary>
    class FadeController : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        private float _from;
        private float _to;
        private float _length;
        private float _time;

        public static FadeController Instance { get; private set; }

        protected void Awake()
        {
            Instance = this;
        }

        public void FadeOut(float t)
        {
            Fade(_image.color.a, 1f, t);
        }

        public void FadeIn(float t, bool fromBlack)
        {
            Fade(fromBlack ? 1f : _image.color.a, 0f, t);
        }

        private void Fade(float from, float to, float t)
        {
            _from = from;
            _to = to;
            _length = t;
            _time = 0f;
            SetAlpha(t > 0f ? from : to);
        }

        protected void Update()
        {
            if (_time < _length)
            {
                _time += Time.deltaTime;
                SetAlpha(_from + (_to - _from) * Mathf.Clamp01(_time / _length));
            }
        }

        private void SetAlpha(float alpha)
        {
            _image.color = new Color(0f, 0f, 0f, alpha);
        }
    }
}
