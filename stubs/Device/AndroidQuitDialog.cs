// Stand-in for the device's back-button quit dialog: there is no back button here, so switching it on does nothing.
public static class AndroidQuitDialog
{
	public static void SetActive(bool on)
	{
	}
}
