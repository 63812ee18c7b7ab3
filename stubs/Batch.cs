// Stand-in for the push notification plugin (Batch): keeps its settings and logs the start.
using UnityEngine;

namespace Batch
{
    public class Config
    {
        public string AndroidAPIKey;
    }

    public class PushModule
    {
        public string GCMSenderID;
        public bool isSetup;

        public void Setup()
        {
            isSetup = true;
            Debug.Log("Batch push set up for sender " + GCMSenderID);
        }
    }

    public class BatchPlugin : MonoBehaviour
    {
        public PushModule Push = new PushModule();
        public Config startedWith;

        public void StartPlugin(Config config)
        {
            startedWith = config;
            Debug.Log("Batch started with key " + config.AndroidAPIKey);
        }
    }
}
