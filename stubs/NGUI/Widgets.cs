// Stand-in for the NGUI widget library: the widgets, tweens and helpers that the game's panels
// call, doing their real work on the engine stand-in (tweens run over frame time, printed sizes
// come from the text and the font). Not NGUI itself.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 20;

    public Transform cachedTransform { get { return transform; } }

    /// <summary>
    /// Corners around the centre: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public Vector3[] localCorners
    {
        get
        {
            float x = width * 0.5f;
            float y = height * 0.5f;
            return new[] { new Vector3(-x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0), new Vector3(x, -y, 0) };
        }
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Outline
    }

    public string text = string.Empty;
    public Font trueTypeFont = new Font();
    public Effect effectStyle = Effect.None;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

/// <summary>
/// Keeps the object that keyboard and gamepad navigation has selected.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
}

/// <summary>
/// Runs from the start value to the end value over its duration while enabled, then disables
/// itself and calls its finished callback.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 0.2f;
    private float _factor;
    private Action _onFinished;

    protected UITweener()
    {
        // Tweens wait for the code to start them.
        enabled = false;
    }

    public void Reset()
    {
        _factor = 0.0f;
        Sample(0.0f);
    }

    public void SetOnFinished(Action onFinished)
    {
        _onFinished = onFinished;
    }

    private void Update()
    {
        _factor = Mathf.Clamp01(_factor + Time.deltaTime / duration);
        Sample(_factor);
        if (_factor >= 1.0f)
        {
            enabled = false;
            Action onFinished = _onFinished;
            _onFinished = null;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    protected abstract void Sample(float factor);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one * 1.2f;

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1.0f;
    public float to = 0.0f;

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color.a = Mathf.Lerp(from, to, factor);
        }
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }
}

public static class NGUIText
{
    private const string NARROW_CHARACTERS = " .,:;!|'";

    /// <summary>
    /// Width and height of one line of text: narrow punctuation takes 0.3 of the font size, every
    /// other character (digits are tabular) 0.6.
    /// </summary>
    public static Vector2 CalculatePrintedSize(Font font, string text)
    {
        float width = 0.0f;
        foreach (char c in text)
        {
            width += font.fontSize * (NARROW_CHARACTERS.IndexOf(c) >= 0 ? 0.3f : 0.6f);
        }
        return new Vector2(width, font.fontSize);
    }
}
