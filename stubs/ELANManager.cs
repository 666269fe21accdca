// Stand-in for ELAN (Easy Local Android Notifications): no notification opens the app here, so the id stays 0.
public class ELANManager
{
	static int notifID;

	// Id of the notification that opened the app, 0 for none.
	public static int GetNotifID()
	{
		return notifID;
	}

	public static void ClearNotifID()
	{
		notifID = 0;
	}
}
