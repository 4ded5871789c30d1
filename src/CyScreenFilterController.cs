using System;
using UnityEngine;

/// <summary>
/// Fades a filter over the whole screen, or over the level alone, across frame time. Each fade
/// calls its callback once at its end; a new fade of the same kind replaces a running one and its
/// callback.
/// </summary>
public class CyScreenFilterController : MonoBehaviour
{
    private readonly Fade _screenFade = new Fade();
    private readonly Fade _levelFade = new Fade();

    public void FadeIn(float duration) { _screenFade.Begin(duration, 0.0f, null); }
    public void FadeOut(float duration, Action onDone) { _screenFade.Begin(duration, 1.0f, onDone); }
    public void FadeInLevelOnly(float duration) { _levelFade.Begin(duration, 0.0f, null); }
    public void FadeOutLevelOnly(float duration, Action onDone) { _levelFade.Begin(duration, 1.0f, onDone); }

    public bool IsFading()
    {
        return _screenFade.IsRunning || _levelFade.IsRunning;
    }

    private void Update()
    {
        _screenFade.Step(Time.deltaTime);
        _levelFade.Step(Time.deltaTime);
    }

    private class Fade
    {
        private float _duration;
        private float _elapsed;
        private float _startAlpha;
        private float _targetAlpha;
        private Action _onDone;

        public float Alpha { get; private set; }
        public bool IsRunning { get; private set; }

        public void Begin(float duration, float targetAlpha, Action onDone)
        {
            _duration = duration;
            _elapsed = 0.0f;
            _startAlpha = Alpha;
            _targetAlpha = targetAlpha;
            _onDone = onDone;
            IsRunning = true;
        }

        public void Step(float deltaTime)
        {
            if (!IsRunning)
            {
                return;
            }

            _elapsed += deltaTime;
            Alpha = Mathf.Lerp(_startAlpha, _targetAlpha, _elapsed / _duration);
            if (_elapsed >= _duration)
            {
                IsRunning = false;
                // Cleared first: the callback may start the next fade of this kind.
                Action onDone = _onDone;
                _onDone = null;
                if (onDone != null)
                {
                    onDone();
                }
            }
        }
    }
}
