using Facebook.Unity;

namespace ElbeLor.Pelnoro.Conf
{
    /// <summary>
    /// Starts the SDKs that must be ready at launch. Facebook restores a kept login during Init, so
    /// FacebookUtilities.CheckFacebookLogin answers correctly from the first scene on.
    /// </summary>
    public static class SdkManager
    {
        public static void InitSDK()
        {
            FB.Init();
        }
    }
}
