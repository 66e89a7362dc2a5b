// Stand-in for the two ad plug-ins (UnityEngine.Advertisements and GoogleMobileAds.Api): an ad is
// always ready, and showing one reports it as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>
		/// Always true here, while the Unity Ads call reports whether an ad is actually ready.
		/// </summary>
		public static bool IsReady() { return true; }

		/// <summary>Reports Finished on the next frame.</summary>
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("[Ad] video shown");
			Engine.NextFrame(() => options.resultCallback(ShowResult.Finished));
		}
	}
}

namespace GoogleMobileAds.Api
{
	public enum Gender { Unknown, Male, Female }

	public class Reward : EventArgs
	{
		public string Type;
		public double Amount;
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder SetBirthday(DateTime birthday) { return this; }
			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
			public Builder AddExtra(string key, string value) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		private bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		/// <summary>
		/// Here the opening and closed events fire at once and OnAdRewarded never fires, unlike the
		/// AdMob plug-in, which rewards a video that is watched to the end.
		/// </summary>
		public void Show()
		{
			loaded = false;
			UnityEngine.Debug.Log("[Ad] interstitial shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
