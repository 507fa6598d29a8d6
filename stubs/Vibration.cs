// Stand-in for the Vibration device plug-in: there is no device here, so nothing vibrates.
public static class Vibration
{
    public static void Vibrate(long milliseconds) { }
}
