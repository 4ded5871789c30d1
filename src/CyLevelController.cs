using UnityEngine;

/// <summary>
/// Loads the level shown behind the menus or played, and times a run.
/// </summary>
public class CyLevelController : MonoBehaviour
{
    private const string LEVEL_DATA_FOLDER = "Levels/";

    private float _elapsedSeconds;
    private bool _isLevelStarted;

    public CyLevelDesc CurrentLevelDesc { get; private set; }
    public CyPhaseId CurrentPhase { get; private set; }
    public CyLevelFormat.Header CurrentLevelHeader { get; private set; }

    /// <summary>
    /// Whether the level shows its blocks as played rather than as a menu background.
    /// </summary>
    public bool IsGameBlockConfig { get; private set; }

    public CyTimeScore ElapsedTime { get { return new CyTimeScore(_elapsedSeconds); } }

    public void LoadLevel(CyLevelDesc desc, CyPhaseId phase)
    {
        TextAsset data = Resources.Load<TextAsset>(LEVEL_DATA_FOLDER + desc.Id);
        CurrentLevelHeader = JsonUtility.FromJson<CyLevelFormat>(data.text).header;
        CurrentLevelDesc = desc;
        CurrentPhase = phase;
    }

    public void LoadMenuBlockConfig()
    {
        IsGameBlockConfig = false;
    }

    public void LoadGameBlockConfig()
    {
        IsGameBlockConfig = true;
    }

    /// <summary>
    /// Starts the run's clock from zero and frees pause channel 1, which quitting a run holds.
    /// </summary>
    public void StartLevel()
    {
        _elapsedSeconds = 0.0f;
        _isLevelStarted = true;
        CyMain.Unpause(1);
    }

    private void Update()
    {
        // Pause channel 2 is held whenever the game HUD is not up.
        if (_isLevelStarted && !CyMain.IsPaused(2))
        {
            _elapsedSeconds += Time.deltaTime;
        }
    }
}
