/*
 * Forwards game requests to static methods of one Java class through Unity's AndroidJavaClass,
 * each wrapper calling a single Java method by name. The class handle is created on the first call
 * and kept in a static field, so later calls reuse it. AutoLogin and IsShowUserCenter return the
 * Java method's bool directly.
 */
using UnityEngine;

public static class LeoPlugin
{
	private static AndroidJavaClass javaClass;
	private static string JAVA_CLASS = "com.CaldaRix.Publisher.Leo.LeoSDK";
	
	/// <summary>
	/// The name in JAVA_CLASS must match the Java class exactly, and it is looked up only once.
	/// </summary>
	private static AndroidJavaClass GetJavaClass()
	{
		if (javaClass != null) {
			return javaClass;
		}
		
		javaClass = new AndroidJavaClass(JAVA_CLASS);
		return javaClass;
	}
	
	public static void Initialize()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_Initialize");
	}
	
	public static void Login()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_login");
	}
	
	public static void FBLogin()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_FBLogin");
	}
	
	public static bool AutoLogin()
	{
		return GetJavaClass().CallStatic<bool>("UnityCall_Leo_autoLogin");
	}
	
	public static void Logout()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_logout");
	}
	
	public static bool IsShowUserCenter()
	{
		return GetJavaClass().CallStatic<bool>("UnityCall_Leo_isShowUserCenter");
	}
	
	public static void ShowUserCenter()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_showUserCenter");
	}
	
	public static void Buy(string productID, int goodsID, int count, string productDes)
	{
		// Arguments are passed by position, so their order and types must match the Java method's
		// signature.
		GetJavaClass().CallStatic("UnityCall_Leo_buy", productID, goodsID, count, productDes);
	}
	
	public static void Destroy()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_destroy");
	}
	
	public static void ShowJiFenQiang()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_showJiFenQiang");
	}
	
	public static void ShowAds()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_showAds");
	}
	
	public static void ShareLinkToFacebook()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_shareLinkToFacebook");
	}
	
	public static void ShowPauseAds()
	{
		GetJavaClass().CallStatic("UnityCall_Leo_showPauseAds");
	}
}
