// Stand-in for the AppsFlyer attribution SDK: an analytics service, so it prints what it is sent.
using System;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Console.WriteLine("[AppsFlyer] key " + key); }

    public static void setIsDebug(bool debug) { Console.WriteLine("[AppsFlyer] debug " + debug); }

    public static void setAppID(string appId) { Console.WriteLine("[AppsFlyer] app id " + appId); }

    public static void init(string key) { Console.WriteLine("[AppsFlyer] init " + key); }
}
