using UnityEngine;

/// <summary>
/// The gameplay camera: keeps behind and above the local player.
/// </summary>
public class CyFollowCamera : MonoBehaviour
{
    private static readonly Vector3 OFFSET = new Vector3(0, 3, -8);

    private void Update()
    {
        Vector3 target = CyPlayerMgr.LocalPlayer.transform.localPosition;
        transform.localPosition = new Vector3(target.x + OFFSET.x, target.y + OFFSET.y, target.z + OFFSET.z);
    }
}
