using UnityEngine;

namespace Uzu
{
    /// <summary>
    /// Base of every screen. The panel manager above it in the hierarchy shows one panel at a time
    /// and forwards its frames and its widgets' presses.
    /// </summary>
    public class UiPanel : MonoBehaviour
    {
        public UiPanelMgr OwnerManager { get; private set; }
        public Transform CachedXform { get; private set; }

        protected virtual void Awake()
        {
            CachedXform = transform;
            OwnerManager = GetComponentInParent<UiPanelMgr>();
            OwnerManager.AddPanel(this);
        }

        public virtual void OnInitialize()
        {
        }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnPress(UiWidget widget, bool isPressed)
        {
        }
    }
}
