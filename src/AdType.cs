public enum AdType
{
    /// <summary>
    /// Null is the default value of the enum, not an ad request.
    /// </summary>
    Null,
    ShowBanner,
    CloseBanner,
    ShowNativeBanner,
    CloseNativeBanner,
    ShowInterstitialAd,//插屏
    ShowReward,//激励视频
    ShowFullScreenVideo,//全屏视频
    ShowNativeInterstitialAd,//原生插屏
    ShowSplashAd,//开屏广告
}
