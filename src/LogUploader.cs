using System;
using UnityEngine;
using KiiCorp.Cloud.Storage;

/// <summary>
/// Sends pay records to the game server's "paylog" bucket through the "add_bucket" entry.
/// </summary>
public class LogUploader
{
    private static LogUploader m_instance;

    public static LogUploader Instance()
    {
        if (m_instance == null)
            m_instance = new LogUploader();
        return m_instance;
    }

    // money: in the currency's smallest unit, e.g. "600" for 6 CNY.
    public void NewPayLog(string money, string currency, string goodsId, string channel)
    {
        JsonOrg.JsonObject log = new JsonOrg.JsonObject();
        log.Put("money", money);
        log.Put("currency", currency);
        log.Put("goods", goodsId);
        log.Put("channel", channel);
        log.Put("time", DateTime.UtcNow.ToString("u"));

        JsonOrg.JsonObject obj = new JsonOrg.JsonObject();
        obj.Put("user", LoginManager.Instance != null ? LoginManager.Instance.UserName : GlobalVars.GetDeviceID());
        obj.Put("bucket", "paylog");
        obj.Put("json", log.ToString());
        Kii.ServerCodeEntry("add_bucket").Execute(KiiServerCodeEntryArgument.NewArgument(obj), onUpload);
    }

    private void onUpload(KiiServerCodeEntry entry, KiiServerCodeEntryArgument arg, KiiServerCodeExecResult result, Exception e)
    {
        // A lost record is only logged; the purchase itself is already settled.
        if (e != null)
            Debug.LogWarning("pay log not sent: " + e.Message);
    }
}
