using System.Collections.Generic;
using UnityEngine;

namespace Uzu
{
    /// <summary>
    /// Holds the panels below it by their object names and keeps exactly one of them shown.
    /// </summary>
    public class UiPanelMgr : MonoBehaviour
    {
        private readonly Dictionary<string, UiPanel> _panels = new Dictionary<string, UiPanel>();
        private readonly HashSet<UiPanel> _initializedPanels = new HashSet<UiPanel>();
        private UiPanel _currentPanel;

        public UiPanel CurrentPanel { get { return _currentPanel; } }

        /// <summary>
        /// Called by each panel as it wakes; panels stay hidden until they are changed to.
        /// </summary>
        public void AddPanel(UiPanel panel)
        {
            _panels[panel.name] = panel;
            panel.gameObject.SetActive(false);
        }

        public void ChangeCurrentPanel(string panelName)
        {
            UiPanel nextPanel;
            if (!_panels.TryGetValue(panelName, out nextPanel))
            {
                Debug.LogWarning("No panel named " + panelName);
                return;
            }

            if (_currentPanel != null)
            {
                _currentPanel.OnDeactivate();
                _currentPanel.gameObject.SetActive(false);
            }

            _currentPanel = nextPanel;
            _currentPanel.gameObject.SetActive(true);
            if (_initializedPanels.Add(_currentPanel))
            {
                _currentPanel.OnInitialize();
            }
            _currentPanel.OnActivate();
        }

        private void Update()
        {
            if (_currentPanel != null)
            {
                _currentPanel.OnUpdate();
            }
        }
    }
}
