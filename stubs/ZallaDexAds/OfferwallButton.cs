// Stand-in for the ad offerwall: keeps the gem-reward and offerwall-closed callbacks and counts the preloads;
// it never rewards by itself (only a caller of gemCallback does).
using System;

public static class OfferwallButton
{
	public static Action<int> gemCallback;
	public static Action tapjoyCallback;
	public static int preloads;

	public static void SetGemCallback(Action<int> callback)
	{
		gemCallback = callback;
	}

	public static void SetTapjoyCallback(Action callback)
	{
		tapjoyCallback = callback;
	}

	public static void PreloadTapjoy()
	{
		preloads++;
	}
}
