// Stand-in for the Kii Cloud SDK's scene component (KiiCorp.Cloud.Unity.KiiInitializeBehaviour):
// holds the app id, key and site that the launcher sets. Nothing is contacted.
using UnityEngine;
using KiiCorp.Cloud.Storage;

namespace KiiCorp.Cloud.Unity
{
    public class KiiInitializeBehaviour : MonoBehaviour
    {
        public string AppID;
        public string AppKey;
        public Kii.Site Site;
    }
}
