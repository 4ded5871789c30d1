/*
 * Emulates a Unity scene for a host driven by typed commands. Build creates the main, player,
 * camera and UI objects, fills each panel's serialized fields by reflection, and runs one frame so
 * the game starts. Run takes one typed command and turns it into button messages, key state, grid
 * presses, pause changes or a printout of the live UI tree, then usually advances one frame of
 * FRAME_TIME. The static player, camera and panel manager that Build sets are shared with Run and
 * with every panel built, so Build has to run before any command.
 */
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
    /// <summary>
    /// Fixed step given to each emulated frame, at 30 frames per second; wait also turns seconds
    /// into a count of frames with it.
    /// </summary>
    public const float FRAME_TIME = 1.0f / 30.0f;

    /// <summary>
    /// Set once per Build and given to every serialized field of this type, so all panels drive the
    /// same player object.
    /// </summary>
    private static CySimplePlayer _player;
    private static CySimpleCamera _camera;
    private static UiPanelMgr _panelManager;
    /// <summary>
    /// True between a pause and a resume command; while it is set, RunFrame does nothing, so
    /// commands have only their direct effects.
    /// </summary>
    private static bool _isInBackground;

    /// <summary>
    /// useLabelLayout gives the options screen a Label under each button instead of its sprites.
    /// </summary>
    public static void Build(bool useLabelLayout)
    {
        EngineLoop.NewScene();
        // The NGUI selection and the background flag are static, so they are reset here or they
        // would outlive a previous scene.
        UICamera.selectedObject = null;
        _isInBackground = false;

        CyMain main = new GameObject("CyMain").AddComponent<CyMain>();

        GameObject playerObject = new GameObject("MenuPlayer");
        _player = playerObject.AddComponent<CySimplePlayer>();
        playerObject.AddComponent<CyPlayer>();

        GameObject cameraObject = new GameObject("MenuCamera");
        _camera = cameraObject.AddComponent<CySimpleCamera>();
        cameraObject.AddComponent<CyFollowCamera>();

        GameObject uiRoot = new GameObject("UI Root");
        _panelManager = uiRoot.AddComponent<UiPanelMgr>();
        // Fills CyMain's private serialized _panelManager by reflection, as loading a scene would;
        // CyMain.Start copies it into PanelManager, so it has to be set before the first frame
        // below.
        typeof(CyMain).GetField("_panelManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, _panelManager);

        // Panels are added before the first frame so the switch to Panel-Main in CyMain.Start
        // finds them; only the options panel takes the label layout.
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

    /// <summary>
    /// Builds the buttons first, one child for each BUTTON_ID_ constant and named by its value,
    /// then the serialized fields, then the groups. This order lets MakeReference find a field's
    /// button by name instead of making a second object for it.
    /// </summary>
    private static void AddPanel(GameObject uiRoot, string name, Type panelType, bool withButtonLabels)
    {
        GameObject panelObject = AddChild(uiRoot, name);
        UiPanel panel = (UiPanel)panelObject.AddComponent(panelType);

        foreach (FieldInfo field in panelType.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            // Only compile-time constants count, because GetRawConstantValue needs a literal
            // field; a static readonly BUTTON_ID_ field is skipped.
            if (field.IsLiteral && field.Name.StartsWith("BUTTON_ID_"))
            {
                GameObject button = AddChild(panelObject, (string)field.GetRawConstantValue());
                // This UiWidget is what Show lists as a button even when there is no UIButton.
                button.AddComponent<UiWidget>();
                button.AddComponent<TweenScale>();
                if (withButtonLabels)
                {
                    // In the label layout each button gets a child Label, and Show prints that
                    // label with its text.
                    AddChild(button, "Label").AddComponent<UILabel>();
                }
            }
        }

        foreach (FieldInfo field in panelType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            // Only [SerializeField] fields are filled, as Unity fills them from a scene; other
            // private fields keep whatever the panel's own code gives them.
            if (field.IsDefined(typeof(SerializeField)))
            {
                field.SetValue(panel, MakeReference(panelObject, field));
            }
        }

        // An object field (_recordFaceCamObject) holds the panel's parts named after it, to show
        // or hide them as one.
        foreach (Transform group in panelObject.transform)
        {
            if (!group.name.EndsWith("Object"))
            {
                continue;
            }
            // Drops the six letters of "Object": a child named recordFaceCamObject gives the
            // prefix recordFaceCam, and every other child whose name contains it, in any case, is
            // moved under that group.
            string prefix = group.name.Substring(0, group.name.Length - 6);
            foreach (Transform part in panelObject.transform)
            {
                if (part != group && part.name.Contains(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    part.parent = group;
                }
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
            // _editButton trims to editButton, which has 10 letters; its first letter is
            // upper-cased and Substring(1, 3) takes "dit" from between it and "Button", giving
            // Button-Edit.
            button = panelObject.transform.FindChild("Button-" + char.ToUpperInvariant(childName[0]) + childName.Substring(1, childName.Length - 7));
        }
        // A field with no matching button, or one whose name does not end in Button, gets a new
        // child named after the field without its leading underscores, so _titleLabel becomes
        // titleLabel.
        GameObject child = button != null ? button.gameObject : AddChild(panelObject, childName);
        if (field.FieldType == typeof(GameObject))
        {
            return child;
        }
        if (field.FieldType == typeof(Transform))
        {
            return child.transform;
        }

        // Any other field type is added as a component on that child, so a field of type X gets a
        // fresh X.
        Component component = child.AddComponent(field.FieldType);
        if (component is UIWidget)
        {
            child.AddComponent<TweenScale>();
            child.AddComponent<TweenAlpha>();
            // The glow is added switched off, so a widget does not glow until it is enabled.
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
    /// Runs one command, then one frame unless the app is in the background.
    /// </summary>
    public static void Run(string line, TextWriter output)
    {
        // Split(' ', 2) keeps everything after the first space as one argument, so a name with a
        // space such as UI Root still reaches GameObject.Find; a lone word gets an empty argument.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        KeyCode key;
        bool isUnderstood = true;
        switch (words[0])
        {
            case "press":
            case "down":
            case "up":
                GameObject target = GameObject.Find(argument);
                // As NGUI does, a disabled button gets no events, and an open dialog covers the rest.
                UIButton targetButton = target == null ? null : target.GetComponent<UIButton>();
                CyUiDialogBox2[] dialogs = _panelManager.GetComponentsInChildren<CyUiDialogBox2>();
                // The command is rejected when no object is found, when it carries a disabled
                // UIButton, or when it lies outside every open dialog. An object under no dialog
                // gets null from GetComponentInParent, and IndexOf(null) is -1. A rejected command
                // returns before the frame, so no time passes.
                if (target == null || (targetButton != null && !targetButton.isEnabled)
                    || (dialogs.Length > 0 && Array.IndexOf(dialogs, target.GetComponentInParent<CyUiDialogBox2>()) < 0))
                {
                    output.WriteLine("no active button: " + argument);
                    return;
                }
                // down and press send OnPress(true), and up sends OnPress(false); press then sends
                // the release at once, which makes a full click within one frame.
                target.SendMessage("OnPress", words[0] != "up");
                if (words[0] == "press")
                {
                    target.SendMessage("OnPress", false);
                }
                break;
            case "key":
                // key is one tap spread over two frames: one frame with the key held, then the
                // release and the frame at the end of Run, so the key can be seen going both down
                // and up.
                isUnderstood = TryParseKey(argument, out key);
                if (!isUnderstood)
                {
                    break;
                }
                Input.SetKey(key, true);
                RunFrame();
                Input.SetKey(key, false);
                break;
            case "hold":
            case "release":
                isUnderstood = TryParseKey(argument, out key);
                if (isUnderstood)
                {
                    // hold and release only change the key state; the frame at the end of Run is
                    // the first to see the change, and a held key stays down in every later frame.
                    Input.SetKey(key, words[0] == "hold");
                }
                break;
            case "select":
                // A name that matches nothing sets the selection to null.
                UICamera.selectedObject = GameObject.Find(argument);
                break;
            case "cell":
                string[] cell = argument.Split(' ');
                int x = 0;
                int y = 0;
                int z = 0;
                // Each of the three coordinates has to be a whole number, as in cell 3 0 15;
                // anything else is not understood.
                isUnderstood = cell.Length == 3 && int.TryParse(cell[0], out x) && int.TryParse(cell[1], out y) && int.TryParse(cell[2], out z);
                if (!isUnderstood)
                {
                    break;
                }
                // The grid is only on the editor workspace.
                if (_panelManager.CurrentPanel.name != "Panel-EditorWorkspace")
                {
                    output.WriteLine("no active button: cell " + argument);
                    return;
                }
                // GridController ignores a cell outside the 16-cube chunk and a press that would
                // change nothing, so such a press still takes a frame but makes no edit.
                CyMain.GridController.OnCellPressed(x, y, z);
                break;
            case "pause":
            case "resume":
                // The flag is set before the pause message goes out, so on pause the frame at the
                // end of this command is skipped, and on resume that frame runs at once.
                _isInBackground = words[0] == "pause";
                EngineLoop.SendApplicationPause(_isInBackground);
                break;
            case "wait":
                float seconds;
                isUnderstood = float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
                // The loop runs frames - 1 frames and the end of Run adds one more. So wait 1
                // gives Round(30) = 30 frames, wait 0.5 gives 15, and wait 0 or any negative time
                // still gives the one final frame. InvariantCulture parses 0.5 with a dot whatever
                // the machine's locale.
                int frames = isUnderstood ? (int)Math.Round(seconds / FRAME_TIME) : 0;
                for (int i = 1; i < frames; i++)
                {
                    RunFrame();
                }
                break;
            case "show":
                // The printout is taken before this command's frame runs.
                output.WriteLine("panel: " + _panelManager.CurrentPanel.name);
                Show(_panelManager.gameObject, output);
                break;
            // A blank line does nothing and runs no frame.
            case "":
                return;
            default:
                isUnderstood = false;
                break;
        }
        // An unknown command or a bad argument prints a message and runs no frame.
        if (!isUnderstood)
        {
            output.WriteLine("command not understood: " + line);
            return;
        }
        RunFrame();
    }

    /// <summary>
    /// A key by its exact name; another case or a number is not understood.
    /// </summary>
    private static bool TryParseKey(string name, out KeyCode key)
    {
        // Enum.TryParse alone would also accept a number such as 13 or a comma list; checking the
        // name list first lets through only one name, in its exact case.
        key = default(KeyCode);
        return Array.IndexOf(Enum.GetNames(typeof(KeyCode)), name) >= 0 && Enum.TryParse(name, out key);
    }

    /// <summary>
    /// A phone runs no frames while the app is in the background.
    /// </summary>
    private static void RunFrame()
    {
        if (!_isInBackground)
        {
            EngineLoop.RunFrame(FRAME_TIME);
        }
    }

    private static void Show(GameObject go, TextWriter output)
    {
        // An inactive object is left out together with its whole subtree.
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
        // An object with only a UiWidget, as AddPanel gives each BUTTON_ID_ child, is listed as a
        // button too; only one with a UIButton can be shown as disabled.
        if (button != null || go.GetComponent<UiWidget>() != null)
        {
            output.WriteLine("button " + go.name + (button != null && !button.isEnabled ? " (disabled)" : string.Empty));
        }
        if (dialog != null)
        {
            output.WriteLine("dialog: " + dialog.Text.Replace("\n", " / "));
        }

        // Goes depth-first in child order, so the printout follows the hierarchy.
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, output);
        }
    }
}
