/*
 * Reports build settings: GetPublisher always yields 0, while GetChannelId reads the channel id
 * from a Java class whose handle is created once and cached.
 */
using UnityEngine;

public static class ArkConfig
{
	private static AndroidJavaClass javaClass;
	private static string JAVA_CLASS = "com.CaldaRix.Publisher.Ark.ArkSDK";
	
	private static AndroidJavaClass GetJavaClass()
	{
		if (javaClass != null) {
			return javaClass;
		}
		
		javaClass = new AndroidJavaClass(JAVA_CLASS);
		return javaClass;
	}
	
	public static int GetPublisher()
	{
		return 0;
	}
	
	public static string GetChannelId()
	{
		return GetJavaClass().CallStatic<string>("UnityCall_Ark_GetChannelId");
	}
};
