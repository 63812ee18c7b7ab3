// Part of the stand-ins' host side: clears what the outside stand-ins keep when the host resets.
using UnityEngine.Advertisements;
using Facebook.Unity;

static class StandIns
{
    internal static void Reset()
    {
        FB.Reset();
        Advertisement.Reset();
        AndroidMessage.shown.Clear();
        Native.posts.Clear();
        BillingStore.Reset();
    }
}
