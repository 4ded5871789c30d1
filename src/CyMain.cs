using System.Collections.Generic;
using UnityEngine;

using BlkEdit;

/// <summary>
/// The program's start object: creates the game's controllers and services, holds the pause
/// channels and shows the main menu once the scene has started.
/// </summary>
public class CyMain : MonoBehaviour
{
    [SerializeField] private Uzu.UiPanelMgr _panelManager;

    private static readonly HashSet<int> _pausedChannels = new HashSet<int>();
    private static BlockWorld _blockWorld;

    public static CyGameService GameService { get; private set; }
    public static CySocialService SocialService { get; private set; }
    public static CyScreenFilterController ScreenFilterController { get; private set; }
    public static CyAudioController AudioController { get; private set; }
    public static CyLevelController LevelController { get; private set; }
    public static CyPrefs Prefs { get; private set; }
    public static Uzu.UiPanelMgr PanelManager { get; private set; }
    public static CyLevelEffectController LevelEffectController { get; private set; }
    public static CyGameInput GameInput { get; private set; }
    public static CommandMgr CommandMgr { get; private set; }
    public static GridController GridController { get; private set; }

    // Awake, so that the panels' own Awake already finds the controllers.
    private void Awake()
    {
        _pausedChannels.Clear();

        GameService = new CyGameService();
        SocialService = new CySocialService();
        ScreenFilterController = gameObject.AddComponent<CyScreenFilterController>();
        AudioController = new CyAudioController();
        LevelController = gameObject.AddComponent<CyLevelController>();
        Prefs = new CyPrefs();
        LevelEffectController = new CyLevelEffectController();
        GameInput = new CyGameInput();
        CommandMgr = new CommandMgr();

        _blockWorld = new GameObject("BlockWorld").AddComponent<BlockWorld>();
        GridController = new GridController(CommandMgr, _blockWorld);
    }

    private void Start()
    {
        PanelManager = _panelManager;

        Prefs.CountAppStartup();
        Prefs.Save();

        ACSoundMgr.IsMute = !Prefs.IsSoundEnabled();

        CyUiPanelEditorSelect.RefreshLoadedPlayerModel();

        PanelManager.ChangeCurrentPanel("Panel-Main");
    }

    /// <summary>
    /// Holds a pause channel; pausing a held channel changes nothing.
    /// </summary>
    public static void Pause(int channel)
    {
        _pausedChannels.Add(channel);
    }

    public static void Unpause(int channel)
    {
        _pausedChannels.Remove(channel);
    }

    public static bool IsPaused(int channel)
    {
        return _pausedChannels.Contains(channel);
    }

    public static BlockWorld TEMP_GetBlockWorld()
    {
        return _blockWorld;
    }

    public static void TEMP_ClearBlockData()
    {
        _blockWorld.Clear();
    }

    /// <summary>
    /// Replaces the world's blocks with the model's and returns the world.
    /// </summary>
    public static BlockWorld TEMP_LoadBlockData(BlockFormat.Data data)
    {
        _blockWorld.Load(data);
        return _blockWorld;
    }

    public static bool TEMP_IsBlockDataEmpty()
    {
        return _blockWorld.IsEmpty;
    }
}
