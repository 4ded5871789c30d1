using UnityEngine;

/// <summary>
/// The player's saved settings and best times, kept in PlayerPrefs. Changes are written by Save.
/// </summary>
public class CyPrefs
{
    private const string KEY_APP_STARTUP_COUNT = "AppStartupCount";
    private const string KEY_INPUT_INVERTED = "InputInverted";
    private const string KEY_SOUND_ENABLED = "SoundEnabled";
    private const string KEY_RECORD_REPLAY = "RecordReplayEnabled";
    private const string KEY_RECORD_FACECAM = "RecordFaceCamEnabled";
    private const string KEY_CUSTOM_PLAYER_MODEL = "CustomPlayerModelIndex";
    private const string KEY_BEST_TIME_PREFIX = "BestTime.";

    public int GetAppStartupCount()
    {
        return PlayerPrefs.GetInt(KEY_APP_STARTUP_COUNT, 0);
    }

    /// <summary>
    /// Counts one more run of the app.
    /// </summary>
    public void CountAppStartup()
    {
        PlayerPrefs.SetInt(KEY_APP_STARTUP_COUNT, GetAppStartupCount() + 1);
    }

    public bool IsInputInverted() { return GetBool(KEY_INPUT_INVERTED, false); }
    public void SetInputInverted(bool value) { SetBool(KEY_INPUT_INVERTED, value); }

    public bool IsSoundEnabled() { return GetBool(KEY_SOUND_ENABLED, true); }
    public void SetSoundEnabled(bool value) { SetBool(KEY_SOUND_ENABLED, value); }

    public bool IsRecordReplayEnabled() { return GetBool(KEY_RECORD_REPLAY, false); }
    public void SetRecordReplayEnabled(bool value) { SetBool(KEY_RECORD_REPLAY, value); }

    public bool IsRecordFaceCamEnabled() { return GetBool(KEY_RECORD_FACECAM, false); }
    public void SetRecordFaceCamEnabled(bool value) { SetBool(KEY_RECORD_FACECAM, value); }

    /// <summary>
    /// Zero when the level has never been finished.
    /// </summary>
    public CyTimeScore GetLevelBestTime(string levelId)
    {
        return CyTimeScore.FromHundredths(PlayerPrefs.GetInt(KEY_BEST_TIME_PREFIX + levelId, 0));
    }

    /// <summary>
    /// Forgets the level's best time, as if it had never been played.
    /// </summary>
    public void ClearLevelBestTime(string levelId)
    {
        PlayerPrefs.DeleteKey(KEY_BEST_TIME_PREFIX + levelId);
    }

    /// <summary>
    /// -1 (the default model) when no custom model was chosen.
    /// </summary>
    public int GetCustomPlayerModelIndex()
    {
        return PlayerPrefs.GetInt(KEY_CUSTOM_PLAYER_MODEL, -1);
    }

    public void SetCustomPlayerModelIndex(int index)
    {
        PlayerPrefs.SetInt(KEY_CUSTOM_PLAYER_MODEL, index);
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
