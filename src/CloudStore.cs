using System;
using System.Collections;
using UnityEngine;
using KiiCorp.Cloud.Storage;

/// <summary>
/// The email account on the game's server: an email and password bound to the player's account
/// let another device log in to it and take its progress.
/// </summary>
public class CloudStore
{
    private static CloudStore m_instance;

    public static CloudStore Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new CloudStore();
            return m_instance;
        }
    }

    // Binds the email and password to the account in use (device or social id).
    public void BindEmail(string email, string password, Action<KiiState> callback)
    {
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", LoginManager.Instance.UserName);
        obj.Put("email", email);
        obj.Put("password", password);
        Execute("bind_email", obj, delegate(Hashtable ht)
        {
            callback(ht == null ? KiiState.NetworkError : ht.ContainsKey("err") ? KiiState.BindEmailFailed : KiiState.BindEmailSuccess);
        });
    }

    /// <summary>
    /// Logs in with email and password. On success the account the server names ("user")
    /// becomes this device's account; its progress comes with DownloadProgressData.
    /// </summary>
    public void LoginWithEmail(string email, string password, Action<KiiState> callback)
    {
        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("email", email);
        obj.Put("password", password);
        Execute("login_email", obj, delegate(Hashtable ht)
        {
            if (ht == null)
            {
                callback(KiiState.NetworkError);
                return;
            }
            if (ht.ContainsKey("err") || !ht.ContainsKey("user"))
            {
                callback(KiiState.LoginFailed);
                return;
            }
            SaveDataInJson.Instance.SetString("user_name", ht["user"].ToString());
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            callback(KiiState.Success);
        });
    }

    // Syncs the account from the server, whose progress replaces the local one.
    public void DownloadProgressData(Action callback)
    {
        LoginManager.Instance.loginKii(delegate(bool success)
        {
            callback();
        });
    }

    // The reply as a table, or null when the server could not be reached.
    private void Execute(string entryName, JsonOrg.JsonObject obj, Action<Hashtable> onReply)
    {
        KiiServerCodeEntry entry = Kii.ServerCodeEntry(entryName);
        entry.Execute(KiiServerCodeEntryArgument.NewArgument(obj), delegate(KiiServerCodeEntry e, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception ex)
        {
            if (ex != null)
            {
                Debug.Log(entryName + " failed: " + ex.Message);
                onReply(null);
                return;
            }
            onReply(JSON.JsonDecode(result.ReturnedValue.GetString("returnedValue")) as Hashtable);
        });
    }
}
