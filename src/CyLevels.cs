/// <summary>
/// The levels the game knows; each one's data file is Resources/Levels/ID.json.
/// </summary>
public static class CyLevels
{
    public static readonly CyLevelDesc MAIN_MENU = new CyLevelDesc("MainMenu");
    public static readonly CyLevelDesc LEVEL_INTANGIBLE = new CyLevelDesc("Intangible");
    public static readonly CyLevelDesc LEVEL_2 = new CyLevelDesc("Level2");
    public static readonly CyLevelDesc LEVEL_3 = new CyLevelDesc("Level3");

    /// <summary>
    /// The levels offered in the level picker, in browsing order.
    /// </summary>
    public static readonly CyLevelDesc[] SELECTABLE_LEVELS = { LEVEL_INTANGIBLE, LEVEL_2, LEVEL_3 };
}

public class CyLevelDesc
{
    public CyLevelDesc(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}

public enum CyPhaseId
{
    PHASE_1
}

/// <summary>
/// A level's data file.
/// </summary>
public class CyLevelFormat
{
    public Header header;

    public class Header
    {
        public string displayName;
        public int difficulty;
    }
}
