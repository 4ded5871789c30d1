/*
 * Lets the user cycle through the built-in player model and the custom block models found on disk,
 * previewing the selected one in a 3D view and starting creation, editing or deletion of models.
 * The selection is an index where DEFAULT_PLAYER_MODEL_INDEX means the built-in model and 0 to
 * Count-1 index _modelPaths. Each step starts a quick level fade whose callback calls
 * OnModelChanged, which rebuilds the preview, saves the index to preferences and updates the
 * buttons. Keyboard keys and on-screen arrows share an impulse list that OnUpdate repeats every
 * 0.2 seconds while a direction is held. On deactivation the saved choice is loaded onto the local
 * player.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using BlkEdit;
using Uzu;

/// <summary>
/// UI call-back class for the model selection panel. Here the user can browse the available custom player models and
/// create, edit or delete them.
/// </summary>
public class CyUiPanelEditorSelect : UiPanel
{
    /// <summary>
    /// Widget names matched against widget.name in OnPressStart and OnPressEnd.
    /// </summary>
    private const string BUTTON_ID_LEFT = "Button-Left";
    private const string BUTTON_ID_RIGHT = "Button-Right";
    private const string BUTTON_ID_BACK = "Button-Back";
    private const string BUTTON_ID_NEW = "Button-New";
    private const string BUTTON_ID_DELETE = "Button-Delete";
    private const string BUTTON_ID_EDIT = "Button-Edit";

    /// <summary>
    /// Name of the confirming button in the delete dialog; OnDeleteDialogClose deletes only when
    /// the closing button's name equals it.
    /// </summary>
    public const string DELETE_MODEL_BUTTON_NAME = "DELETE";

    [SerializeField]
    private CySimpleCamera _camera = null;
    [SerializeField]
    private CySimplePlayer _player = null;
    [SerializeField]
    private UISprite _rotationIconLeft = null;

    [SerializeField]
    private UISprite _rotationIconRight = null;

    [SerializeField]
    private Transform _modelViewRootXform = null;

    [SerializeField]
    private UIButton _editButton = null;
    [SerializeField]
    private UISprite _editSprite = null;
    [SerializeField]
    private UIButton _deleteButton = null;
    [SerializeField]
    private UISprite _deleteSprite = null;

    [SerializeField]
    private CyUiDialogBox2 _confirmDialog = null;

    private CyUiNavHelper _navHelper;
    /// <summary>
    /// Held directions, newest first. Capacity is ImpulseCount, one slot per direction, and
    /// AddImpulse removes a direction before reinserting it so it never appears twice.
    /// </summary>
    private FixedList<ImpulseType> _impulses = new FixedList<ImpulseType>((int)ImpulseType.ImpulseCount);

    /// <summary>
    /// Seconds since the last repeat step; OnUpdate fires another step once it reaches 0.2 and
    /// resets it whenever no direction is held.
    /// </summary>
    private float _elapsedTime = 0.0f;
    // Directions held by the on-screen arrow buttons; only their release removes them.
    private bool _isLeftButtonHeld = false;
    private bool _isRightButtonHeld = false;

    // Temp.
    [SerializeField]
    private GameObject _defaultPlayerModelObject;

    /// <summary>
    /// Selection value for the built-in model; indices 0 and up name entries in _modelPaths.
    /// </summary>
    private const int DEFAULT_PLAYER_MODEL_INDEX = -1;
    private int _currentModelIndex = DEFAULT_PLAYER_MODEL_INDEX;
    /// <summary>
    /// Custom model file paths as listed by BlockUtil.GetUserBlockFilePaths, refilled by
    /// DoModelPathsRefresh.
    /// </summary>
    private List<string> _modelPaths = new List<string>();

    // -------------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        _navHelper = new CyUiNavHelper(this.gameObject);
    }

    public override void OnActivate()
    {
        CyMain.ScreenFilterController.FadeIn(0.2f);

        _modelViewRootXform.gameObject.SetActive(true);

        _modelViewRootXform.localRotation = Quaternion.identity;

        // Drops impulses left from the previous visit so no direction starts out repeating.
        _impulses.Clear();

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

        // Starts from the saved preference, which DoModelPathsRefresh resets to the built-in model
        // if it is past the end of the refreshed list.
        _currentModelIndex = CyMain.Prefs.GetCustomPlayerModelIndex();
        DoModelPathsRefresh();
        // GetLastActivePath returns and clears the path the workspace last edited or saved, so
        // returning from the editor selects that model; an unmatched path keeps the preference
        // index and logs a warning.
        string path = CyUiPanelEditorWorkspace.GetLastActivePath();
        if (!string.IsNullOrEmpty(path))
        {
            int newIndex = _modelPaths.IndexOf(path);
            if (newIndex >= 0)
            {
                _currentModelIndex = newIndex;
            }
            else
            {
                Debug.LogWarning("Path not found: " + path);
            }
        }

        // Builds the preview for the chosen index right away, without waiting for a fade callback.
        OnModelChanged();
    }

    public override void OnDeactivate()
    {
        _camera.DisableFOVPulse();
        _camera.AutoRotate = false;

        CyUiPanelMain.EnableSimplePlayer(_player, _camera, false);

        _modelViewRootXform.gameObject.SetActive(false);

        CyMain.LevelEffectController.HaltParameterAutoChanges = false;

        // Applies the selection stored by OnModelChanged to the local player when leaving this
        // panel.
        RefreshLoadedPlayerModel();
    }

    public override void OnUpdate()
    {
        // While the confirm dialog is visible, no input or repeat timing is processed.
        if (IsDialogOpen())
        {
            return;
        }

        // Both directions are read only when a "Left" key is defined; a key press moves once
        // immediately and registers the direction for repeating.
        if (CyMain.GameInput.IsKeyDefined("Left"))
        {
            if (CyMain.GameInput.GetKeyDown_Left())
            {
                AddImpulse(ImpulseType.ImpulseLeft);
                PreviousModel();
            }

            // Also releases on !GetKey, unless an arrow button holds the direction, so a key-up
            // missed while a dialog blocked updates cannot leave the impulse stuck.
            if (CyMain.GameInput.GetKeyUp_Left() || (!CyMain.GameInput.GetKey_Left() && !_isLeftButtonHeld))
            {
                RemoveImpulse(ImpulseType.ImpulseLeft);
            }

            if (CyMain.GameInput.GetKeyDown_Right())
            {
                AddImpulse(ImpulseType.ImpulseRight);
                NextModel();
            }
            if (CyMain.GameInput.GetKeyUp_Right() || (!CyMain.GameInput.GetKey_Right() && !_isRightButtonHeld))
            {
                RemoveImpulse(ImpulseType.ImpulseRight);
            }
        }

        if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton()))
        {
            BackToMainMenu();
        }

        // Hold-to-repeat: _impulses[0] is the most recently pressed direction, so with both held
        // the newer one wins. Example: hold Left, then Right; the list is [Right, Left] and steps
        // go right every 0.2 s, and releasing Right leaves [Left] so steps go left again.
        if (_impulses.Count > 0)
        {
            if (_elapsedTime >= 0.2f)
            {
                ImpulseType impulse = _impulses[0];
                if (impulse == ImpulseType.ImpulseLeft)
                {
                    PreviousModel();
                }
                else
                {
                    NextModel();
                }

                _elapsedTime = 0.0f;
            }
            else
            {
                // Time accumulates only on frames without a step, so the first repeat comes at
                // least 0.2 s after the press that reset the timer in AddImpulse.
                _elapsedTime += Time.deltaTime;
            }
        }
        else
        {
            _elapsedTime = 0.0f;
        }
    }

    private bool IsDialogOpen()
    {
        return _confirmDialog.IsVisible;
    }

    /// <summary>
    /// Signals that a widget has been pressed down or released.
    /// </summary>
    public override void OnPress(UiWidget widget, bool isPressed)
    {
        if (isPressed)
        {
            OnPressStart(widget);
        }
        else
        {
            OnPressEnd(widget);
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

                BackToMainMenu();
                break;

            case BUTTON_ID_NEW:
                DoCreate();
                break;

            // Deletion is confirmed through the dialog; OnDeleteDialogClose performs it only for
            // DELETE_MODEL_BUTTON_NAME.
            case BUTTON_ID_DELETE:
                ACSoundMgr.PlaySoundClip("UIButtonBackward", false);
                CyUiUtil.ShowDeleteModelDialog(_confirmDialog, OnDialogOpen, OnDeleteDialogClose);
                break;

            case BUTTON_ID_EDIT:
                DoEdit();
                break;

            // The held flag keeps OnUpdate's key-release check from dropping the impulse while the
            // on-screen arrow is still down.
            case BUTTON_ID_LEFT:
                _isLeftButtonHeld = true;
                AddImpulse(ImpulseType.ImpulseLeft);
                PreviousModel();
                break;
            case BUTTON_ID_RIGHT:
                _isRightButtonHeld = true;
                AddImpulse(ImpulseType.ImpulseRight);
                NextModel();
                break;
        }
    }

    /// <summary>
    /// Releasing an arrow button clears its held flag and stops its repeat; other widgets need no
    /// release handling.
    /// </summary>
    private void OnPressEnd(UiWidget widget)
    {
        switch (widget.name)
        {
            case BUTTON_ID_LEFT:
                _isLeftButtonHeld = false;
                RemoveImpulse(ImpulseType.ImpulseLeft);
                break;
            case BUTTON_ID_RIGHT:
                _isRightButtonHeld = false;
                RemoveImpulse(ImpulseType.ImpulseRight);
                break;
        }
    }

    /// <summary>
    /// Re-reads the custom model list from disk. An index past the new end falls back to the
    /// built-in model; an index still in range now names whatever path is listed at that position.
    /// </summary>
    private void DoModelPathsRefresh()
    {
        _modelPaths.Clear();
        BlockUtil.GetUserBlockFilePaths(_modelPaths);

        if (_currentModelIndex >= _modelPaths.Count)
        {
            _currentModelIndex = DEFAULT_PLAYER_MODEL_INDEX;
        }
    }

    /// <summary>
    /// Static, so it can be called without this panel active; it reads the preference and the file
    /// list itself. The built-in model is used when the index is DEFAULT_PLAYER_MODEL_INDEX or not
    /// below the file count; otherwise the file is read, parsed and loaded as block data, and its
    /// BlockWorld becomes the local player's custom model.
    /// </summary>
    public static void RefreshLoadedPlayerModel()
    {
        List<string> modelPaths = new List<string>();
        BlockUtil.GetUserBlockFilePaths(modelPaths);

        int modelIndex = CyMain.Prefs.GetCustomPlayerModelIndex();

        if (modelIndex == DEFAULT_PLAYER_MODEL_INDEX || modelIndex >= modelPaths.Count)
        {
            CyMain.TEMP_ClearBlockData();
            CyPlayerMgr.LocalPlayer.ChangeToDefaultModel();
        }
        else
        {
            string path = modelPaths[modelIndex];
            byte[] bytes = BlockIO.ReadFile(path);
            BlockFormat.Data data = BlockReader.Read(bytes);
            BlockWorld blockWorld = CyMain.TEMP_LoadBlockData(data);
            CyPlayerMgr.LocalPlayer.ChangeToCustomModel(blockWorld.gameObject);
        }
    }

    /// <summary>
    /// Tells the workspace to start with an empty model, then switches panels when the fade-out
    /// completes.
    /// </summary>
    private void DoCreate()
    {
        CyUiPanelEditorWorkspace.SetStartModeCreateNew();
        ACSoundMgr.PlaySoundClip("UIButtonForward", false);

        CyMain.ScreenFilterController.FadeOut(0.2f, ToEditorWorkspaceEnd);
    }

    /// <summary>
    /// RefreshIcons enables the Edit button only when a custom model is selected; the selected path
    /// is handed to the workspace, which loads it on activation.
    /// </summary>
    private void DoEdit()
    {
        string path = _modelPaths[_currentModelIndex];
        CyUiPanelEditorWorkspace.SetStartModeEditExisting(path);
        ACSoundMgr.PlaySoundClip("UIButtonForward", false);

        CyMain.ScreenFilterController.FadeOut(0.2f, ToEditorWorkspaceEnd);
    }

    /// <summary>
    /// Removes the selected file, then re-reads the list; the unchanged index now selects the next
    /// listed file, or the built-in model if the deleted one was last. Example: with 3 files and
    /// index 2, the list shrinks to 2 and the index becomes DEFAULT_PLAYER_MODEL_INDEX.
    /// </summary>
    private void DoDelete()
    {
        string path = _modelPaths[_currentModelIndex];
        Debug.Log("Deleting model: " + path);
        File.Delete(path);

        DoModelPathsRefresh();
        OnModelChanged();
        RefreshIcons();
    }

    private void OnDialogOpen()
    {
        _navHelper.OnDialogOpened();
    }

    private void OnDialogClose()
    {
        _navHelper.OnDialogClosed();
    }

    /// <summary>
    /// Any other button closes without deleting; RefreshIcons runs in either case to restore the
    /// button states.
    /// </summary>
    private void OnDeleteDialogClose(string buttonName)
    {
        if (buttonName == DELETE_MODEL_BUTTON_NAME)
        {
            DoDelete();
        }

        OnDialogClose();

        RefreshIcons();
    }

    /// <summary>
    /// Moves the direction to the front and restarts the repeat timer, so the newest press drives
    /// repeats.
    /// </summary>
    private void AddImpulse(ImpulseType impulse)
    {
        _elapsedTime = 0.0f;

        RemoveImpulse(impulse);
        _impulses.Insert(0, impulse);
    }

    /// <summary>
    /// The code treats an index equal to Count as not found, so removing an absent direction does
    /// nothing.
    /// </summary>
    private void RemoveImpulse(ImpulseType impulse)
    {
        int index = _impulses.FindIndex(impulse);
        if (index != _impulses.Count)
        {
            _impulses.RemoveAt(index);
        }
    }

    private void BackToMainMenu()
    {
        ACSoundMgr.PlaySoundClip("UIButtonBackward", false);

        CyMain.ScreenFilterController.FadeOut(0.2f, ToMainMenuEnd);
    }

    /// <summary>
    /// Switch to displaying the previous model in the 3D view area.
    /// </summary>
    public void PreviousModel()
    {
        // With inverted input the Left action steps forward instead; NextModel mirrors this.
        if (CyMain.Prefs.IsInputInverted())
        {
            DoNextModel();
            return;
        }

        DoPreviousModel();
    }

    /// <summary>
    /// Switch to displaying the next model in the 3D view area.
    /// </summary>
    public void NextModel()
    {
        if (CyMain.Prefs.IsInputInverted())
        {
            DoPreviousModel();
            return;
        }

        DoNextModel();
    }

    /// <summary>
    /// Moves the selection back one step, wrapping from the built-in model to the last file. The
    /// new model is shown by ToPreviousLevelEnd when the level fade-out callback runs.
    /// </summary>
    private void DoPreviousModel()
    {
        ACSoundMgr.PlaySoundClip("SelectedLevelChanged", false);

        // Fade out level quickly and fade in new model once it's changed.
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, ToPreviousLevelEnd);

        _currentModelIndex--;
        // Cycle order is DEFAULT, 0, 1, ..., Count-1. Example: with 3 files, -1 becomes -2 and
        // wraps to 2, while 0 becomes -1, the built-in model; with no files the index stays -1.
        if (_currentModelIndex < DEFAULT_PLAYER_MODEL_INDEX)
        {
            if (_modelPaths.Count == 0)
            {
                _currentModelIndex = DEFAULT_PLAYER_MODEL_INDEX;
            }
            else
            {
                _currentModelIndex = _modelPaths.Count - 1;
            }
        }
    }

    /// <summary>
    /// Moves the selection forward one step; ToNextLevelEnd shows the result after the fade-out.
    /// </summary>
    private void DoNextModel()
    {
        ACSoundMgr.PlaySoundClip("SelectedLevelChanged", false);

        // Fade out level quickly and fade in new model once it's changed.
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, ToNextLevelEnd);

        _currentModelIndex++;
        // Example: with 3 files, 2 becomes 3 and wraps to the built-in model; with no files, -1
        // becomes 0 and wraps back to -1.
        if (_currentModelIndex >= _modelPaths.Count)
        {
            _currentModelIndex = DEFAULT_PLAYER_MODEL_INDEX;
        }
    }

    /// <summary>
    /// Updates the 3D model view to show the selected model and stores the selection in the preferences.
    /// </summary>
    private void OnModelChanged()
    {
        // Fade-in the level after it's been changed.
        CyMain.ScreenFilterController.FadeInLevelOnly(0.1f);

        // Resets the preview's rotation so each model starts facing the same way.
        _modelViewRootXform.localRotation = Quaternion.identity;

        // For the built-in model, any block data is unloaded and the default object is shown
        // instead.
        if (_currentModelIndex == DEFAULT_PLAYER_MODEL_INDEX)
        {
            CyMain.TEMP_ClearBlockData();
            _defaultPlayerModelObject.SetActive(true);
        }
        else
        {
            _defaultPlayerModelObject.SetActive(false);

            // Loads the file's block data and attaches its BlockWorld under the preview root with
            // the same scale, rotation and OMG_VAL offset the workspace uses.
            string path = _modelPaths[_currentModelIndex];
            byte[] bytes = BlockIO.ReadFile(path);
            BlockFormat.Data data = BlockReader.Read(bytes);
            BlockWorld blockWorld = CyMain.TEMP_LoadBlockData(data);

            blockWorld.CachedXform.parent = _modelViewRootXform;
            blockWorld.CachedXform.localScale = Vector3.one;
            blockWorld.CachedXform.localRotation = Quaternion.identity;
            blockWorld.CachedXform.localPosition = CyUiPanelEditorWorkspace.OMG_VAL;
        }

        // Each change is written to preferences immediately; RefreshLoadedPlayerModel and the next
        // OnActivate read it back.
        CyMain.Prefs.SetCustomPlayerModelIndex(_currentModelIndex);
        CyMain.Prefs.Save();

        RefreshIcons();
    }

    /// <summary>
    /// Edit and Delete act on _modelPaths, so they are disabled while the built-in model is
    /// selected.
    /// </summary>
    private void RefreshIcons()
    {
        CyUiUtil.SetRotationIcons(_rotationIconLeft, _rotationIconRight, false);

        if (_currentModelIndex == DEFAULT_PLAYER_MODEL_INDEX)
        {
            CyUiUtil.SetButtonEnabled(_editButton, _editSprite, false);
            CyUiUtil.SetButtonEnabled(_deleteButton, _deleteSprite, false);
        }
        else
        {
            CyUiUtil.SetButtonEnabled(_editButton, _editSprite, true);
            CyUiUtil.SetButtonEnabled(_deleteButton, _deleteSprite, true);
        }
    }

    /// <summary>
    /// Called when we're fading out to display new model in 3D view.
    /// </summary>
    private void ToPreviousLevelEnd()
    {
        OnModelChanged();
    }

    /// <summary>
    /// Called when we're fading out to display new model in 3D view.
    /// </summary>
    private void ToNextLevelEnd()
    {
        OnModelChanged();
    }

    /// <summary>
    /// Called when we're fading out and preparing to go to main menu panel.
    /// </summary>
    private void ToMainMenuEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-Main");
    }

    /// <summary>
    /// Called when we're fading out and preparing to go to editor workspace panel.
    /// </summary>
    private void ToEditorWorkspaceEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-EditorWorkspace");
    }

    // -----------------------------------------------------------------------------------------------------------------

    private enum ImpulseType
    {
        /// <summary>
        /// Directions for hold-to-repeat; ImpulseCount sizes the impulse list.
        /// </summary>
        ImpulseLeft,
        ImpulseRight,
        ImpulseCount,
    }
}
