using UnityEngine;

/// <summary>
/// In-game HUD panel: shows elapsed time right-aligned to a fixed screen position, a one-minute
/// progress bar with a player marker, and a new-record notice, and handles quitting back to the
/// level picker.
/// </summary>
public class CyUiPanelGame : Uzu.UiPanel
{
    private const string BUTTON_ID_BACK = "Button-Back";
    private const float NEW_RECORD_DISPLAY_TIME = 2.0f;

    [SerializeField] private GameObject _backButton;
    [SerializeField] private UILabel _timeLabel;
    [SerializeField] private UISprite _progressBar;
    [SerializeField] private UISprite _progressBarPlayer;
    [SerializeField] private UILabel _newRecordLabel;
    [SerializeField] private UISprite _rotationIconLeft;
    [SerializeField] private UISprite _rotationIconRight;
    private bool _wasNewRecordLabelDisplayed;
    private float _newRecordLabelElapsedTime;
    private CyTimeScore _currentLevelBestTime;
    private bool _wasProgressBarHidden;

    private void OnApplicationPause(bool pauseStatus)
    {
        // Face-cam is turned off only when the app goes to the background; this panel never turns
        // it back on when the app resumes.
        if (pauseStatus) {
            if (CyMain.Prefs.IsRecordReplayEnabled() && CyMain.Prefs.IsRecordFaceCamEnabled()) {
                CyRecordingService.DisableFaceCam();
            }
        }
    }

    public override void OnActivate()
    {
        // Lets every child component build its own part of the panel before any state below is
        // set.
        BroadcastMessage("CreatePanel", SendMessageOptions.DontRequireReceiver);

        CyMain.ScreenFilterController.FadeInLevelOnly(0.2f);

        ACSoundMgr.SetSoundCategoryVolume(CyAudioCategoryId.SOUND, 1.0f);
        ACSoundMgr.SetSoundCategoryVolume(CyAudioCategoryId.MUSIC, 0.4f);

        CyMain.AudioController.PlayLevelBgm();

        CyPlayerMgr.LocalPlayer.SetModelVisibility(true);
        CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(true);

        CyMain.LevelController.StartLevel();
        CyMain.LevelController.LoadGameBlockConfig();
        // Releases pause channel 2, which OnDeactivate and Quit claim again; the Pause and Unpause
        // calls must stay paired per channel.
        CyMain.Unpause(2);

        EnableBackButton();

        ShowProgressBar();
        HideNewRecord();

        CyUiUtil.SetRotationIcons(_rotationIconLeft, _rotationIconRight, false);

        // Read once per activation, so a record set during this run does not move the threshold
        // the new-record notice compares against.
        _currentLevelBestTime = CyMain.Prefs.GetLevelBestTime(CyMain.LevelController.CurrentLevelDesc.Id);

        if (CyMain.Prefs.IsRecordReplayEnabled()) {
            CyRecordingService.StartRecording();
        }
    }

    public override void OnDeactivate()
    {
        ACSoundMgr.SetSoundCategoryVolume(CyAudioCategoryId.SOUND, 1.0f);
        ACSoundMgr.SetSoundCategoryVolume(CyAudioCategoryId.MUSIC, 0.6f);

        // Pauses channel 2 again to balance the Unpause(2) in OnActivate.
        CyMain.Pause(2);

        if (CyMain.Prefs.IsRecordReplayEnabled()) {
            CyRecordingService.StopRecording();
        }
    }

    public override void OnPress(Uzu.UiWidget widget, bool isPressed)
    {
        // Presses are ignored during a fade so that a second Quit cannot start while the first
        // fade-out is still running.
        if (CyMain.ScreenFilterController.IsFading()) {
            return;
        }

        if (isPressed) {
            OnPressStart(widget);
        }
    }

    private void OnPressStart(Uzu.UiWidget widget)
    {
        CyUiUtil.PlayWidgetPressAnimation(widget);

        switch (widget.name) {
            case BUTTON_ID_BACK:
                Quit();
                break;
        }
    }

    private void EnableBackButton()
    {
        NGUITools.SetActive(_backButton, true);
    }

    public void DisableBackButton()
    {
        NGUITools.SetActive(_backButton, false);
    }

    public void ShowResultsScreen()
    {
        CyMain.PanelManager.ChangeCurrentPanel("Panel-Result");
    }

    public override void OnUpdate()
    {

        // Need to exit if game is paused, else pan will auto pan back over
        if (CyMain.IsPaused(1)) {
            return;
        }

        CyTimeScore time = CyMain.LevelController.ElapsedTime;

        _timeLabel.text = "TIME: " + time.AsString;

        // this width the label will be if the rest of the part of the label don't change
        float debugBeginWidth =  NGUIText.CalculatePrintedSize(_timeLabel.trueTypeFont, "TIME: .88").x;
        // this the width of the string representing a single number, it always the same width as long as we are using a Tabular Figures font
        float charWidth = NGUIText.CalculatePrintedSize(_timeLabel.trueTypeFont, "8").x;
        // this is the number of digits in the current time
        int numDigits = Mathf.Max(1, (int)Mathf.Floor(Mathf.Log10(time.AsFloat) + 1));
        // compute the width of the commas
        float totalComaWidth = 0.0f;
        // One thousands separator for every three digits after the first; for example 7 digits
        // give (7-1)/3 = 2 commas.
        int numComas = (numDigits - 1) / 3;
        if (numComas > 0) {
            float comaWidth = NGUIText.CalculatePrintedSize(_timeLabel.trueTypeFont, ",").x;
            totalComaWidth = comaWidth * numComas;
        }

        // added up, these give us the size of the label, and from there we can just translate it so that it is
        // at the same position relative to the screen
        float labelWidth = debugBeginWidth + (numDigits * charWidth) + totalComaWidth;
        // The label is moved left by its full printed width so that its right edge stays fixed
        // while the number grows.
        _timeLabel.cachedTransform.localPosition = new Vector3(-labelWidth, 0, 0);



        // update progress bar
        float t = time.AsFloat / 60.0f;  // 1 minute
        // Clamping keeps the marker at the right end once the time passes 60 seconds; for example
        // 30 s gives t = 0.5, the midpoint.
        t = Mathf.Clamp01(t);
        // Corners 1 and 2 are the top-left and top-right of the sprite, so the marker slides along
        // the top edge of the bar.
        Vector3 pointLeft = _progressBar.localCorners[1];
        Vector3 pointRight = _progressBar.localCorners[2];

        // update progress bar indicator position
        float x = Mathf.Lerp(pointLeft.x, pointRight.x, t);

        // this we computed, because we can't get the actual height,
        // but we know that ProgressBarPlayer has the same height as ProgressBarPlayerBg+2
        float actualHeight = (_progressBarPlayer.height + 2.0f) * 0.5f;

        _progressBarPlayer.cachedTransform.localPosition = new Vector3(x, pointLeft.y + actualHeight,
                pointLeft.z);

        // hide the progress bar once a full minute has passed
        if (!_wasProgressBarHidden && time.AsFloat >= 60.0f) {
            // The flag is set inside HideProgressBar, so the fade tween is only started once per
            // run.
            HideProgressBar();
        }

        // if the player hasn't won the level yet
        if (_currentLevelBestTime.AsInt == 0) {
            // NOP
        }
        else if (_wasNewRecordLabelDisplayed) {
            // The notice stays up for NEW_RECORD_DISPLAY_TIME seconds of unscaled-by-pause frame
            // time and is then hidden; the flag stays true so it is never shown again this run.
            if (_newRecordLabelElapsedTime >= NEW_RECORD_DISPLAY_TIME) {
                _newRecordLabel.gameObject.SetActive(false);
            }
            else {
                _newRecordLabelElapsedTime += Time.deltaTime;
            }
        }
        else {
            // only show the record if the time has passed the previous record
            if (time.AsInt > _currentLevelBestTime.AsInt) {
                // Fires when the running time goes past the stored best, so the notice appears at
                // the moment the previous best is exceeded.
                ShowNewRecord();
            }
        }

        // Channel 4 is paused by Quit and only released in QuitEnd, which blocks the back button
        // from starting a second Quit during the fade.
        if (!CyMain.IsPaused(4) && CyUiUtil.CheckBackButton()) {
            // this controls all panels really, since the other panels can't call the game logic
            Quit();
        }
    }

    private void ShowNewRecord() {
        ACSoundMgr.PlaySoundClip("NewRecord");
        _newRecordLabel.gameObject.SetActive(true);
        var tween = _newRecordLabel.GetComponent<TweenScale>();
        tween.Reset();
        tween.enabled = true;
        _wasNewRecordLabelDisplayed = true;
    }

    private void HideNewRecord() {
        _newRecordLabel.gameObject.SetActive(false);
        _wasNewRecordLabelDisplayed = false;
        _newRecordLabelElapsedTime = 0;
    }

    private void ShowProgressBar() {
        _wasProgressBarHidden = false;
        _progressBar.gameObject.SetActive(true);
        _progressBarPlayer.gameObject.SetActive(true);
        // Tweens are reset and left disabled so the bar is fully visible again after a previous
        // run faded it out.
        var tween = _progressBar.GetComponent<TweenAlpha>();
        tween.Reset();
        tween.enabled = false;
        tween = _progressBarPlayer.GetComponent<TweenAlpha>();
        tween.Reset();
        tween.enabled = false;
    }

    private void HideProgressBar() {
        var tween = _progressBar.GetComponent<TweenAlpha>();
        tween.Reset();
        tween.enabled = true;
        tween = _progressBarPlayer.GetComponent<TweenAlpha>();
        tween.Reset();
        tween.enabled = true;
        _wasProgressBarHidden = true;
    }

    private void Quit()
    {
        ACSoundMgr.PlaySoundClip("UIButtonBackward");
        // QuitEnd runs after the 0.2 s fade; the pauses below take effect at once, so the timer
        // and HUD stop updating during the fade.
        CyMain.ScreenFilterController.FadeOut(0.2f, QuitEnd);
        CyMain.Pause(2);
        CyMain.Pause(1);
        CyMain.Pause(4);
    }

    private void QuitEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-LevelSelect");
        // Released only after the panel change, keeping the back button blocked for the whole
        // transition.
        CyMain.Unpause(4);
    }
}
