using UnityEngine;

namespace Uzu
{
    /// <summary>
    /// A pressable widget; NGUI's press events on its object go to the panel that owns it.
    /// </summary>
    public class UiWidget : MonoBehaviour
    {
        private void OnPress(bool isPressed)
        {
            UiPanel panel = GetComponentInParent<UiPanel>();
            if (panel != null)
            {
                panel.OnPress(this, isPressed);
            }
        }
    }
}
