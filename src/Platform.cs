public class Platform
{
	// the build's store: no shop at all, or Amazon's
	public static bool noShop = false;
	/// <summary>
	/// Plain statics, read for example by HideWhenNoShop in Awake.
	/// </summary>
	public static bool amazon = false;
}
