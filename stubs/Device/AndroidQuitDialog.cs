// Stand-in for the device's back-button quit dialog: keeps whether it is switched on.
public static class AndroidQuitDialog
{
	public static bool active;

	public static void SetActive(bool on)
	{
		active = on;
	}
}
