using UnityEngine;

/// <summary>
/// The menus' player: stands in place and sidesteps when asked, then eases back to the middle.
/// </summary>
public class CySimplePlayer : MonoBehaviour
{
    private const float STEP_WIDTH = 1.0f;
    private const float RETURN_SPEED = 8.0f;

    private float _offset;

    public void Reset()
    {
        _offset = 0.0f;
        transform.localPosition = Vector3.zero;
    }

    public void RequestMoveLeft()
    {
        _offset = -STEP_WIDTH;
    }

    public void RequestMoveRight()
    {
        _offset = STEP_WIDTH;
    }

    private void Update()
    {
        _offset = Mathf.Lerp(_offset, 0.0f, RETURN_SPEED * Time.deltaTime);
        transform.localPosition = new Vector3(_offset, 0, 0);
    }
}
