/// <summary>
/// The level's visual parameters (colors and effects), which change by themselves as a level's
/// phases go by unless halted.
/// </summary>
public class CyLevelEffectController
{
    public string ParameterLevelId { get; private set; }
    public CyPhaseId ParameterPhase { get; private set; }
    public bool HaltParameterAutoChanges { get; set; }

    /// <summary>
    /// Applies the level and phase's parameters at once.
    /// </summary>
    public void ForceParameterChange(string levelId, CyPhaseId phase)
    {
        ParameterLevelId = levelId;
        ParameterPhase = phase;
    }
}
