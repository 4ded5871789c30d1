/*
 * Shared panel helpers: key checks, widget looks set from the saved settings and the game service,
 * scale tweens, and a set of canned dialogs. Key checks read Input.GetKeyDown, so each is true
 * only on the frame the key goes down and holding a key does not repeat it. Every animation goes
 * through PlayScaleTween, which drives the TweenScale already on the widget. Every dialog goes
 * through ShowDialog, and the button labels it passes are also the names the close callback
 * receives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers that every panel shares: key checks, widget states and icons, and the dialogs.
/// </summary>
public static class CyUiUtil
{
    private const string STORE_PAGE_URL = "market://details?id=com.cy.game";
    private const float PROGRESS_GOAL_SECONDS = 60.0f;
    private const float ROTATION_ICON_SCALE = 1.3f;
    private const float PRESS_SCALE = 1.1f;

    public static bool CheckSelectButton()
    {
        return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space);
    }

    public static bool CheckBackButton()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }

    public static bool CheckCancelButton()
    {
        return Input.GetKeyDown(KeyCode.Backspace);
    }

    /// <summary>
    /// The button of the group that keyboard navigation has selected, or null.
    /// </summary>
    public static Uzu.UiWidget GetSelectedWidget(List<Uzu.UiWidget> navGroup)
    {
        // Returns the first widget whose object is NGUI's selected object, and null when nothing
        // is selected or the selection lies outside the group.
        return navGroup.Find(widget => widget.gameObject == UICamera.selectedObject);
    }

    /// <summary>
    /// The pressed button pops up and settles back to its size.
    /// </summary>
    public static void PlayWidgetPressAnimation(Uzu.UiWidget widget)
    {
        // Jumps to PRESS_SCALE times the normal size (1.1) and tweens back down to one.
        PlayScaleTween(widget, Vector3.one * PRESS_SCALE, Vector3.one, null);
    }

    public static void SetLeaderboardIcon(UISprite sprite)
    {
        // The offline icon shows whenever the game service does not report itself available.
        sprite.spriteName = CyMain.GameService.IsAvailable() ? "icon_leaderboard" : "icon_leaderboard_offline";
    }

    /// <summary>
    /// Points the rotation icons the way the left and right inputs turn, after the inverted
    /// controls setting; isLarge picks the options screen's larger icons.
    /// </summary>
    public static void SetRotationIcons(UISprite left, UISprite right, bool isLarge)
    {
        string suffix = isLarge ? "_large" : string.Empty;
        bool isInverted = CyMain.Prefs.IsInputInverted();
        // With inverted input the icons swap, so on the large icons the left one becomes
        // "icon_rotate_cw_large" and the right one "icon_rotate_ccw_large".
        left.spriteName = (isInverted ? "icon_rotate_cw" : "icon_rotate_ccw") + suffix;
        right.spriteName = (isInverted ? "icon_rotate_ccw" : "icon_rotate_cw") + suffix;
    }

    public static void RotationIconScaleUp(UISprite sprite, bool playSound, Action onDone)
    {
        if (playSound)
        {
            ACSoundMgr.PlaySoundClip("RotationIconScale");
        }
        // onDone is handed to the tween and runs when the grow finishes, not when this call
        // returns.
        PlayScaleTween(sprite, Vector3.one, Vector3.one * ROTATION_ICON_SCALE, onDone);
    }

    public static void RotationIconScaleDown(UISprite sprite)
    {
        // Starts from the current scale, so a grow cut short shrinks from wherever it stopped
        // instead of jumping to full size first.
        PlayScaleTween(sprite, sprite.cachedTransform.localScale, Vector3.one, null);
    }

    private static void PlayScaleTween(Component widget, Vector3 from, Vector3 to, Action onDone)
    {
        // The widget needs a TweenScale of its own; this method adds none.
        TweenScale tween = widget.GetComponent<TweenScale>();
        tween.from = from;
        tween.to = to;
        tween.SetOnFinished(onDone);
        // The new ends and callback are set before the reset and the enabling, so the tween
        // replays with these values.
        tween.Reset();
        tween.enabled = true;
    }

    public static void SetButtonEnabled(UIButton button, UISprite sprite, bool isEnabled)
    {
        button.isEnabled = isEnabled;
        sprite.color = isEnabled ? Color.white : Color.gray;
    }

    /// <summary>
    /// Shows how far a time got toward the one-minute goal; a finished goal gets an outline.
    /// </summary>
    public static void ShowProgressLabel(CyTimeScore time, UILabel label)
    {
        // For example, 45 s gives 45 / 60 * 100 = 75%, and 90 s gives 150, which is capped at 100.
        // The cast truncates, so 59.99 s shows 99%.
        int percent = (int)Math.Min(100.0f, time.AsFloat / PROGRESS_GOAL_SECONDS * 100.0f);
        label.text = percent + "%";
        // The outline appears only at the cap, so only for times of 60 seconds or more.
        label.effectStyle = percent == 100 ? UILabel.Effect.Outline : UILabel.Effect.None;
    }

    /// <summary>
    /// Clears and saves every best time.
    /// </summary>
    public static void ResetScores()
    {
        // Only the selectable levels are cleared; the single Save afterwards writes all the
        // deletions at once.
        foreach (CyLevelDesc level in CyLevels.SELECTABLE_LEVELS)
        {
            CyMain.Prefs.ClearLevelBestTime(level.Id);
        }
        CyMain.Prefs.Save();
    }

    public static void ShowRatingView()
    {
        Application.OpenURL(STORE_PAGE_URL);
    }

    #region Dialogs
    public static void ShowSingleButtonDialog(CyUiDialogBox2 dialog, string text, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, text, onOpen, onClose, "OK");
    }

    public static void ShowRateDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "ENJOYING THE GAME?\nPLEASE RATE IT!", onOpen, onClose, "RATE US !", "LATER");
    }

    public static void ShowQuitAppDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "QUIT THE GAME?", onOpen, onClose, "YES", "NO");
    }

    public static void ShowResetScoreDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        // The confirm label is the options panel's constant, so the panel can match the name
        // returned to onClose against it.
        ShowDialog(dialog, "RESET ALL BEST TIMES?", onOpen, onClose, CyUiPanelOptions.RESET_SCORE_BUTTON_NAME, "CANCEL");
    }

    public static void ShowDeleteModelDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "DELETE THIS MODEL?", onOpen, onClose, CyUiPanelEditorSelect.DELETE_MODEL_BUTTON_NAME, "CANCEL");
    }

    public static void ShowSaveModelDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose, string yesLabel)
    {
        ShowDialog(dialog, "SAVE YOUR CHANGES?", onOpen, onClose, yesLabel, "DISCARD");
    }

    public static void ShowConfirmFacebookPostDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "POST YOUR BEST TIME\nTO FACEBOOK?", onOpen, onClose, "OK", "CANCEL");
    }

    public static void ShowConfirmTwitterPostDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "POST YOUR BEST TIME\nTO TWITTER?", onOpen, onClose, "OK", "CANCEL");
    }

    public static void ShowSocialPostFailedDialog(CyUiDialogBox2 dialog, Action onOpen, Action<string> onClose)
    {
        ShowDialog(dialog, "UNABLE TO POST.\nPLEASE TRY AGAIN LATER.", onOpen, onClose, "OK");
    }

    private static void ShowDialog(CyUiDialogBox2 dialog, string text, Action onOpen, Action<string> onClose, params string[] buttonLabels)
    {
        // The box is shown first, so an onOpen callback finds it visible with its buttons already
        // made and active.
        dialog.Show(text, onClose, buttonLabels);
        if (onOpen != null)
        {
            onOpen();
        }
    }
    #endregion
}
