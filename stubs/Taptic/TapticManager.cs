// Stand-in for the haptics plugin (not on this machine): haptics are reported supported; nothing vibrates.

public enum TapticImpact { Light, Medium, Heavy }

public enum TapticNotification { Success, Warning, Error }

public static class TapticManager
{
    public static bool IsSupport()
    {
        return true;
    }

    public static void Impact(TapticImpact impact)
    {
    }

    public static void Notification(TapticNotification notification)
    {
    }
}
