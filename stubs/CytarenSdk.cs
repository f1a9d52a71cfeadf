// Stand-in for the Cytaren ad SDK: serves no ad, keeps the banner's state and the interstitial count, prints a line a call.
public enum BannerPosition { TOP }
public enum BannerSize { SMART }

public class CytarenSdk {
	public static readonly CytarenSdk Instance = new ();
	public bool bannerShown;
	public int interstitials;

	public void ShowInterstitial () => Console.WriteLine ("ad: interstitial " + ++interstitials);
	public void ShowBanner (int position, int size) { bannerShown = true; Console.WriteLine ($"ad: banner {(BannerPosition)position} {(BannerSize)size}"); }
	public void CloseBanner () { bannerShown = false; Console.WriteLine ("ad: banner closed"); }
}
