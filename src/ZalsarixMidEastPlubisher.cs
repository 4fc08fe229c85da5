/*
 * Adds a second publisher whose only platform-specific behaviour is asking a Java class whether
 * the game's pay view should be shown. ZalsarixMidEastPlugin creates that class handle on first
 * use and caches it.
 */
using UnityEngine;

using Obfuscation = System.Reflection.ObfuscationAttribute;

public class ZalsarixMidEastPlugin
{
	private static AndroidJavaClass javaClass;

    private static string JAVA_CLASS = "com.CaldaRix.Publisher.SolnoTia.SolnoTiaSDK";
	
	private static AndroidJavaClass GetJavaClass()
	{
		if (javaClass != null) {
			return javaClass;
		}
		
		javaClass = new AndroidJavaClass(JAVA_CLASS);
		return javaClass;
	}

    public static bool IsShowGamePayView()
	{
		return GetJavaClass().CallStatic<bool>("UnityCall_SolnoTia_IsShowGamePayView");
	}
}

/// <summary>
/// Every other Publisher member keeps its base default.
/// </summary>
public class ZalsarixMidEastPublisher : Publisher
{
    public override string GetPublisherName()
    {
        return "ZalsarixMidEastPublisher";
    }

    public override bool IsShowGamePayView()
    {
        return ZalsarixMidEastPlugin.IsShowGamePayView();
    }
};
