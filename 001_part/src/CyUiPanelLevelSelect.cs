/*
 * Runs the level-select screen: a carousel over CyLevels.SELECTABLE_LEVELS in which each step
 * fades the level view out, moves the demo player and changes the index. The fade's callback then
 * reloads the scene, music and labels for the new index. Arrow keys and on-screen arrow buttons
 * push directions into a small impulse list. While a direction is held, OnUpdate repeats the
 * newest one every SCROLL_TIME seconds. The panel also opens leaderboard, social-post and error
 * dialogs, and any open dialog stops all input handling. It requests face-cam recording permission
 * and records a refusal in the prefs.
 */
using System;
using UnityEngine;

public class CyUiPanelLevelSelect : Uzu.UiPanel
{
    private const string BUTTON_ID_ACHIEVEMENTS = "Button-Achievements";
    private const string BUTTON_ID_LEFT = "Button-Left";
    private const string BUTTON_ID_RIGHT = "Button-Right";
    private const string BUTTON_ID_BACK = "Button-Back";
    private const string BUTTON_ID_PLAY = "Button-Play";
    private const string BUTTON_ID_FACEBOOK = "Button-Facebook";
    private const string BUTTON_ID_TWITTER = "Button-Twitter";

    /// <summary>
    /// Used as the auto-repeat interval while a direction is held, and as the duration of the
    /// panel's main fades.
    /// </summary>
    public const float SCROLL_TIME = 0.2f;

    [SerializeField] private CySimpleCamera _camera;
    [SerializeField] private CySimplePlayer _player;
    [SerializeField] private UILabel _levelLabel;
    [SerializeField] private UILabel _bestTimeLabel;
    [SerializeField] private UILabel _progressLabel;
    [SerializeField] private UISprite _gameCenterIconeSprite;
    [SerializeField] private UISprite _rotationIconLeft;
    [SerializeField] private UISprite _rotationIconRight;
    [SerializeField] private CyUiDifficultyDisplay _difficultyDisplay;
    [SerializeField] private GameObject _lockedLevelOverlayObject;
    [SerializeField] private CyUiDialogBox2 _comingSoonDialog;
    [SerializeField] private CyUiDialogBox2 _confirmDialog;
    private CyUiNavHelper _navHelper;
    /// <summary>
    /// Not reset in OnActivate, so coming back to this panel reopens the level that was last
    /// selected.
    /// </summary>
    private int _currentLevelIndex;
    /// <summary>
    /// Time since the last scroll step. It resets whenever a direction is added or the impulse list
    /// empties.
    /// </summary>
    private float _elapsedTime;
    // Directions held by the on-screen arrow buttons; only their release removes them.
    private bool _isLeftButtonHeld;
    private bool _isRightButtonHeld;

    /// <summary>
    /// Holds at most one entry per direction, and entry 0 is the most recently pressed. Its
    /// capacity is ImpulseCount, which is 2.
    /// </summary>
    private Uzu.FixedList<ImpulseType> _impulses = new Uzu.FixedList<ImpulseType>((int)ImpulseType.ImpulseCount);

    private enum ImpulseType
    {
        ImpulseLeft,
        ImpulseRight,
        ImpulseCount
    }

    protected override void Awake()
    {
        base.Awake();
        // Created after base.Awake; the dialog open and close callbacks below rely on it.
        _navHelper = new CyUiNavHelper(gameObject);
    }

    private void OnAuthentication(bool success) {
        RefreshIcons();
    }

    /// <summary>
    /// When the app resumes, the icons are refreshed and authentication is retried; its callback
    /// refreshes them again once the result is known. Pausing turns the face cam off, and resuming
    /// asks for permission again if the prefs still want it and it is not active.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) {
            RefreshIcons();
            CyMain.GameService.Authenticate(OnAuthentication);
        }

        if (pauseStatus) {
            if (CyMain.Prefs.IsRecordReplayEnabled() && CyMain.Prefs.IsRecordFaceCamEnabled()) {
                CyRecordingService.DisableFaceCam();
            }
        } else {
            if (CyMain.Prefs.IsRecordReplayEnabled() && CyMain.Prefs.IsRecordFaceCamEnabled() &&
                    !CyRecordingService.IsFaceCamEnabled()) {
                CyRecordingService.RequestFaceCamPermission();
            }
        }
    }

    public override void OnActivate()
    {
        // Registered here and unregistered in OnDeactivate, so permission results reach this panel
        // only while it is active.
        CyRecordingService.RegisterFaceCamPermissionCallback(OnFaceCamRecordingPermissions);
        CyMain.ScreenFilterController.FadeIn(SCROLL_TIME);
        // Clears directions left held from an earlier visit, so the panel does not start scrolling
        // on its own.
        _impulses.Clear();

        EnableSimplePlayer(true);
        _player.Reset();
        _camera.EnableFOVPulse(100, 1.05f, 4);

        CyPlayerMgr.LocalPlayer.SetModelVisibility(true);
        CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(false);

        // Loads the scene and labels for the remembered index straight away, without waiting for a
        // fade callback.
        OnLevelChanged();
        CyMain.LevelController.LoadMenuBlockConfig();

        // If the prefs no longer want face-cam recording, the face cam is switched off. Otherwise
        // permission is requested only when it is not already enabled.
        if (CyMain.Prefs.IsRecordReplayEnabled() && CyMain.Prefs.IsRecordFaceCamEnabled()) {
            if (!CyRecordingService.IsFaceCamEnabled()) {
                CyRecordingService.RequestFaceCamPermission();
            }
        } else {
            CyRecordingService.DisableFaceCam();
        }

        RefreshIcons();
    }

    public override void OnDeactivate() {
        _camera.DisableFOVPulse();
        EnableSimplePlayer(false);

        CyRecordingService.UnregisterFaceCamPermissionCallback(OnFaceCamRecordingPermissions);
    }

    /// <summary>
    /// Switches the same objects between demo mode and normal mode. The simple player and simple
    /// camera get isEnabled, while CyPlayer and CyFollowCamera get the opposite, so only one of
    /// each pair is ever active.
    /// </summary>
    private void EnableSimplePlayer(bool isEnabled)
    {
        _player.enabled = isEnabled;
        CyPlayer realPlayer = _player.gameObject.GetComponent<CyPlayer>();
        realPlayer.enabled = !isEnabled;

        _camera.enabled = isEnabled;
        CyFollowCamera followCamera = _camera.gameObject.GetComponent<CyFollowCamera>();
        followCamera.enabled = !isEnabled;
    }

    public override void OnUpdate()
    {
        // While either dialog is visible, nothing below runs: no key input, no select or back, and
        // no auto-repeat.
        if (IsDialogOpen()) {
            return;
        }

        // The right-key checks sit inside this same block, so keyboard directions are read only
        // when a key named Left is defined.
        if (CyMain.GameInput.IsKeyDefined("Left"))
        {
            // A key-down steps once right away. It also puts the direction at the front, so the
            // auto-repeat below continues it.
            if (CyMain.GameInput.GetKeyDown_Left())
            {
                AddImpulse(ImpulseType.ImpulseLeft);
                PreviousLevel();
            }

            // Also removes the direction when the key is no longer held and no arrow button holds
            // it, so a missed key-up cannot leave it scrolling forever.
            if (CyMain.GameInput.GetKeyUp_Left() || (!CyMain.GameInput.GetKey_Left() && !_isLeftButtonHeld))
            {
                RemoveImpulse(ImpulseType.ImpulseLeft);
            }

            if (CyMain.GameInput.GetKeyDown_Right())
            {
                AddImpulse(ImpulseType.ImpulseRight);
                NextLevel();
            }

            if (CyMain.GameInput.GetKeyUp_Right() || (!CyMain.GameInput.GetKey_Right() && !_isRightButtonHeld))
            {
                RemoveImpulse(ImpulseType.ImpulseRight);
            }
        }

        if (!CyMain.ScreenFilterController.IsFading() && CyUiUtil.CheckSelectButton()) {
            PlaySelectedLevel();
        }

        if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton())) {
            BackToMainMenu();
        }

        // Auto-repeat works on entry 0 only. For example, if Right is held from t=0, NextLevel
        // runs at once, _elapsedTime grows by deltaTime each frame, and on the first frame it is
        // at least 0.2 another NextLevel runs and the timer goes back to 0. If Left is pressed
        // while Right is still held, Left moves to the front and takes over.
        if (_impulses.Count > 0)
        {
            if (_elapsedTime >= SCROLL_TIME)
            {
                ImpulseType impulse = _impulses[0];
                if (impulse == ImpulseType.ImpulseLeft)
                {
                    PreviousLevel();
                }
                else
                {
                    NextLevel();
                }
                _elapsedTime = 0.0f;
            }
            else
            {
                _elapsedTime += Time.deltaTime;
            }
        }
        else
        {
            _elapsedTime = 0.0f;
        }
    }

    private bool IsDialogOpen() {
        return _comingSoonDialog.IsVisible || _confirmDialog.IsVisible;
    }

    /// <summary>
    /// Unlike the other panels, no fade check is made here. The checks happen per button in
    /// OnPressStart, so arrow presses still register during the short level fades.
    /// </summary>
    public override void OnPress(Uzu.UiWidget widget, bool isPressed)
    {
        if (isPressed) {
            OnPressStart(widget);
        } else {
            OnPressEnd(widget);
        }
    }

    private void OnPressStart(Uzu.UiWidget widget)
    {
		CyUiUtil.PlayWidgetPressAnimation(widget);

		switch (widget.name) {
            case BUTTON_ID_BACK:
                if (CyMain.ScreenFilterController.IsFading()) {
                    return;
                }
                BackToMainMenu();
                break;
            case BUTTON_ID_PLAY:
                if (CyMain.ScreenFilterController.IsFading()) {
                    return;
                }
                PlaySelectedLevel();
                break;
            // The held flag stops OnUpdate from removing this direction just because no key is
            // down. Only the button's release in OnPressEnd clears it.
            case BUTTON_ID_LEFT:
                _isLeftButtonHeld = true;
                AddImpulse(ImpulseType.ImpulseLeft);
                PreviousLevel();
                break;
            case BUTTON_ID_RIGHT:
                _isRightButtonHeld = true;
                AddImpulse(ImpulseType.ImpulseRight);
                NextLevel();
                break;
            case BUTTON_ID_ACHIEVEMENTS:
                if (CyMain.ScreenFilterController.IsFading()) {
                    return;
                }
                // The leaderboard opened is the one for the currently selected level's Id. When
                // the service is unavailable, the coming-soon dialog shows an error instead.
                if (CyMain.GameService.IsAvailable()) {
                    CyLevelDesc desc = GetCurrentLevelDesc();
                    CyMain.GameService.ShowLeaderboard(desc.Id);
                } else {
                    ACSoundMgr.PlaySoundClip("UIButtonForward");
                    CyUiUtil.ShowSingleButtonDialog(_comingSoonDialog, "UNABLE TO CONNECT TO\nONLINE SERVICES.", OnDialogOpen, OnComingSoonDialogClose);
                }
                break;
            case BUTTON_ID_FACEBOOK:
                ACSoundMgr.PlaySoundClip("UIButtonForward");
                CyUiUtil.ShowConfirmFacebookPostDialog(_confirmDialog, OnDialogOpen, OnFacebookConfirmDialogClose);
                break;
            case BUTTON_ID_TWITTER:
                ACSoundMgr.PlaySoundClip("UIButtonForward");
                CyUiUtil.ShowConfirmTwitterPostDialog(_confirmDialog, OnDialogOpen, OnTwitterConfirmDialogClose);
                break;
        }
    }

    private void OnPressEnd(Uzu.UiWidget widget)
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

    private void OnDialogOpen() {
        _navHelper.OnDialogOpened();
    }

    private void OnDialogClose() {
        _navHelper.OnDialogClosed();
    }

    /// <summary>
    /// This overload matches the close callbacks that pass a button name. The name is ignored.
    /// </summary>
    private void OnDialogClose(string buttonName) {
        OnDialogClose();
    }

    private void OnComingSoonDialogClose(string buttonName) {
        OnDialogClose();
    }

    private void OnFacebookConfirmDialogClose(string buttonName) {
        // The score is posted only when the dialog is closed with the button named OK. Any button
        // still gives control back to the nav helper.
        if (buttonName == "OK") {
            CyLevelController lc = CyMain.LevelController;
            CyLevelDesc levelDesc = lc.CurrentLevelDesc;
            CyTimeScore bestTime = CyMain.Prefs.GetLevelBestTime(levelDesc.Id);
            CyLevelFormat.Header levelHeader = CyMain.LevelController.CurrentLevelHeader;
            CyMain.SocialService.ReportScoreToFacebook(levelHeader.displayName, bestTime, OnSocialPostResult);
        }
        OnDialogClose();
    }

    private void OnTwitterConfirmDialogClose(string buttonName) {
        if (buttonName == "OK") {
            DoReportScoreToTwitter();
        }
        OnDialogClose();
    }

    private void DoReportScoreToTwitter() {
        CyLevelController lc = CyMain.LevelController;
        CyLevelDesc levelDesc = lc.CurrentLevelDesc;
        CyTimeScore bestTime = CyMain.Prefs.GetLevelBestTime(levelDesc.Id);
        CyLevelFormat.Header levelHeader = CyMain.LevelController.CurrentLevelHeader;
        CyMain.SocialService.ReportScoreToTwitter(levelHeader.displayName, bestTime, OnSocialPostResult);
    }

    private void OnSocialPostResult(bool isSuccess) {
        if (!isSuccess) {
            // The failure message reuses the coming-soon dialog box.
            CyUiUtil.ShowSocialPostFailedDialog(_comingSoonDialog, OnDialogOpen, OnDialogClose);
        }
    }

    private void OnFaceCamRecordingPermissions(bool isGranted) {
        if (isGranted) {
            CyRecordingService.EnableFaceCam();
        } else {
            // A refused permission turns the pref off and saves it, so later activations stop
            // asking.
            CyMain.Prefs.SetRecordFaceCamEnabled(false);
            CyMain.Prefs.Save();
        }
    }

    /// <summary>
    /// The timer is reset so the first auto-repeat step comes a full SCROLL_TIME after the press.
    /// Removing the direction before inserting it keeps one entry per direction and moves it to the
    /// front.
    /// </summary>
    private void AddImpulse(ImpulseType impulse)
    {
        _elapsedTime = 0.0f;
        RemoveImpulse(impulse);
        _impulses.Insert(0, impulse);
    }

    private void RemoveImpulse(ImpulseType impulse)
    {
        // FindIndex is compared with Count, so Count is taken as its not-found result; removing a
        // direction that is absent does nothing.
        int index = _impulses.FindIndex(impulse);
        if (index != _impulses.Count)
        {
            _impulses.RemoveAt(index);
        }
    }

    private void BackToMainMenu()
    {
        ACSoundMgr.PlaySoundClip("UIButtonBackward");
        CyMain.ScreenFilterController.FadeOut(SCROLL_TIME, ToMainMenuEnd);
    }

    /// <summary>
    /// Fades out only the level view, and ToGameEnd switches to Panel-GameMode when the fade ends.
    /// </summary>
    private void PlaySelectedLevel()
    {
        if (!IsCurrentLevelLocked())
        {
            ACSoundMgr.PlaySoundClip("UIButtonForward");
            CyMain.ScreenFilterController.FadeOutLevelOnly(SCROLL_TIME, ToGameEnd);
        }
    }

    /// <summary>
    /// When the inverted-input pref is set, the two directions swap, so a left press runs
    /// DoNextLevel.
    /// </summary>
    public void PreviousLevel()
    {
        if (CyMain.Prefs.IsInputInverted())
        {
            DoNextLevel();
            return;
        }

        DoPreviousLevel();
    }

    public void NextLevel()
    {
        if (CyMain.Prefs.IsInputInverted())
        {
            DoPreviousLevel();
            return;
        }

        DoNextLevel();
    }

    /// <summary>
    /// The index changes straight away, but the level itself is loaded in the fade's callback. With
    /// 5 levels, stepping back from index 0 wraps to 4.
    /// </summary>
    private void DoPreviousLevel()
    {
        ACSoundMgr.PlaySoundClip("SelectedLevelChanged");
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, ToPreviousLevelEnd);

        _player.RequestMoveLeft();

        _currentLevelIndex--;
        if (_currentLevelIndex < 0) {
            _currentLevelIndex = CyLevels.SELECTABLE_LEVELS.Length - 1;
        }
    }

    private void DoNextLevel()
    {
        ACSoundMgr.PlaySoundClip("SelectedLevelChanged");
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, ToNextLevelEnd);

        _player.RequestMoveRight();

        _currentLevelIndex++;
        // With 5 levels, stepping forward from index 4 reaches 5, which equals Length, so it wraps
        // to 0.
        if (_currentLevelIndex == CyLevels.SELECTABLE_LEVELS.Length) {
            _currentLevelIndex = 0;
        }
    }

    /// <summary>
    /// Runs when a step's 0.1 s fade-out ends, and also in OnActivate. It loads phase 1 of the
    /// level at the current index, fades the level view back in and restarts the level music.
    /// </summary>
    private void OnLevelChanged()
    {
        if (IsCurrentLevelLocked())
        {
            _lockedLevelOverlayObject.SetActive(true);
        }
        else
        {
            _lockedLevelOverlayObject.SetActive(false);
        }
        CyMain.ScreenFilterController.FadeInLevelOnly(0.1f);

        CyLevelDesc desc = GetCurrentLevelDesc();
        CyMain.LevelController.LoadLevel(desc, CyPhaseId.PHASE_1);
        CyMain.AudioController.PlayLevelBgm();

        CyLevelFormat.Header header = CyMain.LevelController.CurrentLevelHeader;
        _levelLabel.text = header.displayName;

        _difficultyDisplay.SetDifficulty(header.difficulty);

        CyTimeScore bestTime = CyMain.Prefs.GetLevelBestTime(desc.Id);
        // A best time of 0 means the level has no recorded time, so both labels show a dash and
        // the progress label has no effect style.
        if (bestTime.AsInt == 0) {
            _bestTimeLabel.text = "-";
            _progressLabel.text = "-";
            _progressLabel.effectStyle = UILabel.Effect.None;
        } else {
            _bestTimeLabel.text = bestTime.AsString;
            CyUiUtil.ShowProgressLabel(bestTime, _progressLabel);
        }

        RefreshIcons();
    }

    private void RefreshIcons() {
        CyUiUtil.SetLeaderboardIcon(_gameCenterIconeSprite);
        CyUiUtil.SetRotationIcons(_rotationIconLeft, _rotationIconRight, false);
    }

    private CyLevelDesc GetCurrentLevelDesc() {
        return CyLevels.SELECTABLE_LEVELS[_currentLevelIndex];
    }

    /// <summary>
    /// Returns false, so the locked overlay stays hidden and PlaySelectedLevel is never blocked.
    /// </summary>
    private bool IsCurrentLevelLocked()
    {
        return false;
    }

    private void ToPreviousLevelEnd()
    {
        OnLevelChanged();
    }

    private void ToNextLevelEnd()
    {
        OnLevelChanged();
    }

    private void ToMainMenuEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-Main");
    }

    private void ToGameEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-GameMode");
    }
}
