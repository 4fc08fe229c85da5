// Stand-in for the KTPlay SDK (game community, sign-in and friends). The service cannot be reached:
// nobody is logged in, the login view answers a failed login and the friend list answers an error.
// A test may log a user in with KTAccountManager.SetLoggedInUser and give that user's friends with
// KTFriendship.SetFriendList.
// Messages to handlers are JSON text: {"event":"<event name>","error":"<text>"}.
using System;
using System.Collections;
using System.Text.Json;
using UnityEngine;

public class KTUser
{
    public string userId;
    public string nickname;
    public string headerUrl;
    public string gender;
    public string score;
    public string rank;
    public string snsUserId;
    public string loginType;
    public string gameUserId;
    public string scoreTag;
    public string originScore;
}

public static class KTPlay
{
    // The community view never shows, so its appear and disappear handlers are never called.
    public static void SetViewDidAppearCallback(MonoBehaviour obj, Action<string> callback)
    {
    }

    public static void SetViewDidDisappearCallback(MonoBehaviour obj, Action<string> callback)
    {
    }

    public static void Show()
    {
        Debug.Log("KTPlay: community unreachable");
    }

    internal static string Message(string eventName)
    {
        return "{\"event\":\"" + eventName + "\",\"error\":\"KTPlay unreachable\"}";
    }

    internal static T EventOf<T>(string param)
    {
        return (T)Enum.Parse(typeof(T), JsonDocument.Parse(param).RootElement.GetProperty("event").GetString());
    }

    public class KTPlayCallbackParams
    {
        public enum KTPlayEvent { DID_DISAPPEAR }

        public KTPlayEvent KTPlayEventResult;

        public KTPlayCallbackParams(string param)
        {
            KTPlayEventResult = EventOf<KTPlayEvent>(param);
        }
    }
}

public static class KTAccountManager
{
    static KTUser s_user;

    // Stand-in only: logs a user in (null logs out); the user's friend list is not known yet.
    public static void SetLoggedInUser(KTUser user)
    {
        s_user = user;
        KTFriendship.SetFriendList(null);
    }

    public static bool IsLoggedIn() { return s_user != null; }

    public static KTUser CurrentAccount() { return s_user; }

    public static void ShowLoginView(bool closeable, MonoBehaviour obj, Action<string> callback)
    {
        callback(KTPlay.Message("ERROR"));
    }

    public static void logout()
    {
        s_user = null;
    }

    public class KTAccountManagerCallbackParams
    {
        public enum KTAccountManagerEvent { USER_INFO, ERROR }

        public KTAccountManagerEvent accountManagerEventResult;
        public KTUser oneUser;
        public string userId;

        public KTAccountManagerCallbackParams(string param)
        {
            accountManagerEventResult = KTPlay.EventOf<KTAccountManagerEvent>(param);
        }
    }
}

public static class KTFriendship
{
    static ArrayList s_friends;

    // Stand-in only: the logged-in user's friends (KTUser items); null: the list cannot be fetched.
    public static void SetFriendList(ArrayList friends)
    {
        s_friends = friends;
    }

    public static void FriendList(MonoBehaviour obj, Action<string> callback)
    {
        callback(KTPlay.Message(KTAccountManager.IsLoggedIn() && s_friends != null ? "FRIEND_LIST" : "ERROR"));
    }

    public class KTFriendShipCallbackParams
    {
        public enum KTFriendshipEvent { FRIEND_LIST, ERROR }

        public KTFriendshipEvent friendshipEventResult;
        public ArrayList friendList = new ArrayList();

        public KTFriendShipCallbackParams(string param)
        {
            friendshipEventResult = KTPlay.EventOf<KTFriendshipEvent>(param);
            if (friendshipEventResult == KTFriendshipEvent.FRIEND_LIST)
                friendList = new ArrayList(s_friends);
        }
    }
}
