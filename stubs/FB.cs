// Stand-in for the Facebook SDK (a sign-in service): nobody is ever logged in here.
public static class FB {
	public static bool IsLoggedIn { get { return false; } }
}
