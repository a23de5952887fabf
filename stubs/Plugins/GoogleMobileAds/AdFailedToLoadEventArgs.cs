// Stand-in for Google Mobile Ads: the failure details of an interstitial that did not load.
using System;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Carries the failure message for an ad that did not load.
	/// </summary>
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public AdFailedToLoadEventArgs()
		{
		}

		public string Message
		{
			get;
			set;
		}
	}
}
