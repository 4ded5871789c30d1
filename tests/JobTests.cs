/*
 * Plays the game's scene through GameTest's text commands and checks the printed screen, widgets
 * found by name, saved preferences and written model files. Each test gets its own data folder
 * from GameTest, and calling Start again inside a test builds the scene anew over that same
 * folder, so those tests check what survives a restart. The tests wait 0.5 seconds after a panel
 * change and 0.2 after a list move before they check anything.
 */
using System;
using System.IO;
using System.Linq;
using BlkEdit;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, played through the start's scene the way a player does.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartOpensTheMainMenuWithTheNewFeatureDialogFirstAndTheRateDialogThird()
    {
        string first = Start();
        Assert.Contains("panel: Panel-Main", first);
        Assert.Contains("dialog: ! NEW !", first);
        // While the first dialog is up, a menu button press is expected to find no active button.
        Assert.Contains("no active button", Do("press Button-Play"));

        // The second and third Start reuse this test's data folder, so they see what the earlier
        // runs left there: no dialog on the second, the rate button on the third.
        Assert.DoesNotContain("dialog:", Start());
        Assert.Contains("button RATE US !", Start());
    }

    [Fact]
    public void MainMenuButtonsReachTheirScreensAndBackAsksToQuit()
    {
        // Set before the scene is built; GameTest's constructor clears it again for every other
        // test.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        StartAtMainMenu();
        Assert.Contains("sprite gameCenterIconSprite: icon_leaderboard_offline", Screen());

        Do("press Button-Achievements");
        Assert.Contains("dialog: UNABLE TO CONNECT TO / ONLINE SERVICES.", Screen());
        Do("press OK");

        // Each pair is a main-menu button and the panel it should open; Escape is expected to
        // bring the main menu back every time.
        foreach (string[] route in new[]
        {
            new[] { "Button-Play", "Panel-LevelSelect" },
            new[] { "Button-Options", "Panel-Options" },
            new[] { "Button-Instructions", "Panel-Instructions" },
            new[] { "Button-Credits", "Panel-Credit" },
            new[] { "Button-Editor", "Panel-EditorSelect" },
        })
        {
            Do("press " + route[0], "wait 0.5");
            Assert.Contains("panel: " + route[1], Screen());
            Do("key Escape", "wait 0.5");
            Assert.Contains("panel: Panel-Main", Screen());
        }

        Do("key Escape");
        Assert.Contains("dialog: QUIT THE GAME?", Screen());
        // IsQuitRequested is set only by Application.Quit, so it proves that YES quits and that
        // the dialog alone does not.
        Assert.False(Application.IsQuitRequested);
        Do("press YES");
        Assert.True(Application.IsQuitRequested);
    }

    [Fact]
    public void InstructionsBackReturnsToTheMainMenu()
    {
        StartAtMainMenu();
        Do("press Button-Instructions", "wait 0.5", "press Button-Back", "wait 0.5");
        Assert.Contains("panel: Panel-Main", Screen());
    }

    [Fact]
    public void OptionsAreSavedAndShownAndResetClearsBestTimes()
    {
        // With the face camera refused, its button is expected to be absent from the options
        // panel.
        Environment.SetEnvironmentVariable("GAME_REFUSE_FACECAM", "1");
        StartAtMainMenu();
        // Written straight to the preferences so that Reset at the end of the options sequence has
        // a best time to clear; the check after the restart reads it back as 0.
        PlayerPrefs.SetInt("BestTime.Intangible", 4321);
        Do("press Button-Options", "wait 0.5");
        Assert.DoesNotContain("Button-RecordFaceCam", Screen());
        Do("press Button-Controls", "press Button-Sound", "press Button-RecordReplays");
        string screen = Screen();
        Assert.Contains("sprite controlsIconSprite: icon_controls_invert", screen);
        Assert.Contains("sprite soundIconSprite: icon_sound_off", screen);
        Assert.Contains("label recordReplaysLabel: ON", screen);

        Do("press Button-RecordFaceCam");
        Assert.Contains("label recordFaceCamLabel: OFF", Screen());
        Do("press OK", "press Button-Reset", "press OK");

        // A new run of the program starts unmuted.
        ACSoundMgr.IsMute = false;
        // The restart rebuilds the scene over the same folder, so each toggled option must come
        // back from what was saved.
        Start();
        Assert.True(CyMain.Prefs.IsInputInverted());
        Assert.True(ACSoundMgr.IsMute);
        Assert.True(CyMain.Prefs.IsRecordReplayEnabled());
        Assert.False(CyMain.Prefs.IsRecordFaceCamEnabled());
        Assert.Equal(0, CyMain.Prefs.GetLevelBestTime("Intangible").AsInt);
    }

    [Fact]
    public void LevelSelectWrapsRepeatsAHeldKeyAndPlays()
    {
        StartAtMainMenu();
        Do("press Button-Play", "wait 0.5");
        Assert.Contains("label levelLabel: INTANGIBLE", Screen());

        // After two steps right the difficulty shows five stars; a third step wraps back to the
        // first level.
        Do("press Button-Right", "wait 0.2", "press Button-Right", "wait 0.2");
        Assert.Contains("label difficultyDisplay: *****", Screen());
        Do("press Button-Right", "wait 0.2");
        string screen = Screen();
        Assert.Contains("label levelLabel: INTANGIBLE", screen);
        Assert.Contains("label difficultyDisplay: **---", screen);

        // A 0.3 second hold is expected to go on stepping after the first move, ending on LEVEL 3.
        Do("hold RightArrow", "wait 0.3", "release RightArrow", "wait 0.2");
        Assert.Contains("label levelLabel: LEVEL 3", Screen());

        // Return during the fade back to the main menu starts no game.
        Do("key Escape", "key Return", "wait 0.5");
        Assert.Contains("panel: Panel-Main", Screen());

        Do("press Button-Play", "wait 0.5", "press Button-Play", "wait 0.5");
        Assert.Contains("panel: Panel-GameMode", Screen());
    }

    [Fact]
    public void GameHudTimesTheRunShowsARecordAndGoesBack()
    {
        StartAtMainMenu();
        // A stored best time that the run should pass within the first seconds, so the record
        // label appears by 3.2 seconds and is gone again by the 10 second check.
        PlayerPrefs.SetInt("BestTime.Intangible", 300);
        Do("press Button-Play", "wait 0.5", "press Button-Play", "wait 0.5");
        Assert.Null(GameObject.Find("newRecordLabel"));

        Do("wait 3.2");
        Assert.NotNull(GameObject.Find("newRecordLabel"));
        UILabel time = Find<UILabel>("timeLabel");
        Assert.StartsWith("TIME: 3.", time.text);
        float oneDigitX = time.cachedTransform.localPosition.x;

        Do("wait 7");
        Assert.StartsWith("TIME: 10.", time.text);
        float digitWidth = NGUIText.CalculatePrintedSize(time.trueTypeFont, "8").x;
        // Going from one digit of seconds to two moves the label left by one digit's printed
        // width; with the stub's font size of 20, "8" measures 0.6 × 20 = 12.
        Assert.Equal(oneDigitX - digitWidth, time.cachedTransform.localPosition.x, 3);
        Assert.Null(GameObject.Find("newRecordLabel"));

        UISprite progressBar = Find<UISprite>("progressBar");
        Assert.Equal(1.0f, progressBar.color.a);
        // By 60 seconds into the run the progress bar is expected to be fully transparent.
        Do("wait 50");
        Assert.Equal(0.0f, progressBar.color.a);

        Do("press Button-Back", "wait 0.5");
        Assert.Contains("panel: Panel-LevelSelect", Screen());
        Do("press Button-Play", "wait 0.5");
        // Playing again is expected to restart the timer from zero.
        Assert.StartsWith("TIME: 0.", time.text);
        // The second spent paused should not count, so the time reads 1 and not 2.
        Do("pause", "wait 1", "resume", "wait 1");
        Assert.StartsWith("TIME: 1.", time.text);
    }

    [Fact]
    public void EditorSelectBrowsesSavesTheChoiceAndDeletes()
    {
        // The model file is written before the scene starts, so the editor list finds it on
        // opening.
        string model = WriteModel(new BlockContainer());
        StartAtMainMenu();
        Do("press Button-Editor", "wait 0.5");
        Assert.Contains("button Button-Edit (disabled)", Screen());

        Do("press Button-Right", "wait 0.2");
        // Carriage returns are removed so that a newline straight after the name shows that no
        // "(disabled)" mark follows it.
        Assert.Contains("button Button-Edit\n", Screen().Replace("\r", string.Empty));

        Start();
        // The model chosen with Button-Right before the restart is expected to be saved as index
        // 0.
        Assert.Equal(0, CyMain.Prefs.GetCustomPlayerModelIndex());
        Do("wait 0.5", "press Button-Editor", "wait 0.5", "press Button-Delete", "press DELETE", "wait 0.2");
        Assert.False(File.Exists(model));
        Assert.Contains("button Button-Edit (disabled)", Screen());
    }

    [Fact]
    public void EditorWorkspaceEditsThroughCommandsAndSaves()
    {
        BlockContainer blocks = new BlockContainer();
        // Two blocks with different values at x 0 and x 5, which the editing steps below copy and
        // remove.
        blocks.SetBlock(0, 0, 0, 0xFF0000);
        blocks.SetBlock(5, 0, 0, 0x0000FF);
        string model = WriteModel(blocks);
        StartAtMainMenu();
        // Outside the editor a cell command is expected to find no active button.
        Assert.Contains("no active button", Do("cell 1 0 0"));
        Do("press Button-Editor", "wait 0.5", "press Button-Right", "wait 0.2", "press Button-Edit", "wait 0.5");
        Assert.Contains("button Button-Undo (disabled)", Screen());

        // The eyedropper takes the value of the block at x 5 and the add mode puts it at x 1; the
        // delete at x 0 is undone and then redone.
        Do("press Button-ModeEyedrop", "cell 5 0 0", "press Button-ModeAdd", "cell 1 0 0");
        Do("press Button-ModeDelete", "cell 0 0 0", "press Button-Undo");
        Assert.Contains("button Button-Redo\n", Screen().Replace("\r", string.Empty));
        Do("press Button-Redo");
        Assert.Contains("button Button-Redo (disabled)", Screen());

        Do("key Escape");
        Assert.Contains("dialog: SAVE YOUR CHANGES?", Screen());
        // With the save dialog open, Escape is expected to close it and stay in the workspace
        // without saving.
        Do("key Escape", "wait 0.5");
        Assert.Contains("panel: Panel-EditorWorkspace", Screen());
        Assert.DoesNotContain("dialog:", Screen());

        Do("key Escape", "press SAVE", "wait 0.5");
        Assert.Contains("panel: Panel-EditorSelect", Screen());
        BlockContainer saved = BlockReader.Read(File.ReadAllBytes(model)).Blocks;
        // After the redone delete only the blocks at x 1 and x 5 remain, both carrying the copied
        // value.
        Assert.Equal(new[] { 1 + 0, 5 }, saved.Blocks.Select(block => block.Key));
        Assert.All(saved.Blocks, block => Assert.Equal(0x0000FF, block.Value));
    }

    private string WriteModel(BlockContainer blocks)
    {
        // The models folder inside this test's data folder, where the editor screens are expected
        // to look.
        string path = Path.Combine(DataDir, "Models", "model." + BlockFormat.Extension);
        BlockIO.WriteFile(path, BlockWriter.Write(blocks));
        return path;
    }
}
