// Plain stand-in for the Heyzap ad network, which can't be had here: it never has an ad. Each ad kind keeps the
// listener it is given in displayListener, where a caller can tell it an ad's state as the network would.
public static class HeyzapAds {
	public const int FLAG_NO_OPTIONS = 0;

	public static void start(string publisherId, int flags) {}
}

public static class HZInterstitialAd {
	public delegate void AdDisplayListener(string adState, string adTag);

	public static AdDisplayListener displayListener;

	public static void setDisplayListener(AdDisplayListener listener) {
		displayListener = listener;
	}

	public static void show() {
		displayListener("failed", "");
	}
}

public static class HZVideoAd {
	public delegate void AdDisplayListener(string adState, string adTag);

	public static AdDisplayListener displayListener;

	public static void setDisplayListener(AdDisplayListener listener) {
		displayListener = listener;
	}

	public static bool isAvailable() {
		return false;
	}

	public static void fetch() {
		displayListener("fetched_failed", "");
	}

	public static void show() {
		displayListener("failed", "");
	}
}
