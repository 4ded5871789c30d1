/*
 * Runs the options panel. The first time it is activated, it checks the panel's hierarchy to
 * choose between a label-based layout and a sprite-based layout, and caches the labels it will
 * need. Each toggle flips a stored preference, saves it at once and then calls RefreshIcons, which
 * redraws everything from the saved prefs rather than from local state. A face-cam permission
 * callback is registered on activation and removed on deactivation; a denial turns the face-cam
 * pref back off. The backdrop setup reuses CyUiPanelMain.EnableSimplePlayer and its camera
 * constants, and leaving always fades back to Panel-Main.
 */
using System;
using System.Collections;
using UnityEngine;
using Uzu;

// A UI Panel associated with Settings.ngui.
public class CyUiPanelOptions : UiPanel
{
  [SerializeField] private CySimpleCamera      _camera = null;
  [SerializeField] private CySimplePlayer      _player = null;
  [SerializeField] private UISprite            _rotationIconLeft;
  [SerializeField] private UISprite            _rotationIconRight;
  [SerializeField] private UISprite            _soundIconSprite;
  [SerializeField] private UISprite            _controlsIconSprite;
  [SerializeField] private UILabel             _recordReplaysLabel = null;
  [SerializeField] private UILabel             _recordFaceCamLabel = null;
  [SerializeField] private GameObject          _recordFaceCamObject = null;
  [SerializeField] private CyUiDialogBox2      _resetScoreDialog = null;
  [SerializeField] private CyUiDialogBox2      _singleButtonDialog = null;
  /// <summary>
  /// Makes the hierarchy lookup run only once; the layout chosen on first activation then stays for
  /// the life of the panel.
  /// </summary>
  private Boolean                              _areReferenceObjectsInitialized = false;
  private UILabel                              _controlsLabel;
  private UILabel                              _soundLabel;
  private UILabel                              _displayLabel;
  /// <summary>
  /// True when the controls button has a Label child. It selects the branch RefreshIcons takes and
  /// whether DoToggleControls animates the rotation icons.
  /// </summary>
  private Boolean                              _useLabelUI;
  private CyUiNavHelper                        _navHelper;

  /// <summary>
  /// Public; OnResetScoreDialogClose resets scores only when the pressed button's name equals this
  /// value.
  /// </summary>
  public const String RESET_SCORE_BUTTON_NAME       = "OK";

  // UiPanel override(s).
  protected override void Awake()
  {
    base.Awake();

    _navHelper = new CyUiNavHelper(gameObject);
  }

  // UiPanel override(s).
  public override void OnActivate()
  {
    // Registered on every activation and paired with the unregister call in OnDeactivate, so
    // permission results reach only the active panel.
    CyRecordingService.RegisterFaceCamPermissionCallback(OnFaceCamRecordingPermissions);

    if (!_areReferenceObjectsInitialized)
    {
      // NOTE: need to check to see that the label gameObject exists.
      // If it doesn't, then we know we're using the sprites instead of label UI.
      // This allows us to look at this UI different without breaking the panel code.
      Transform textChild = Uzu.Util.FindInChildren(CachedXform, BUTTON_ID_CONTROLS, true).FindChild("Label");

      if (textChild == null)
      {
        _useLabelUI = false;
      }
      else
      {
        _useLabelUI = true;
        _controlsLabel  = textChild.GetComponent<UILabel>();
        // In the label layout the sound button must also have a Label, while the display button is
        // optional; _displayLabel stays null without it, and RefreshIcons checks for that.
        _soundLabel     = Uzu.Util.FindInChildren(CachedXform, BUTTON_ID_SOUND, true).FindChild("Label").GetComponent<UILabel>();

        Transform displayButton = Uzu.Util.FindInChildren(CachedXform, BUTTON_ID_DISPLAY, true);
        if (displayButton != null)
        {
          _displayLabel = displayButton.FindChild("Label").GetComponent<UILabel>();
        }
      }

      _areReferenceObjectsInitialized = true;
    }

    // Same backdrop setup as CyUiPanelMain.OnActivate, so moving between the two panels keeps the
    // same scene and camera pulse.
    CyMain.ScreenFilterController.FadeIn(0.2f);

    // Load the Main.ngui level as the background (without setting it as the active level).
    CyMain.LevelController.LoadLevel(CyLevels.MAIN_MENU, CyPhaseId.PHASE_1);
    CyMain.LevelController.LoadMenuBlockConfig();

    CyUiPanelMain.EnableSimplePlayer(_player, _camera, true);
    _player.Reset();

    _camera.DoImmediatePositionSnap = true;
    _camera.AutoRotate = true;
    _camera.EnableFOVPulse(CyUiPanelMain.CAMERA_BASE_FOV, CyUiPanelMain.CAMERA_SCALE_FACTOR, CyUiPanelMain.CAMERA_TIME_SCALE);

    CyPlayerMgr.LocalPlayer.SetModelVisibility(false);
    CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(false);

    // Redraws last, so labels and icons match the saved prefs as soon as the panel appears.
    RefreshIcons();
  }

  // UiPanel override(s).
  public override void OnDeactivate()
  {
    _camera.DisableFOVPulse();
    _camera.AutoRotate = false;

    CyUiPanelMain.EnableSimplePlayer(_player, _camera, false);

    CyRecordingService.UnregisterFaceCamPermissionCallback(OnFaceCamRecordingPermissions);
  }

  // UiPanel override(s).
  public override void OnPress(UiWidget widget, bool isPressed)
  {
    if (CyMain.ScreenFilterController.IsFading())
    {
      return;
    }

    if (isPressed)
    {
      OnPressStart(widget);
    }
  }

  /************************************************************************************************/
  /*!
      \brief
        Invoked when a widget is pressed.
  */
  /************************************************************************************************/
  void OnPressStart(UiWidget widget)
  {
    CyUiUtil.PlayWidgetPressAnimation(widget);
    ACSoundMgr.PlaySoundClip("UIButtonForward", false, 0.0f);

    switch (widget.name)
    {
      case BUTTON_ID_BACK:
        BackToMainMenu();
        break;

      case BUTTON_ID_CONTROLS:
        DoToggleControls();
        break;

      case BUTTON_ID_RECORD_REPLAYS:
        // When recording is unsupported, the pref is left untouched and only an explanatory dialog
        // is shown; face cam below follows the same pattern.
        if (!CyRecordingService.IsRecordingSupported)
        {
          CyUiUtil.ShowSingleButtonDialog(_singleButtonDialog,
                                          "REPLAYS ARE [3d9cca]NOT SUPPORTED[-]\nON YOUR DEVICE.",
                                          OnDialogOpen,
                                          OnSingleButtonDialogClose);
        }
        else
        {
          DoToggleRecordReplays();
        }
        break;

      case BUTTON_ID_RECORD_FACECAM:
        if (!CyRecordingService.IsFaceCamSupported)
        {
          CyUiUtil.ShowSingleButtonDialog(_singleButtonDialog,
                                          "FACECAM RECORDING IS\n[3d9cca]NOT SUPPORTED[-] ON YOUR DEVICE.",
                                          OnDialogOpen,
                                          OnSingleButtonDialogClose);
        }
        else
        {
          DoToggleFaceCam();
        }
        break;

      case BUTTON_ID_SOUND:
        DoToggleSound();
        break;

      case BUTTON_ID_RESET:
        CyUiUtil.ShowResetScoreDialog(_resetScoreDialog, OnDialogOpen, OnResetScoreDialogClose);
        break;

      case BUTTON_ID_DISPLAY:
        DoToggleDisplay();
        break;
    }
  }

  void DoToggleControls()
  {
    // Read, negate, write, save. For example, a stored false becomes true, is saved, and
    // RefreshIcons then shows "CONTROLS: INVERTED" or the invert sprite.
    Boolean toggledValue = !CyMain.Prefs.IsInputInverted();
    CyMain.Prefs.SetInputInverted(toggledValue);
    CyMain.Prefs.Save();

    RefreshIcons();

    // Only the left icon gets a completion callback, so OnRotationIconScaleUpDone runs once and
    // scales both icons back down.
    if (_useLabelUI)
    {
      CyUiUtil.RotationIconScaleUp(_rotationIconLeft, true, OnRotationIconScaleUpDone);
      CyUiUtil.RotationIconScaleUp(_rotationIconRight, false, null);
    }
  }

  void DoToggleSound()
  {
    // The mute flag is flipped first and the pref stores its inverse: muting saves sound as
    // disabled, so RefreshIcons shows "SOUND: OFF".
    ACSoundMgr.IsMute = !ACSoundMgr.IsMute;

    CyMain.Prefs.SetSoundEnabled(!ACSoundMgr.IsMute);
    CyMain.Prefs.Save();

    RefreshIcons();
  }

  void DoToggleRecordReplays()
  {
    Boolean toggledValue = !CyMain.Prefs.IsRecordReplayEnabled();
    CyMain.Prefs.SetRecordReplayEnabled(toggledValue);
    CyMain.Prefs.Save();

    RefreshIcons();
  }

  void DoToggleFaceCam()
  {
    Boolean toggledValue = !CyMain.Prefs.IsRecordFaceCamEnabled();
    CyMain.Prefs.SetRecordFaceCamEnabled(toggledValue);
    CyMain.Prefs.Save();

    RefreshIcons();
  }

  /// <summary>
  /// Only a denial is handled: the face-cam pref is forced off and saved, the display is refreshed
  /// to show OFF, and a dialog is shown. A grant changes nothing.
  /// </summary>
  void OnFaceCamRecordingPermissions(Boolean isGranted)
  {
    if (!isGranted)
    {
      CyMain.Prefs.SetRecordFaceCamEnabled(false);
      CyMain.Prefs.Save();

      RefreshIcons();

      CyUiUtil.ShowSingleButtonDialog(_singleButtonDialog, String.Empty, OnDialogOpen, OnSingleButtonDialogClose);
    }
  }

  void DoToggleDisplay()
  {
    Screen.fullScreen = !Screen.fullScreen;

    // Labels are redrawn one frame later through RefreshIconsDelayed instead of straight away.
    StartCoroutine(RefreshIconsDelayed());
  }

  void OnRotationIconScaleUpDone()
  {
    CyUiUtil.RotationIconScaleDown(_rotationIconLeft);
    CyUiUtil.RotationIconScaleDown(_rotationIconRight);
  }

  bool IsDialogOpen()
  {
    return (_resetScoreDialog.IsVisible || _singleButtonDialog.IsVisible);
  }

  private void OnDialogOpen()
  {
    _navHelper.OnDialogOpened();
  }

  private void OnDialogClose()
  {
    _navHelper.OnDialogClosed();
  }

  #region Dialog Callbacks
  private void OnSingleButtonDialogClose(String buttonName)
  {
    OnDialogClose();
  }

  private void OnResetScoreDialogClose(String buttonName)
  {
    if (buttonName == RESET_SCORE_BUTTON_NAME)
    {
      CyUiUtil.ResetScores();
    }
    
    OnDialogClose();
  }
  #endregion // Dialog Callbacks

  /// <summary>
  /// Waits one frame so Screen.fullScreen is read after Unity has applied the display switch, which
  /// it does at the end of the frame.
  /// </summary>
  IEnumerator RefreshIconsDelayed()
  {
    yield return null;

    RefreshIcons();
  }

  void RefreshIcons()
  {
    // In the label layout only the controls, sound and display labels are updated. The replay and
    // face-cam widgets are updated only in the sprite layout below.
    if (_useLabelUI)
    {
      _controlsLabel.text = (CyMain.Prefs.IsInputInverted()) ? "CONTROLS: INVERTED" : "CONTROLS: NORMAL";
      CyUiUtil.SetRotationIcons(_rotationIconLeft, _rotationIconRight, true);

      _soundLabel.text = (CyMain.Prefs.IsSoundEnabled()) ? "SOUND: ON" : "SOUND: OFF";

      if (_displayLabel != null)
      {
        _displayLabel.text = (Screen.fullScreen) ? "DISPLAY: FULLSCREEN" : "DISPLAY: WINDOWED";
      }
    }
    else
    {
      // Update Volume Icon Sprite
      if (CyMain.Prefs.IsSoundEnabled())
      {
        _soundIconSprite.spriteName = "icon_sound_on";
      }
      else
      {
        _soundIconSprite.spriteName = "icon_sound_off";
      }

      if (CyMain.Prefs.IsInputInverted())
      {
        _controlsIconSprite.spriteName = "icon_controls_invert";
      }
      else
      {
        _controlsIconSprite.spriteName = "icon_controls_normal";
      }

      // The face-cam row is shown only while replay recording is enabled, and the next block reads
      // that active state.
      if (CyMain.Prefs.IsRecordReplayEnabled())
      {
        _recordReplaysLabel.text = "ON";
        _recordFaceCamObject.SetActive(true);
      }
      else
      {
        _recordReplaysLabel.text = "OFF";
        _recordFaceCamObject.SetActive(false);
      }

      // Whenever face cam is on and its row is visible, each refresh requests permission. A denial
      // comes back through OnFaceCamRecordingPermissions, which saves the pref as off and
      // refreshes again; that refresh then takes the OFF branch and makes no new request.
      if (_recordFaceCamObject.activeSelf)
      {
        if (CyMain.Prefs.IsRecordFaceCamEnabled())
        {
          _recordFaceCamLabel.text = "ON";
          CyRecordingService.RequestFaceCamPermission();
        }
        else
        {
          _recordFaceCamLabel.text = "OFF";
        }
      }
    }
  }

  public override void OnUpdate()
  {
    // Input is ignored while a dialog is open. Unlike the main menu, back or cancel here returns
    // to the main menu directly instead of asking to quit.
    if (IsDialogOpen())
    {
      return;
    }

    if (CyUiUtil.CheckSelectButton())
    {
      UiWidget pressedWidget = CyUiUtil.GetSelectedWidget(_navHelper.MainWindowNavGroup);
      if (pressedWidget != null)
      {
        OnPressStart(pressedWidget);
      }
    }

    if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton()))
    {
      BackToMainMenu();
    }
  }

  /// <summary>
  /// Plays the backward sound and fades out over 0.2 seconds; ToMainMenuEnd then switches to
  /// Panel-Main.
  /// </summary>
  void BackToMainMenu()
  {
    ACSoundMgr.PlaySoundClip("UIButtonBackward", false, 0.0f);
    CyMain.ScreenFilterController.FadeOut(0.2f, ToMainMenuEnd);
  }

  void ToMainMenuEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-Main");
  }

  #region UI Button Names
  /// <summary>
  /// Each value must equal a button GameObject name, because OnPressStart matches on widget.name
  /// and the Awake-time hierarchy lookup searches by the controls, sound and display names.
  /// </summary>
  private const String BUTTON_ID_BACK               = "Button-Back";
  private const String BUTTON_ID_CONTROLS           = "Button-Controls";
  private const String BUTTON_ID_RECORD_REPLAYS     = "Button-RecordReplays";
  private const String BUTTON_ID_RECORD_FACECAM     = "Button-RecordFaceCam";
  private const String BUTTON_ID_SOUND              = "Button-Sound";
  private const String BUTTON_ID_RESET              = "Button-Reset";
  private const String BUTTON_ID_DISPLAY            = "Button-Display";
  #endregion // UI Button Names
}
