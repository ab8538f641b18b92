// Stand-in for the class the bundle-version tracker plug-in generates (not available here): the game's
// version history with the current version and Android bundle version code.
public class TrackedBundleVersionInfo
{
	public readonly string version;
	public readonly int index;

	public TrackedBundleVersionInfo (string version, int index)
	{
		this.version = version;
		this.index = index;
	}
}

public class TrackedBundleVersion
{
	public static readonly TrackedBundleVersionInfo Version_1_0 = new TrackedBundleVersionInfo ("1.0", 0);
	public static readonly int CurrentAndroidBundleVersionCode = 1;

	public static TrackedBundleVersionInfo Current { get { return Version_1_0; } }
}
