using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A message box with one or more buttons named by their labels. Pressing a button hides the box
/// and calls the close callback with the label; back or cancel closes it with an empty name.
/// </summary>
public class CyUiDialogBox2 : MonoBehaviour
{
    private readonly List<GameObject> _buttons = new List<GameObject>();
    private Action<string> _onClose;
    private int _shownFrame;

    public string Text { get; private set; }

    public bool IsVisible
    {
        get { return gameObject.activeSelf; }
    }

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show(string text, Action<string> onClose, params string[] buttonLabels)
    {
        Text = text;
        _onClose = onClose;
        // The key that opened the box must not close it in the same frame.
        _shownFrame = Time.frameCount;

        for (int i = 0; i < buttonLabels.Length; i++)
        {
            if (i == _buttons.Count)
            {
                GameObject button = new GameObject();
                button.transform.parent = transform;
                button.AddComponent<UIButton>();
                button.AddComponent<DialogButton>();
                _buttons.Add(button);
            }
            _buttons[i].name = buttonLabels[i];
            _buttons[i].SetActive(true);
        }
        for (int i = buttonLabels.Length; i < _buttons.Count; i++)
        {
            _buttons[i].SetActive(false);
        }

        gameObject.SetActive(true);
    }

    private void Close(string buttonName)
    {
        gameObject.SetActive(false);
        // Cleared first: the callback may show this box again.
        Action<string> onClose = _onClose;
        _onClose = null;
        if (onClose != null)
        {
            onClose(buttonName);
        }
    }

    private void Update()
    {
        if (Time.frameCount == _shownFrame)
        {
            return;
        }

        if (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton())
        {
            Close(string.Empty);
        }
        else if (CyUiUtil.CheckSelectButton() && _buttons.Contains(UICamera.selectedObject))
        {
            Close(UICamera.selectedObject.name);
        }
    }

    /// <summary>
    /// Takes the press events of one of the box's buttons, so they never reach the panel.
    /// </summary>
    private class DialogButton : MonoBehaviour
    {
        private void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                GetComponentInParent<CyUiDialogBox2>().Close(name);
            }
        }
    }
}
