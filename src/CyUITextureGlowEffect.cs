using UnityEngine;

/// <summary>
/// Makes the sprite on its object glow by pulsing its brightness while enabled.
/// </summary>
public class CyUITextureGlowEffect : MonoBehaviour
{
    private const float PULSE_SPEED = 6.0f;

    private void Update()
    {
        float glow = 0.75f + 0.25f * Mathf.Sin(Time.time * PULSE_SPEED);
        GetComponent<UISprite>().color = new Color(glow, glow, glow);
    }
}
