using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Uzu;

/// <summary>
/// The host's part, as Unity's player does it: builds the scene that Unity would load, then runs a
/// frame after each typed command.
/// </summary>
public static class GameScene
{
    public const float FRAME_TIME = 1.0f / 30.0f;

    private static CySimplePlayer _player;
    private static CySimpleCamera _camera;
    private static UiPanelMgr _panelManager;

    /// <summary>
    /// useLabelLayout gives the options screen a Label under each button instead of its sprites.
    /// </summary>
    public static void Build(bool useLabelLayout)
    {
        EngineLoop.NewScene();
        UICamera.selectedObject = null;

        CyMain main = new GameObject("CyMain").AddComponent<CyMain>();

        GameObject playerObject = new GameObject("MenuPlayer");
        _player = playerObject.AddComponent<CySimplePlayer>();
        playerObject.AddComponent<CyPlayer>();

        GameObject cameraObject = new GameObject("MenuCamera");
        _camera = cameraObject.AddComponent<CySimpleCamera>();
        cameraObject.AddComponent<CyFollowCamera>();

        GameObject uiRoot = new GameObject("UI Root");
        _panelManager = uiRoot.AddComponent<UiPanelMgr>();
        typeof(CyMain).GetField("_panelManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, _panelManager);

        AddPanel(uiRoot, "Panel-Main", typeof(CyUiPanelMain), false);
        AddPanel(uiRoot, "Panel-Options", typeof(CyUiPanelOptions), useLabelLayout);
        AddPanel(uiRoot, "Panel-Instructions", typeof(CyUiPanelInstructions), false);
        AddPanel(uiRoot, "Panel-LevelSelect", typeof(CyUiPanelLevelSelect), false);
        AddPanel(uiRoot, "Panel-GameMode", typeof(CyUiPanelGame), false);
        AddPanel(uiRoot, "Panel-EditorSelect", typeof(CyUiPanelEditorSelect), false);
        AddPanel(uiRoot, "Panel-EditorWorkspace", typeof(CyUiPanelEditorWorkspace), false);
        // Screens whose own code is not in the sources: a screen with Back to the main menu.
        AddPanel(uiRoot, "Panel-Credit", typeof(CyUiPanelInstructions), false);
        AddPanel(uiRoot, "Panel-DebugOptions", typeof(CyUiPanelInstructions), false);
        AddPanel(uiRoot, "Panel-Result", typeof(CyUiPanelInstructions), false);

        // The first frame starts the game.
        EngineLoop.RunFrame(FRAME_TIME);
    }

    private static void AddPanel(GameObject uiRoot, string name, Type panelType, bool withButtonLabels)
    {
        GameObject panelObject = AddChild(uiRoot, name);
        UiPanel panel = (UiPanel)panelObject.AddComponent(panelType);

        foreach (FieldInfo field in panelType.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            if (field.IsLiteral && field.Name.StartsWith("BUTTON_ID_"))
            {
                GameObject button = AddChild(panelObject, (string)field.GetRawConstantValue());
                button.AddComponent<UiWidget>();
                button.AddComponent<TweenScale>();
                if (withButtonLabels)
                {
                    AddChild(button, "Label").AddComponent<UILabel>();
                }
            }
        }

        foreach (FieldInfo field in panelType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (field.IsDefined(typeof(SerializeField)))
            {
                field.SetValue(panel, MakeReference(panelObject, field));
            }
        }
    }

    /// <summary>
    /// What the scene holds for a serialized field: the shared menu player and camera, or a fresh
    /// child object of the field's type, with the tweens and glow that the code looks up on widgets.
    /// </summary>
    private static object MakeReference(GameObject panelObject, FieldInfo field)
    {
        if (field.FieldType == typeof(CySimplePlayer))
        {
            return _player;
        }
        if (field.FieldType == typeof(CySimpleCamera))
        {
            return _camera;
        }

        // A field named after one of the panel's buttons (_editButton, Button-Edit) is that button.
        string childName = field.Name.TrimStart('_');
        Transform button = null;
        if (childName.EndsWith("Button"))
        {
            button = panelObject.transform.FindChild("Button-" + char.ToUpperInvariant(childName[0]) + childName.Substring(1, childName.Length - 7));
        }
        GameObject child = button != null ? button.gameObject : AddChild(panelObject, childName);
        if (field.FieldType == typeof(GameObject))
        {
            return child;
        }
        if (field.FieldType == typeof(Transform))
        {
            return child.transform;
        }

        Component component = child.AddComponent(field.FieldType);
        if (component is UIWidget)
        {
            child.AddComponent<TweenScale>();
            child.AddComponent<TweenAlpha>();
            child.AddComponent<CyUITextureGlowEffect>().enabled = false;
        }
        return component;
    }

    private static GameObject AddChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Runs one command, then one frame.
    /// </summary>
    public static void Run(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "press":
            case "down":
            case "up":
                GameObject target = GameObject.Find(argument);
                // As NGUI does, a disabled button gets no events.
                UIButton targetButton = target == null ? null : target.GetComponent<UIButton>();
                if (target == null || (targetButton != null && !targetButton.isEnabled))
                {
                    output.WriteLine("no active button: " + argument);
                    return;
                }
                target.SendMessage("OnPress", words[0] != "up");
                if (words[0] == "press")
                {
                    target.SendMessage("OnPress", false);
                }
                break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(argument);
                Input.SetKey(key, true);
                EngineLoop.RunFrame(FRAME_TIME);
                Input.SetKey(key, false);
                break;
            case "hold":
            case "release":
                Input.SetKey(Enum.Parse<KeyCode>(argument), words[0] == "hold");
                break;
            case "select":
                UICamera.selectedObject = GameObject.Find(argument);
                break;
            case "cell":
                string[] cell = argument.Split(' ');
                CyMain.GridController.OnCellPressed(int.Parse(cell[0]), int.Parse(cell[1]), int.Parse(cell[2]));
                break;
            case "pause":
            case "resume":
                EngineLoop.SendApplicationPause(words[0] == "pause");
                break;
            case "wait":
                int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FRAME_TIME);
                for (int i = 1; i < frames; i++)
                {
                    EngineLoop.RunFrame(FRAME_TIME);
                }
                break;
            case "show":
                output.WriteLine("panel: " + _panelManager.CurrentPanel.name);
                Show(_panelManager.gameObject, output);
                break;
            case "":
                return;
            default:
                output.WriteLine("unknown command: " + line);
                return;
        }
        EngineLoop.RunFrame(FRAME_TIME);
    }

    private static void Show(GameObject go, TextWriter output)
    {
        if (!go.activeSelf)
        {
            return;
        }

        UILabel label = go.GetComponent<UILabel>();
        UISprite sprite = go.GetComponent<UISprite>();
        UIButton button = go.GetComponent<UIButton>();
        CyUiDialogBox2 dialog = go.GetComponent<CyUiDialogBox2>();
        if (label != null)
        {
            output.WriteLine("label " + go.name + ": " + label.text.Replace("\n", " / "));
        }
        if (sprite != null)
        {
            output.WriteLine("sprite " + go.name + ": " + sprite.spriteName);
        }
        if (button != null || go.GetComponent<UiWidget>() != null)
        {
            output.WriteLine("button " + go.name + (button != null && !button.isEnabled ? " (disabled)" : string.Empty));
        }
        if (dialog != null)
        {
            output.WriteLine("dialog: " + dialog.Text.Replace("\n", " / "));
        }

        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, output);
        }
    }
}
