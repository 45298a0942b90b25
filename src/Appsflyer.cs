using UnityEngine;

public class Appsflyer : MonoBehaviour
{
    void Awake()
    {
        AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(true);
#if UNITY_ANDROID
        AppsFlyer.setAppID(GeneralConfig.PackageName);
        AppsFlyer.init("APPSFLYER_DEV_KEY");
#elif UNITY_IOS
        AppsFlyer.setAppID("IOS_APP_ID");
        AppsFlyer.init("APPSFLYER_DEV_KEY");

#endif
    }
}
