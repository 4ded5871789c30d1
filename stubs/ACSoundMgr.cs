// Stand-in for the sound device layer: there is no audio output here, so it only keeps what would
// be playing, the category volumes and the mute switch.
using System.Collections.Generic;

public static class ACSoundMgr
{
    private static readonly Dictionary<CyAudioCategoryId, float> _categoryVolumes = new Dictionary<CyAudioCategoryId, float>();
    private static string _loopingClip;

    public static bool IsMute { get; set; }

    public static void PlaySoundClip(string clipName, bool loop = false, float delay = 0f)
    {
        if (loop)
        {
            _loopingClip = clipName;
        }
    }

    public static void SetSoundCategoryVolume(CyAudioCategoryId category, float volume)
    {
        _categoryVolumes[category] = volume;
    }
}
