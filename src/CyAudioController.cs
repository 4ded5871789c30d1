/// <summary>
/// Picks the background music for the menus and for the current level.
/// </summary>
public class CyAudioController
{
    private string _currentBgmClip;

    public void PlayMenuBgm()
    {
        PlayBgm("MenuBgm");
    }

    public void PlayLevelBgm()
    {
        PlayBgm("LevelBgm-" + CyMain.LevelController.CurrentLevelDesc.Id);
    }

    private void PlayBgm(string clipName)
    {
        // The track already playing goes on rather than starting over.
        if (clipName != _currentBgmClip)
        {
            _currentBgmClip = clipName;
            ACSoundMgr.PlaySoundClip(clipName, true);
        }
    }
}

public enum CyAudioCategoryId
{
    SOUND,
    MUSIC
}
