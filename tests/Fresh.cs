using UnityEngine;

// The tests share the engine's one scene, so they run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Fresh
{
	// The example's scene on a fresh account, as the player sees it after signing in
	public static void Scene()
	{
		PlayerPrefs.DeleteAll();
		MjSave.Reset();
		// The mode is set before the scene loads, so the table comes up single-player.
		MjGameControl.GameMode = GameMode.SinglePlayer;
		global::Scene.Load();
	}
}
