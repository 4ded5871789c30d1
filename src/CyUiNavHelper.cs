using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyboard and gamepad navigation of a panel: its buttons, and the selection moving to a dialog
/// while one is open and back when it closes.
/// </summary>
public class CyUiNavHelper
{
    private readonly GameObject _panelObject;
    private GameObject _mainWindowSelection;

    public CyUiNavHelper(GameObject panelObject)
    {
        _panelObject = panelObject;
    }

    /// <summary>
    /// The panel's active buttons.
    /// </summary>
    public List<Uzu.UiWidget> MainWindowNavGroup
    {
        get { return new List<Uzu.UiWidget>(_panelObject.GetComponentsInChildren<Uzu.UiWidget>()); }
    }

    public void OnDialogOpened()
    {
        _mainWindowSelection = UICamera.selectedObject;
        foreach (CyUiDialogBox2 dialog in _panelObject.GetComponentsInChildren<CyUiDialogBox2>())
        {
            UIButton[] buttons = dialog.GetComponentsInChildren<UIButton>();
            if (buttons.Length > 0)
            {
                UICamera.selectedObject = buttons[0].gameObject;
            }
        }
    }

    public void OnDialogClosed()
    {
        UICamera.selectedObject = _mainWindowSelection;
    }
}
