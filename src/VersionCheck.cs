/// <summary>
/// Whether this is the newest version. Nothing tells where a newer version would be learned, so it
/// stays true.
/// </summary>
public class VersionCheck
{
    public static bool newest = true;
}
