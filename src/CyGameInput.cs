/*
 * Maps the game's two named inputs, Left and Right, onto the arrow keys, each with a down, up and
 * held query; IsKeyDefined accepts only those two exact names.
 */
using UnityEngine;

/// <summary>
/// The game's named inputs, on the keyboard's arrow keys.
/// </summary>
public class CyGameInput
{
    public bool IsKeyDefined(string inputName)
    {
        return inputName == "Left" || inputName == "Right";
    }

    /// <summary>
    /// Down and Up are true only in the frame the key changes, and GetKey_ is true while the key is
    /// held.
    /// </summary>
    public bool GetKeyDown_Left() { return Input.GetKeyDown(KeyCode.LeftArrow); }
    public bool GetKeyUp_Left() { return Input.GetKeyUp(KeyCode.LeftArrow); }
    public bool GetKey_Left() { return Input.GetKey(KeyCode.LeftArrow); }

    public bool GetKeyDown_Right() { return Input.GetKeyDown(KeyCode.RightArrow); }
    public bool GetKeyUp_Right() { return Input.GetKeyUp(KeyCode.RightArrow); }
    public bool GetKey_Right() { return Input.GetKey(KeyCode.RightArrow); }
}
