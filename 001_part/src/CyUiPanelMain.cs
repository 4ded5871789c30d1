/*
 * Runs the main menu panel. On activation it fades in, starts the menu music, loads the main menu
 * level as a backdrop, swaps the simple player and camera in for the full ones and starts the
 * camera's field-of-view pulse; deactivation undoes the camera and player part. Touch presses
 * (OnPress) and navigation-select presses (OnUpdate) both go to OnPressStart, which maps the
 * widget's name either to a fade-out-then-change-panel sequence or to a direct service call. Every
 * dialog shown here is opened with OnDialogOpen and closed through OnDialogClose, so the shared
 * nav helper stays in step, and OnUpdate ignores input while either dialog is visible.
 */
using System;
using UnityEngine;
using Uzu;

// A UI Panel associated with Main.ngui.
public class CyUiPanelMain : UiPanel
{
  /// <summary>
  /// Public so CyUiPanelOptions can pass the same three values to EnableFOVPulse and the backdrop
  /// camera pulses the same way on both panels.
  /// </summary>
  public const float                    CAMERA_BASE_FOV = 80.0f;
  public const float                    CAMERA_SCALE_FACTOR = 1.2f;
  public const int                      CAMERA_TIME_SCALE = 16;
  [SerializeField] private UISprite     _gameCenterIconSprite;
  [SerializeField] private CySimpleCamera                    _camera = null;
  [SerializeField] private CySimplePlayer               _player = null;
  [SerializeField] private CyUiDialogBox2               _quitDialog = null;
  [SerializeField] private CyUiDialogBox2               _comingSoonDialog = null;
  private CyUiNavHelper                 _navHelper;
  /// <summary>
  /// Set true in OnInitialize and cleared during the first OnActivate, so the startup-count dialogs
  /// are considered at most once per initialization.
  /// </summary>
  private bool                          _isFirstDisplay;

  void OnApplicationPause(bool pauseStatus)
  {
    // Unity passes false when the app resumes; the icon is redrawn and authentication retried
    // then, and OnAuthentication redraws the icon again once the result arrives.
    if (!pauseStatus)
    {
      RefreshIcons();
      CyMain.GameService.Authenticate(OnAuthentication);
    }
  }

  // UiPanel override(s).
  public override void OnInitialize()
  {
    // The result comes back through OnAuthentication, which refreshes the leaderboard icon.
    CyMain.GameService.Authenticate(OnAuthentication);
    CyMain.SocialService.Authenticate();
    _isFirstDisplay = true;
  }

  // UiPanel override(s).
  protected override void Awake()
  {
    base.Awake();

    _navHelper = new CyUiNavHelper(gameObject);
  }

  /// <summary>
  /// The success flag is not used here; RefreshIcons lets SetLeaderboardIcon decide what to show.
  /// </summary>
  private void OnAuthentication(bool success)
  {
    RefreshIcons();
  }

  // UiPanel override(s).
  public override void OnPress(UiWidget widget, bool isPressed)
  {
    // Presses are dropped during a screen fade, so a second press cannot start another ChangePanel
    // while a transition is running.
    if (CyMain.ScreenFilterController.IsFading())
    {
      return;
    }

    if (isPressed)
    {
      OnPressStart(widget);
    }
  }

  // UiPanel override(s).
  public override void OnActivate()
  {
    CyMain.ScreenFilterController.FadeIn(0.2f);
    CyMain.AudioController.PlayMenuBgm();

    RefreshIcons();

    // Load the Main.ngui level as the background (without setting it as the active level).
    CyMain.LevelController.LoadLevel(CyLevels.MAIN_MENU, CyPhaseId.PHASE_1);
    CyMain.LevelController.LoadMenuBlockConfig();

    // Turns the simple player and camera on and their full CyPlayer and CyFollowCamera
    // counterparts off before the player is reset and the camera configured.
    EnableSimplePlayer(_player, _camera, true);
    _player.Reset();
    
    _camera.DoImmediatePositionSnap = true;
    _camera.AutoRotate = true;
    _camera.EnableFOVPulse(CAMERA_BASE_FOV, CAMERA_SCALE_FACTOR, CAMERA_TIME_SCALE);

    CyPlayerMgr.LocalPlayer.SetModelVisibility(false);
    CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(false);

    // The count comes from prefs: a value of 1 shows the new-feature dialog, a value of 3 shows
    // the rate dialog, and any other value shows nothing.
    if (_isFirstDisplay)
    {
      // Show a "New Feature" dialog, only once for new users.
      Int32 startupCount = CyMain.Prefs.GetAppStartupCount();
      if (startupCount == 1)
      {
        CyUiUtil.ShowSingleButtonDialog(_comingSoonDialog,
                                        "! NEW !\nCREATE YOUR OWN\nCUSTOM PLAYER MODELS\nIN THE NEW [3d9cca]EDITOR[-] !",
                                        OnDialogOpen,
                                        OnComingSoonDialogClose);
      }
      else if (startupCount == 3)
      {
        // The rate dialog reuses the _quitDialog box; its result is handled by OnRateDialogClose
        // rather than OnQuitDialogClose.
        CyUiUtil.ShowRateDialog(_quitDialog, OnDialogOpen, OnRateDialogClose);
      }

      _isFirstDisplay = false;
    }

    // Face cam is switched off whenever the main menu is activated.
    if (CyRecordingService.IsFaceCamEnabled())
    {
      CyRecordingService.DisableFaceCam();
    }
  }

  // UiPanel override(s).
  public override void OnDeactivate()
  {
    _camera.DisableFOVPulse();
    _camera.AutoRotate = false;

    EnableSimplePlayer(_player, _camera, false);
  }

  /// <summary>
  /// Static so the options panel can reuse it. Exactly one of each pair ends up enabled: simple
  /// player or CyPlayer, simple camera or CyFollowCamera. Both GameObjects must carry the full
  /// components, because a missing one makes GetComponent return null and the enabled assignment
  /// throw.
  /// </summary>
  public static void EnableSimplePlayer(CySimplePlayer player, CySimpleCamera camera, bool isEnabled)
  {
    player.enabled = isEnabled;
    CyPlayer fullplayer = player.gameObject.GetComponent<CyPlayer>();
    fullplayer.enabled = !isEnabled;

    camera.enabled = isEnabled;
    CyFollowCamera fullcamera = camera.gameObject.GetComponent<CyFollowCamera>();
    fullcamera.enabled = !isEnabled;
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

    // Matches on the widget GameObject's name, so scene object names must equal the BUTTON_ID
    // constants; any other name only plays the press animation.
    switch (widget.name)
    {
      case BUTTON_ID_OPTIONS:
        ChangePanel(ToOptionsEnd);
        break;
      case BUTTON_ID_CREDITS:
        ChangePanel(ToCreditsEnd);
        break;
      case BUTTON_ID_PLAY:
        ChangePanel(ToLevelSelectEnd);
        break;
      case BUTTON_ID_ACHIEVEMENTS:
        // Achievements open only while the game service is available. Otherwise the forward sound
        // is played here, since ChangePanel is not used on this path, and an error dialog is
        // shown.
        if (CyMain.GameService.IsAvailable())
        {
          CyMain.GameService.ShowAchievements();
        }
        else
        {
          ACSoundMgr.PlaySoundClip("UIButtonForward", false, 0.0f);
          CyUiUtil.ShowSingleButtonDialog(_comingSoonDialog,
                                          "UNABLE TO CONNECT TO\nONLINE SERVICES.",
                                          OnDialogOpen,
                                          OnComingSoonDialogClose);
        }
        break;
      case BUTTON_ID_FEEDBACK:
        Uzu.Misc.ShowMailComposer("feedback@studio.example", EMAIL_SUBJECT_LINE, "Tell us what you think.", false);
        break;
      case BUTTON_ID_EDITOR:
        ChangePanel(ToEditorSelectEnd);
        break;
      case BUTTON_ID_RATE:
        CyUiUtil.ShowRatingView();
        break;
      case BUTTON_ID_EVERYPLAY:
        CyRecordingService.ShowGameChannel();
        break;
      case BUTTON_ID_INSTRUCTIONS:
        ChangePanel(ToInstructionsEnd);
        break;
      case BUTTON_ID_DEBUG_OPTIONS:
        ChangePanel(ToDebugOptionsEnd);
        break;
    }
  }

  public override void OnUpdate()
  {
    // While a dialog is open, all panel input is ignored, including select, back and cancel.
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

    // Back or cancel opens the quit dialog instead of leaving the panel; it is skipped during a
    // fade, just as OnPress is.
    if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton()))
    {
      ACSoundMgr.PlaySoundClip("UIButtonBackward", false, 0.0f);
      CyUiUtil.ShowQuitAppDialog(_quitDialog, OnDialogOpen, OnQuitDialogClose);
    }
  }

  void RefreshIcons()
  {
    CyUiUtil.SetLeaderboardIcon(_gameCenterIconSprite);
  }

  bool IsDialogOpen()
  {
    // Checks both dialog boxes; _quitDialog also covers the rate dialog, since both use that box.
    return (_quitDialog.IsVisible || _comingSoonDialog.IsVisible);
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
  private void OnComingSoonDialogClose(String buttonName)
  {
    OnDialogClose();
  }

  private void OnRateDialogClose(String buttonName)
  {
    // The button name is compared with the literal label text, so it must match what the rate
    // dialog's button shows.
    if (buttonName == "RATE US !")
    {
      CyUiUtil.ShowRatingView();
    }
    
    OnDialogClose();
  }

  private void OnQuitDialogClose(String buttonName)
  {
    // Only "YES" quits; any other button just closes the dialog and restores navigation.
    if (buttonName == "YES")
    {
      Application.Quit();
    }
    
    OnDialogClose();
  }
  #endregion // Dialog Callbacks

  #region Button Map Init Commands
  /// <summary>
  /// Plays the forward sound and fades out over 0.2 seconds; the callback then switches the owner
  /// manager's current panel, and OnPress rejects presses until the fade is done.
  /// </summary>
  void ChangePanel(System.Action onCompleteCallback)
  {
    ACSoundMgr.PlaySoundClip("UIButtonForward", false, 0.0f);
    CyMain.ScreenFilterController.FadeOut(0.2f, onCompleteCallback);
  }

  void ToLevelSelectEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-LevelSelect");
  }

  void ToCreditsEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-Credit");
  }

  void ToInstructionsEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-Instructions");
  }

  void ToEditorSelectEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-EditorSelect");
  }

  void ToDebugOptionsEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-DebugOptions");
  }

  void ToOptionsEnd()
  {
    OwnerManager.ChangeCurrentPanel("Panel-Options");
  }
  #endregion // Button Map Init Commands

  #region UI Button Names
  /// <summary>
  /// Each value must equal the name of a button GameObject in the panel, because OnPressStart
  /// matches on widget.name.
  /// </summary>
  private const String BUTTON_ID_ACHIEVEMENTS       = "Button-Achievements";
  private const String BUTTON_ID_CREDITS            = "Button-Credits";
  private const String BUTTON_ID_FEEDBACK           = "Button-Feedback";
  private const String BUTTON_ID_PLAY               = "Button-Play";
  private const String BUTTON_ID_RATE               = "Button-Rate";
  private const String BUTTON_ID_EVERYPLAY          = "Button-EveryPlayWatch";
  private const String BUTTON_ID_DEBUG_OPTIONS      = "Button-DebugOptions";
  private const String BUTTON_ID_OPTIONS            = "Button-Options";
  private const String BUTTON_ID_INSTRUCTIONS         = "Button-Instructions";
  private const String BUTTON_ID_EDITOR               = "Button-Editor";
  #endregion // UI Button Names

  private const String EMAIL_SUBJECT_LINE = "BEAT DRIFT Feedback (Google Play)";
}
