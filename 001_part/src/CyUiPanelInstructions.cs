/*
 * Shows the instructions screen over the main-menu level, with a demo player and an auto-rotating
 * camera that OnActivate sets up and OnDeactivate tears down. There are two ways to leave: the
 * Back widget, or the back or cancel input read in OnUpdate. Both go through BackToMainMenu, which
 * starts a fade-out and switches to Panel-Main only in the fade's completion callback. Presses are
 * ignored while any fade is running.
 */
using UnityEngine;

public class CyUiPanelInstructions : Uzu.UiPanel
{
    private const string BUTTON_ID_BACK = "Button-Back";

    // camera rotates around a certain point
    [SerializeField] private CySimpleCamera _camera;
    [SerializeField] private CySimplePlayer _player;

    public override void OnActivate()
    {
        CyMain.ScreenFilterController.FadeIn(0.2f);

        // Loads phase 1 of the main-menu level, which serves as the scene behind the instructions.
        CyMain.LevelController.LoadLevel(CyLevels.MAIN_MENU, CyPhaseId.PHASE_1);
		CyMain.LevelController.LoadMenuBlockConfig();

        CyUiPanelMain.EnableSimplePlayer(_player, _camera, true);
        _player.Reset();
        // Snapping puts the camera in place at once instead of letting it travel from wherever the
        // previous panel left it.
        _camera.DoImmediatePositionSnap = true;
        _camera.AutoRotate = true;
        // OnDeactivate stops this pulse and the auto-rotation, so any new camera effect started
        // here needs a matching stop there.
        _camera.EnableFOVPulse(80.0f, 1.2f, 16);

        // The shared local player is hidden so that only the demo player shows on this screen.
        CyPlayerMgr.LocalPlayer.SetModelVisibility(false);
        CyPlayerMgr.LocalPlayer.SetTrailEffectVisibility(false);
    }

    public override void OnDeactivate()
    {
        _camera.DisableFOVPulse();
        _camera.AutoRotate = false;

        CyUiPanelMain.EnableSimplePlayer(_player, _camera, false);
    }

    public override void OnPress(Uzu.UiWidget widget, bool isPressed)
    {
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
                BackToMainMenu();
                break;
        }
    }

    public override void OnUpdate()
    {
        // Gated by IsFading like the press handler, so a key press during a fade starts no other
        // fade-out.
        if (!CyMain.ScreenFilterController.IsFading() && (CyUiUtil.CheckBackButton() || CyUiUtil.CheckCancelButton())) {
            BackToMainMenu();
        }
    }

    private void BackToMainMenu()
    {
        ACSoundMgr.PlaySoundClip("UIButtonBackward");
        CyMain.ScreenFilterController.FadeOut(0.2f, ToMainMenuEnd);
    }

    private void ToMainMenuEnd()
    {
        OwnerManager.ChangeCurrentPanel("Panel-Main");
    }
}
