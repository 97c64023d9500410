namespace Dramevio.Common.Requests {
    public static class PlatformKeys {
        public const string STORE_ANDROID = "android_google";
        public const string DRAMEVIO_ANDROID = "android";
        public const string STORE_APPLE = "apple";
        public const string DRAMEVIO_APPLE = "apple_enterprise";
        public const string WINDOWS = "windows";

        public static string Resolve() {
#if UNITY_IOS
            bool isDramevioDistributor = (AppBuild.Store == SdkBuild.Dramevio);
            return (isDramevioDistributor ? DRAMEVIO_APPLE : STORE_APPLE);
#elif UNITY_ANDROID
            return STORE_ANDROID;
#elif UNITY_WP8 || UNITY_WSA
            return WINDOWS;
#else
            return null;
#endif
        }
    }
}
