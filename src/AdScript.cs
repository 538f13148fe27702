using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.UI;

public class AdScript : MonoBehaviour
{
	private BannerView bannerView;
	// Start is called before the first frame update
	public void Start()
	{
		string appId = "ca-app-pub-0000000000000000~0000000000";

		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize(appId);

		// The banner is created here, so CargarAnuncio and QuitarAnuncio must not run before
		// Start.
		RequestBanner();
	}

	private void RequestBanner()
	{
		string adUnitId = "ca-app-pub-0000000000000000/0000000000";

		// Create a 320x50 banner at the bottom of the screen.
		this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
	}
	/// <summary>
	/// Each call builds a new request and reloads the same banner.
	/// </summary>
	public void CargarAnuncio()
	{
		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();

		// Load the banner with the request.
		this.bannerView.LoadAd(request);

		bannerView.Show();
	}
	public void QuitarAnuncio()
	{
		bannerView.Hide();
	}
	// The banner is made again each time the scene loads, so the old one is released here.
	void OnDestroy()
	{
		bannerView.Destroy();
	}
}
