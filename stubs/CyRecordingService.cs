// Stand-in for the replay recording SDK and the front camera, devices that are not here. Recording
// and face-cam are supported unless GAME_NO_RECORDING=1; face-cam permission is granted unless
// GAME_REFUSE_FACECAM=1, and answered through the registered callbacks.
using System;
using UnityEngine;

public static class CyRecordingService
{
    private static bool _isRecording;
    private static bool _isFaceCamEnabled;
    private static Action<bool> _faceCamPermissionCallbacks;

    public static bool IsRecordingSupported
    {
        get { return Environment.GetEnvironmentVariable("GAME_NO_RECORDING") != "1"; }
    }

    public static bool IsFaceCamSupported
    {
        get { return IsRecordingSupported; }
    }

    public static void StartRecording()
    {
        _isRecording = IsRecordingSupported;
    }

    public static void StopRecording()
    {
        _isRecording = false;
    }

    public static bool IsFaceCamEnabled()
    {
        return _isFaceCamEnabled;
    }

    public static void EnableFaceCam()
    {
        _isFaceCamEnabled = true;
    }

    public static void DisableFaceCam()
    {
        _isFaceCamEnabled = false;
    }

    public static void RegisterFaceCamPermissionCallback(Action<bool> callback)
    {
        _faceCamPermissionCallbacks += callback;
    }

    public static void UnregisterFaceCamPermissionCallback(Action<bool> callback)
    {
        _faceCamPermissionCallbacks -= callback;
    }

    public static void RequestFaceCamPermission()
    {
        bool isGranted = Environment.GetEnvironmentVariable("GAME_REFUSE_FACECAM") != "1";
        if (_faceCamPermissionCallbacks != null)
        {
            _faceCamPermissionCallbacks(isGranted);
        }
    }

    /// <summary>
    /// Opens the game's channel of shared replays.
    /// </summary>
    public static void ShowGameChannel()
    {
        Application.OpenURL("https://replays.example.com/channel");
    }
}
