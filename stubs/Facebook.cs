// Stand-in for the social SDK (Facebook.Unity): Init answers at once that the SDK is ready and keeps
// the overlay callback, so the host can show or hide the SDK's overlay. Nothing reaches a server.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Host side: the callback Init got, and how many times the app was activated.</summary>
        public static Action<bool> onHideUnity;
        public static int activations;

        public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
        {
            Debug.Log("FB.Init");
            FB.onHideUnity = onHideUnity;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            activations++;
            Debug.Log("FB.ActivateApp");
        }

        internal static void Reset()
        {
            onHideUnity = null;
            activations = 0;
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Declares the namespace that TSHangar names; nothing of it is used.</summary>
    public static class Json { }
}
