// Stands in for the phone activity's ad SDK, reached through Unity's Android bridge (AndroidJavaClass/AndroidJavaObject).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public virtual void Call(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string cls;
        public AndroidJavaClass(string className) => cls = className;
        public T GetStatic<T>(string fieldName) => cls == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? (T)(object)new AdActivity() : default;
    }

    /// <summary>
    /// The activity: an ad started with UInit* is ready on the next frame (onAdReady with its id); a shown
    /// interstitial, reward or full-screen video sends onAdShow at once and onAdClose on the frame after next.
    /// Banners, native and splash ads do nothing. It never clicks an ad.
    /// </summary>
    class AdActivity : AndroidJavaObject
    {
        public override void Call(string methodName, params object[] args)
        {
            if (methodName.StartsWith("UInit"))
            {
                var id = args[3].ToString();
                EngineLoop.Later(() => Send("onAdReady", id));
            }
            else if (methodName is "UShowInterstitialAd" or "UShowReward" or "UShowFullScreenVideo")
            {
                var id = args[0].ToString();
                Send("onAdShow", id);
                EngineLoop.Later(() => EngineLoop.Later(() => Send("onAdClose", id)));
            }
        }

        static void Send(string method, string id) => GameObject.Find("SDKManager")?.SendMessage(method, id);
    }
}
