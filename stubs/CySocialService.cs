// Stand-in for the Facebook and Twitter posting services: no network here. A post is written to
// stderr, and fails when GAME_OFFLINE=1 says the device is offline.
using System;
using UnityEngine;

public class CySocialService
{
    private bool _isSignedIn;

    public void Authenticate()
    {
        _isSignedIn = !CyGameService.IsOffline;
    }

    public void ReportScoreToFacebook(string levelName, CyTimeScore time, Action<bool> onDone)
    {
        Post("Facebook", levelName, time, onDone);
    }

    public void ReportScoreToTwitter(string levelName, CyTimeScore time, Action<bool> onDone)
    {
        Post("Twitter", levelName, time, onDone);
    }

    private void Post(string site, string levelName, CyTimeScore time, Action<bool> onDone)
    {
        if (_isSignedIn)
        {
            Debug.Log(site + ": I lasted " + time.AsString + " seconds on " + levelName + "!");
        }
        onDone(_isSignedIn);
    }
}
