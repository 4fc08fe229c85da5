// Stand-in for the Kii Cloud SDK's scene component (KiiCorp.Cloud.Unity.KiiInitializeBehaviour):
// holds the app id, key and site that the launcher sets, and delivers the server's answers each frame.
using UnityEngine;
using KiiCorp.Cloud.Storage;

namespace KiiCorp.Cloud.Unity
{
    public class KiiInitializeBehaviour : MonoBehaviour
    {
        public string AppID;
        public string AppKey;
        public Kii.Site Site;

        void Update()
        {
            Kii.DeliverPending();
        }
    }
}
