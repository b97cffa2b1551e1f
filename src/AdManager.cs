/*
 * Wraps an Android Java ad object in a singleton that survives scene loads. InitializeAds builds
 * the Java object and sets the initialized flag. The show and load methods initialize on demand
 * before forwarding static calls to it. Banner hiding does nothing until initialized, while
 * fullscreen hiding only needs the Java object to exist. OnDestroy tears down the ad view and
 * clears the flag.
 */
using UnityEngine;

public class AdManager : Singleton<AdManager> {
	private bool initialized = false;
	private bool internetConnectionAvailable = false;
	private bool internetConnectionTested = false;
	private AndroidJavaObject admobJavaObject = null;
	
	private void Start()
	{
		// Keeping the manager across scene loads means the Java object is built once rather than
		// once per scene.
		DontDestroyOnLoad(gameObject);
	}
	
	public bool AdsInitialized()
	{
		return initialized;
	}
	
	public void InitializeAds()
	{
		bool testMode = false;
		string admobId = "ca-app-pub-0000000000000000/0000000000";
		admobJavaObject = new AndroidJavaObject("com.selsaren.admob.AdMob", new object[] {admobId, testMode, 0, -1});
		
		initialized = true;
	}
	
	public void ShowAds()
	{
		if (!initialized)
		{
			// Tries to initialize on demand, then logs and returns if the flag is still unset.
			InitializeAds();
			if (!initialized)
			{
				Debug.LogError("AdManager::ShowAds - show ads called before initialization and could not complete initialization (yet), returning");
				return;
			}
		}

		if (admobJavaObject == null)
			return;

		admobJavaObject.CallStatic("ShowAd");
	}
	
	public void HideAds()
	{
		if (!initialized)
			return;

		if (admobJavaObject == null)
			return;

		admobJavaObject.CallStatic("HideAd");
	}

	public void LoadFullScreenAd()
	{
		if (!initialized)
			InitializeAds();
		
		if (admobJavaObject == null)
			return;
		
		admobJavaObject.CallStatic("LoadFullscreenAd");	
	}

	public void ShowFullscreenAd()
	{
		if (!initialized)
			InitializeAds();
		
		if (admobJavaObject == null)
			return;

		admobJavaObject.CallStatic("ShowFullscreenAd");		
	}

	public void HideFullscreenAd(bool removeAd = true)
	{
		if (admobJavaObject == null)
			return;
		
		admobJavaObject.CallStatic("HideFullscreenAd", removeAd);
	}

	private void OnDestroy()
	{
		if (admobJavaObject != null)
		{
			admobJavaObject.CallStatic("DestroyAdView");
			// With the flag cleared, a later ShowAds or load call would run InitializeAds and
			// build a fresh Java object.
			initialized = false;
		}
	}
	
	public bool IsNetworkAvailable(bool forceCheckConnection = false)
	{
		// Returns true whatever forceCheckConnection is; the connection fields above are not read
		// here.
		return true;
	}
}
