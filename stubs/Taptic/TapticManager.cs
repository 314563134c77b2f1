// Stand-in for the haptics plugin (not on this machine): nothing vibrates; each impact and notification asked for
// is recorded.
using System.Collections.Generic;

public enum TapticImpact { Light, Medium, Heavy }

public enum TapticNotification { Success, Warning, Error }

public static class TapticManager
{
    public static bool Supported = true;
    public static readonly List<string> Played = new List<string>();

    public static bool IsSupport()
    {
        return Supported;
    }

    public static void Impact(TapticImpact impact)
    {
        Played.Add("Impact " + impact);
    }

    public static void Notification(TapticNotification notification)
    {
        Played.Add("Notification " + notification);
    }
}
