// Stand-in for the native share plugin (Native, ServiceType): keeps and logs each post (service,
// text, image name). Nothing is posted.
using System.Collections.Generic;
using UnityEngine;

public enum ServiceType
{
    Facebook
}

public static class Native
{
    /// <summary>Host side: every post, as "service | text | image".</summary>
    public static readonly List<string> posts = new List<string>();

    public static void PresentSocialComposeView(ServiceType service, string text, Texture2D image)
    {
        string post = service + " | " + text + " | " + (image ? image.name : "no image");
        posts.Add(post);
        Debug.Log("Share " + post);
    }
}
