// Stand-in for the platform's game service (sign-in, achievements, leaderboards): no such service
// here. It signs in unless GAME_OFFLINE=1 says the device is offline, and keeps the unlocked
// achievements in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CyGameService
{
    private readonly HashSet<string> _unlockedAchievements = new HashSet<string>();
    private bool _isSignedIn;

    internal static bool IsOffline
    {
        get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1"; }
    }

    public void Authenticate(Action<bool> onDone)
    {
        _isSignedIn = !IsOffline;
        onDone(_isSignedIn);
    }

    public bool IsAvailable()
    {
        return _isSignedIn;
    }

    public void ShowAchievements()
    {
        Debug.Log("Achievements: " + string.Join(", ", _unlockedAchievements));
    }

    public void ShowLeaderboard(string levelId)
    {
        Debug.Log("Leaderboard: " + levelId);
    }

    public void UnlockAchievement(string achievementId)
    {
        _unlockedAchievements.Add(achievementId);
    }
}
