// Stand-in for the ad networks (ZallaDexAds): records which network an ad was asked of; shows nothing.
using System.Collections.Generic;

namespace ZallaDexAds
{
	public static class AdsController
	{
		public static List<string> asked = new List<string>();

		public static void showChartboost()
		{
			asked.Add("chartboost");
		}

		public static void showAdmob()
		{
			asked.Add("admob");
		}

		public static void showApplovin()
		{
			asked.Add("applovin");
		}
	}
}
