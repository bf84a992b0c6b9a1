// Stand-in for the sign-in SDK bridge (ZwSdkFunc): there is no SDK, it signs nobody in, so the game's own account login is the path.
public static class ZwSdkFunc
{
    /// <summary>Would open the SDK's sign-in; no SDK answers, so GameInfo.SDKMsg stays empty.</summary>
    public static void Login4SDK()
    {
    }

    /// <summary>Would sign out of the SDK and show its message; nobody is signed in (the game shows its own alerts).</summary>
    public static void Logout4SDK(string sMessage)
    {
    }

    /// <summary>Would post the chosen role to the SDK's platform; there is none.</summary>
    public static void SendNorvario4PostInfo(ulong uRoleId)
    {
    }

    /// <summary>Would ask the SDK for the device fingerprint; none comes, GameInfo.NorvarioFingerResult stays without "finger".</summary>
    public static void ZwFinger()
    {
    }
}
