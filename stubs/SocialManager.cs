// Stand-in for the achievements service (Core.SocialManager): keeps each reported achievement and
// calls back as done.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class SocialManager : MonoBehaviour
    {
        public List<string> achievements = new List<string>();

        public void ReportProgress(string id, bool completed, Action<bool> callback)
        {
            achievements.Add(id);
            Debug.Log("Achievement " + id + (completed ? " completed" : " in progress"));
            if (callback != null)
                callback(true);
        }
    }
}
