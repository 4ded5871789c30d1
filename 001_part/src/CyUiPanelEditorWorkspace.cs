/*
 * Runs the block editor for one custom player model. On activation it clears or loads block data
 * according to a start mode set beforehand by the selection panel through static methods, and
 * attaches the block world to a preview root. Edits go through CyMain.CommandMgr, whose executed
 * event marks the model unsaved and whose undo/redo state drives the Undo and Redo buttons every
 * frame. Quitting with unsaved, non-empty data asks whether to save, and saving writes the first
 * active chunk to _activePath, creating a new file name if none is set. That path stays in static
 * state for the selection panel to read back through GetLastActivePath.
 */
using System;
using System.IO;
using UnityEngine;

using BlkEdit;
using Uzu;

/// <summary>
/// UI call-back class for the model editor workspace panel. Here the user can build a custom player model out of
/// blocks and save it.
/// </summary>
public class CyUiPanelEditorWorkspace : UiPanel
{
    /// <summary>
    /// Widget names matched in OnPressStart.
    /// </summary>
    private const string BUTTON_ID_BACK = "Button-Back";
    private const string BUTTON_ID_UNDO = "Button-Undo";
    private const string BUTTON_ID_REDO = "Button-Redo";

    private const string BUTTON_ID_MODE_ADD = "Button-ModeAdd";
    private const string BUTTON_ID_MODE_DELETE= "Button-ModeDelete";
    private const string BUTTON_ID_MODE_EYEDROPPER = "Button-ModeEyedrop";

    /// <summary>
    /// Name of the save button passed to the save dialog; OnSaveDialogClose saves only when the
    /// closing button has this name.
    /// </summary>
    private const string YES = "SAVE";

    [SerializeField]
    private CySimpleCamera _camera = null;
    [SerializeField]
    private CySimplePlayer _player = null;

    [SerializeField]
    private CyUiDialogBox2 _confirmDialog = null;

    [SerializeField]
    private GameObject _modelObjectRoot = null;
    [SerializeField]
    private Transform _modelViewRootXform = null;

    [SerializeField]
    private UISprite _addModeSprite = null;
    [SerializeField]
    private UISprite _eraseModeSprite = null;
    [SerializeField]
    private UISprite _eyeDropperModeSprite = null;

    [SerializeField]
    private UIButton _undoButton = null;
    [SerializeField]
    private UIButton _redoButton = null;
    [SerializeField]
    private UISprite _undoButtonSprite = null;
    [SerializeField]
    private UISprite _redoButtonSprite = null;

    private CyUiNavHelper _navHelper;

    /// <summary>
    /// Shared across both panels and across activations: the file being edited, empty for a model
    /// not yet saved.
    /// </summary>
    private static string _activePath; 
    /// <summary>
    /// Chosen by the selection panel before switching here; read in OnActivate and reset to None in
    /// OnDeactivate.
    /// </summary>
    private static StartMode _startMode = StartMode.None;
    /// <summary>
    /// Local offset of the block world under the preview root, used by this panel and the selection
    /// panel.
    /// </summary>
    public static readonly Vector3 OMG_VAL = new Vector3(-8, 0, -0.5f);

    /// <summary>
    /// True once any command has executed since the last activation; DoQuit skips the save dialog
    /// while it is false.
    /// </summary>
    private bool _needsSave = false;

    /// <summary>
    /// Read-and-clear: a second call returns the empty string until a path is set again.
    /// </summary>
    public static string GetLastActivePath()
    {
        string tmp = _activePath;
        _activePath = string.Empty;
        return tmp;
    }

    /// <summary>
    /// An empty path makes the first save create a new file.
    /// </summary>
    public static void SetStartModeCreateNew()
    {
        _activePath = string.Empty;
        _startMode = StartMode.CreateNew;
    }

    public static void SetStartModeEditExisting(string path)
    {
        _startMode = StartMode.EditExisting;
        _activePath = path;
    }

    protected override void Awake()
    {
        base.Awake();

        _navHelper = new CyUiNavHelper(this.gameObject);

        // Every executed command marks the model unsaved.
        CyMain.CommandMgr.OnCommandExecuted += OnCommandExecuted;
    }

    public override void OnActivate()
    {
        CyMain.ScreenFilterController.FadeIn(0.2f);

        _modelObjectRoot.SetActive(true);

        _modelViewRootXform.localRotation = Quaternion.identity;

        // Reparents the shared block world under this panel's preview root before its contents are
        // replaced below.
        BlockWorld blockWorld = CyMain.TEMP_GetBlockWorld();
        blockWorld.CachedXform.parent = _modelViewRootXform;
        blockWorld.CachedXform.localScale = Vector3.one;
        blockWorld.CachedXform.localRotation = Quaternion.identity;
        blockWorld.CachedXform.localPosition = OMG_VAL;

        // Temp hack. Setup main menu level for background.
        CyMain.LevelController.LoadLevel(CyLevels.MAIN_MENU, CyPhaseId.PHASE_1);
        CyMain.LevelController.LoadMenuBlockConfig();

        // Enable player mesh...this player is just for show.
        CyUiPanelMain.EnableSimplePlayer(_player, _camera, true);
        _player.Reset();

        // Setup camera to look at the camera target.
        _camera.DoImmediatePositionSnap = true;
        _camera.AutoRotate = false;
        _camera.DisableFOVPulse();

        CyPlayerMgr.LocalPlayer.SetModelVisibility(false);
        CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(false);
        
        CyMain.LevelEffectController.ForceParameterChange(CyLevels.LEVEL_INTANGIBLE.Id, CyPhaseId.PHASE_1);
        CyMain.LevelEffectController.HaltParameterAutoChanges = true;

        // With StartMode.None neither branch runs and the current block data is kept.
        if (_startMode == StartMode.CreateNew)
        {
            NewModel();
        }
        else if (_startMode == StartMode.EditExisting)
        {
            LoadModel(_activePath);
        }

        // Reset after loading so only commands executed in this session count as unsaved changes.
        _needsSave = false;

        RefreshIcons();
    }

    public override void OnDeactivate()
    {
        _camera.DisableFOVPulse();
        _camera.AutoRotate = false;

        CyUiPanelMain.EnableSimplePlayer(_player, _camera, false);

        // Leaves a clean state for the next session: no start mode, add mode selected and an empty
        // undo history.
        _startMode = StartMode.None;
        CyMain.GridController.CurrentMode = GridController.Mode.AddBlocks;

        CyMain.CommandMgr.ClearCommandHistory();

        _modelObjectRoot.SetActive(false);

        CyMain.LevelEffectController.HaltParameterAutoChanges = false;
    }

    private bool IsDialogOpen()
    {
        return _confirmDialog.IsVisible;
    }

    private void OnDialogOpen()
    {
        _navHelper.OnDialogOpened();
    }

    private void OnDialogClose()
    {
        _navHelper.OnDialogClosed();
    }

    private void OnSaveDialogClose(string buttonName)
    {
        // An empty button name closes the dialog and stays in the workspace; any button other than
        // YES leaves without saving.
        if (string.IsNullOrEmpty(buttonName))
        {
            OnDialogClose();
            return;
        }

        if (buttonName == YES)
        {
            DoSaveBlockWorldToFile();
        }

        OnDialogClose();

        BackToEditorSelect(false);
    }

    public override void OnUpdate()
    {
        if (IsDialogOpen())
        {
            return;
        }

        if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton()))
        {
            DoQuit();
        }

        // Button states change only when they differ from the command manager, so SetButtonEnabled
        // is not called every frame.
        if (CyMain.CommandMgr.CanUndo)
        {
            if (!_undoButton.isEnabled)
            {
                CyUiUtil.SetButtonEnabled(_undoButton, _undoButtonSprite, true);
            }
        }
        else
        {
            if (_undoButton.isEnabled)
            {
                CyUiUtil.SetButtonEnabled(_undoButton, _undoButtonSprite, false);
            }
        }
           
        if (CyMain.CommandMgr.CanRedo)
        {
            if (!_redoButton.isEnabled)
            {
                CyUiUtil.SetButtonEnabled(_redoButton, _redoButtonSprite, true);
            }
        }
        else
        {
            if (_redoButton.isEnabled)
            {
                CyUiUtil.SetButtonEnabled(_redoButton, _redoButtonSprite, false);
            }
        }
    }

    private void OnCommandExecuted(BlkEdit.CommandInterface cmd)
    {
        _needsSave = true;
    }

    /// <summary>
    /// On the first save of a new model, a fresh file name is generated and kept in _activePath, so
    /// later saves overwrite the same file and the selection panel can select it; the achievement
    /// is unlocked only on this path.
    /// </summary>
    private void DoSaveBlockWorldToFile()
    {
        string path = _activePath;
        if (string.IsNullOrEmpty(path))
        {
            path = GetNewFilePath();
            _activePath = path;

            CyMain.GameService.UnlockAchievement("BEAT_DRIFT_CUSTOM_MODEL_CREATED");
        }

        BlockWorld blockWorld = CyMain.TEMP_GetBlockWorld();
        ChunkIterator chunkIterator = blockWorld.GetActiveChunksIterator();
        // MoveNext positions the iterator on the first active chunk, whose blocks are serialized
        // and written.
        chunkIterator.MoveNext();
        // We only support 1 chunk right now!
        BlockContainer blocks = chunkIterator.CurrentChunk.Blocks;

        byte[] bytes = BlockWriter.Write(blocks);
        BlockIO.WriteFile(path, bytes);
    }

    /// <summary>
    /// Builds a unique name from a new GUID plus BlockFormat.Extension under
    /// BlockUtil.UserFileRootPath, that is the GUID text, a dot and the extension.
    /// </summary>
    private static string GetNewFilePath()
    {
        Guid newId = Guid.NewGuid();
        var name = string.Format("{0}." + BlockFormat.Extension, newId);
        string path = Path.Combine(BlockUtil.UserFileRootPath, name);
        return path;
    }

    /// <summary>
    /// Signals that a widget has been pressed down or released.
    /// </summary>
    public override void OnPress(UiWidget widget, bool isPressed)
    {
        // Only press-down events are handled here.
        if (isPressed)
        {
            OnPressStart(widget);
        }
    }

    private void OnPressStart(UiWidget widget)
    {
        CyUiUtil.PlayWidgetPressAnimation(widget);

        switch (widget.name)
        {
            case BUTTON_ID_BACK:
                if (CyMain.ScreenFilterController.IsFading())
                {
                    // We're in the middle of a transition; disallow button presses during this time.
                    return;
                }

                DoQuit();
                break;

            case BUTTON_ID_UNDO:
                ACSoundMgr.PlaySoundClip("UIButtonBackward", false);
                CyMain.CommandMgr.UndoCommand();
                break;

            case BUTTON_ID_REDO:
                ACSoundMgr.PlaySoundClip("UIButtonForward", false);
                CyMain.CommandMgr.RedoCommand();
                break;

            // Each mode button sets the grid mode and refreshes the highlight.
            case BUTTON_ID_MODE_ADD:
                ACSoundMgr.PlaySoundClip("UIButtonForward", false);

                CyMain.GridController.CurrentMode = GridController.Mode.AddBlocks;
                RefreshIcons();
                break;

            case BUTTON_ID_MODE_DELETE:
                ACSoundMgr.PlaySoundClip("UIButtonForward", false);

                CyMain.GridController.CurrentMode = GridController.Mode.EraseBlocks;
                RefreshIcons();
                break;

            case BUTTON_ID_MODE_EYEDROPPER:
                ACSoundMgr.PlaySoundClip("UIButtonForward", false);

                CyMain.GridController.CurrentMode = GridController.Mode.EyeDropper;
                RefreshIcons();
                break;
        }
    }

    private void BackToEditorSelect(bool playSound)
    {
        if (playSound)
        {
            ACSoundMgr.PlaySoundClip("UIButtonBackward", false);
        }

        CyMain.ScreenFilterController.FadeOut(0.2f, ToEditorSelectEnd);
    }

    /// <summary>
    /// Empties both the block data and the editing grid for a new model.
    /// </summary>
    private void NewModel()
    {
        CyMain.TEMP_ClearBlockData();
        CyMain.GridController.ClearGrid();
    }

    /// <summary>
    /// Loads the file into the block data and rebuilds the grid from the same parsed data, so both
    /// agree.
    /// </summary>
    private void LoadModel(string path)
    {
        byte[] bytes = BlockIO.ReadFile(path);
        BlockFormat.Data data = BlockReader.Read(bytes);
        CyMain.TEMP_LoadBlockData(data);
        CyMain.GridController.RebuildGrid(data);
    }

    /// <summary>
    /// Highlights the active mode's sprite with its glow effect and turns the other two off and
    /// white; the active sprite's colour is not set here. Any other mode is only logged.
    /// </summary>
    private void RefreshIcons()
    {
        if (CyMain.GridController.CurrentMode == GridController.Mode.AddBlocks)
        {
            _addModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = true;
            _eraseModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;
            _eyeDropperModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;

            _eraseModeSprite.color = Color.white;
            _eyeDropperModeSprite.color = Color.white;
        }
        else if (CyMain.GridController.CurrentMode == GridController.Mode.EraseBlocks)
        {
            _eraseModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = true;
            _addModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;
            _eyeDropperModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;

            _addModeSprite.color = Color.white;
            _eyeDropperModeSprite.color = Color.white;
        }
        else if (CyMain.GridController.CurrentMode == GridController.Mode.EyeDropper)
        {
            _eyeDropperModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = true;
            _addModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;
            _eraseModeSprite.GetComponent<CyUITextureGlowEffect>().enabled = false;

            _addModeSprite.color = Color.white;
            _eraseModeSprite.color = Color.white;
        }
        else
        {
            Debug.Log("Unhandled mode: " + CyMain.GridController.CurrentMode);
        }
    }

    private void DoQuit()
    {
        // Goes straight back when there is nothing to save: the block data is empty or no command
        // has run since activation.
        if (CyMain.TEMP_IsBlockDataEmpty() || !_needsSave)
        {
            BackToEditorSelect(true);
            return;
        }

        ACSoundMgr.PlaySoundClip("UIButtonBackward", false);
        // Otherwise asks through the dialog, with OnSaveDialogClose handling the answer.
        CyUiUtil.ShowSaveModelDialog(_confirmDialog, OnDialogOpen, OnSaveDialogClose, YES);
    }

    /// <summary>
    /// Called when we're fading out and preparing to go to the model selection panel.
    /// </summary>
    private void ToEditorSelectEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-EditorSelect");
    }

    /// <summary>
    /// Tells OnActivate how to prepare the block data.
    /// </summary>
    private enum StartMode
    {
        None,
        CreateNew,
        EditExisting
    }
}
