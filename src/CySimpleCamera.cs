using UnityEngine;

/// <summary>
/// The menus' camera: orbits the player when asked, and can pulse its field of view.
/// </summary>
public class CySimpleCamera : MonoBehaviour
{
    private const float ORBIT_RADIUS = 8.0f;
    private const float ORBIT_HEIGHT = 2.0f;
    private const float ORBIT_SPEED = 0.2f;
    private const float FOLLOW_SPEED = 4.0f;
    private const float DEFAULT_FOV = 60.0f;

    private float _orbitAngle;
    private bool _isFOVPulseEnabled;
    private float _baseFov = DEFAULT_FOV;
    private float _pulseScale;
    private float _pulseTimeScale;

    /// <summary>
    /// Set to jump to the orbit position on the next frame instead of easing there.
    /// </summary>
    public bool DoImmediatePositionSnap { get; set; }
    public bool AutoRotate { get; set; }
    public float FieldOfView { get; private set; }

    /// <summary>
    /// The field of view swings between baseFov and baseFov * scale, timeScale times as fast as a
    /// one-second sine.
    /// </summary>
    public void EnableFOVPulse(float baseFov, float scale, float timeScale)
    {
        _isFOVPulseEnabled = true;
        _baseFov = baseFov;
        _pulseScale = scale;
        _pulseTimeScale = timeScale;
    }

    public void DisableFOVPulse()
    {
        _isFOVPulseEnabled = false;
        FieldOfView = _baseFov;
    }

    private void Update()
    {
        if (AutoRotate)
        {
            _orbitAngle += ORBIT_SPEED * Time.deltaTime;
        }

        Vector3 orbitPosition = new Vector3(Mathf.Sin(_orbitAngle) * ORBIT_RADIUS, ORBIT_HEIGHT, -Mathf.Cos(_orbitAngle) * ORBIT_RADIUS);
        if (DoImmediatePositionSnap)
        {
            transform.localPosition = orbitPosition;
            DoImmediatePositionSnap = false;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, orbitPosition, FOLLOW_SPEED * Time.deltaTime);
        }

        if (_isFOVPulseEnabled)
        {
            float pulse = 0.5f * (1.0f + Mathf.Sin(Time.time * _pulseTimeScale));
            FieldOfView = Mathf.Lerp(_baseFov, _baseFov * _pulseScale, pulse);
        }
    }
}
