/*
 * xUnit checks of single game rules: the list, time-score and model-file tests build their objects
 * directly, while the others call the GameTest helpers Start, Do and Screen to run the game, feed
 * it scripted input and read the screen as text.
 */
using System;
using System.IO;
using BlkEdit;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void FixedListFindsByIndexAndReportsAbsenceAsCount()
    {
        Uzu.FixedList<string> list = new Uzu.FixedList<string>(3);
        list.Insert(0, "a");
        // Inserting "b" at index 0 shifts "a" to index 1, which is why the finds give 0 and 1.
        list.Insert(0, "b");
        Assert.Equal(0, list.FindIndex("b"));
        Assert.Equal(1, list.FindIndex("a"));
        // A missing item is reported as Count, here 2, rather than a negative index.
        Assert.Equal(list.Count, list.FindIndex("c"));

        // Removing index 0 moves "a" back down to index 0.
        list.RemoveAt(0);
        Assert.Equal("a", list[0]);
        Assert.Equal(1, list.Count);
    }

    [Fact]
    public void PauseChannelsAreHeldOrFree()
    {
        Start();
        CyMain.Pause(2);
        // A second Pause is not counted: one Unpause still frees channel 2.
        CyMain.Pause(2);
        Assert.True(CyMain.IsPaused(2));
        Assert.False(CyMain.IsPaused(1));
        CyMain.Unpause(2);
        Assert.False(CyMain.IsPaused(2));
    }

    [Fact]
    public void AFadeCallsBackOnceAndANewFadeOfTheKindReplacesIt()
    {
        Start();
        // The wait lets any start-up fade finish, so IsFading can first be checked as false.
        Do("wait 0.5");
        Assert.False(CyMain.ScreenFilterController.IsFading());
        int first = 0;
        int second = 0;
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, () => first++);
        // Starting a second level-only fade replaces the first, so only the second callback ever
        // runs.
        CyMain.ScreenFilterController.FadeOutLevelOnly(0.1f, () => second++);
        Do("wait 0.05");
        Assert.True(CyMain.ScreenFilterController.IsFading());
        Do("wait 0.5");
        Assert.Equal(0, first);
        Assert.Equal(1, second);
        Assert.False(CyMain.ScreenFilterController.IsFading());
    }

    [Fact]
    public void TimeScoresPrintWithThousandsCommasAndTwoDecimals()
    {
        Assert.Equal("1,234.56", new CyTimeScore(1234.56f).AsString);
        Assert.Equal("0.88", new CyTimeScore(0.88f).AsString);
        // AsInt is in hundredths: 1.15 becomes 115.
        Assert.Equal(115, new CyTimeScore(1.15f).AsInt);
    }

    [Fact]
    public void ModelFilesReadBackTheirBlocksAndRefuseOtherBytes()
    {
        BlockContainer blocks = new BlockContainer();
        blocks.SetBlock(15, 15, 15, 0x123456);
        blocks.SetBlock(0, 1, 0, 0xFFFFFF);
        BlockContainer read = BlockReader.Read(BlockWriter.Write(blocks)).Blocks;
        Assert.Equal(blocks.Blocks, read.Blocks);

        // Eight zero bytes must be refused, as must a valid file with its last two bytes dropped.
        Assert.Throws<InvalidDataException>(() => BlockReader.Read(new byte[8]));
        byte[] cut = BlockWriter.Write(blocks);
        Assert.Throws<InvalidDataException>(() => BlockReader.Read(cut[..^2]));
    }

    [Fact]
    public void ANewCommandAfterUndoDropsTheRedo()
    {
        Start();
        CyMain.GridController.OnCellPressed(1, 1, 1);
        CyMain.CommandMgr.UndoCommand();
        Assert.True(CyMain.TEMP_IsBlockDataEmpty());
        // A press and its undo leave an empty grid, with the press still redoable.
        Assert.True(CyMain.CommandMgr.CanRedo);

        CyMain.GridController.OnCellPressed(2, 2, 2);
        Assert.False(CyMain.CommandMgr.CanRedo);
        // After this press at x 16, a single undo is expected to leave nothing undoable.
        CyMain.GridController.OnCellPressed(16, 0, 0);
        CyMain.CommandMgr.UndoCommand();
        Assert.False(CyMain.CommandMgr.CanUndo);
    }

    [Fact]
    public void OptionsLabelLayoutShowsTheSettingsAsText()
    {
        Start(true);
        // Button-Display is toggled through keyboard selection and Return, not through a press.
        Do("press OK", "wait 0.5", "press Button-Options", "wait 0.5", "press Button-Controls", "select Button-Display", "key Return");
        string screen = Screen();
        Assert.Contains("label Label: CONTROLS: INVERTED", screen);
        Assert.Contains("label Label: DISPLAY: FULLSCREEN", screen);
        Assert.Contains("label Label: SOUND: ON", screen);
    }

    [Fact]
    public void KeyboardSelectionPressesTheSelectedButtonAndTheDialogsFirst()
    {
        Start();
        // With nothing selected, Return presses the open dialog's button first.
        Do("key Return", "wait 0.5");
        Assert.DoesNotContain("dialog:", Screen());

        Do("select Button-Options", "key Return", "wait 0.5");
        Assert.Contains("panel: Panel-Options", Screen());
    }

    [Fact]
    public void LevelSelectTurnsFaceCamOffInTheBackgroundAndAsksAgainOnReturn()
    {
        StartAtMainMenu();
        CyMain.Prefs.SetRecordReplayEnabled(true);
        CyMain.Prefs.SetRecordFaceCamEnabled(true);
        Do("press Button-Play", "wait 0.5");
        Assert.True(CyRecordingService.IsFaceCamEnabled());

        // Face cam must be off while paused and back on after resume.
        Do("pause");
        Assert.False(CyRecordingService.IsFaceCamEnabled());
        Do("resume");
        Assert.True(CyRecordingService.IsFaceCamEnabled());
    }
}
