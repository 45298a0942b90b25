// Stand-in for the Firebase SDK (app dependency check and Analytics): an analytics service, so it
// prints what it is sent.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        public static void SetAnalyticsCollectionEnabled(bool enabled) { Console.WriteLine("[Firebase] collection enabled " + enabled); }

        public static void SetUserProperty(string name, string property) { Console.WriteLine("[Firebase] user property " + name + " = " + property); }
    }
}
