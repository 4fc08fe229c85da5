// Stand-in for the Kii Cloud SDK (KiiCorp.Cloud.Storage): the game's server code entries.
// An entry answers through the handler that a test or run sets for its name; the handler gets the
// argument's JSON and gives the reply. With no handler the call fails as with an unreachable server.
// As with the SDK, an asynchronous call answers on a later frame: KiiInitializeBehaviour delivers it.
using System;
using System.Collections.Generic;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
    public static class Kii
    {
        public enum Site { JP, SG, CN3 }

        static Dictionary<string, Func<JsonObject, JsonObject>> s_handlers = new Dictionary<string, Func<JsonObject, JsonObject>>();
        // Answers waiting for the next frame.
        internal static List<Action> s_pending = new List<Action>();

        public static KiiServerCodeEntry ServerCodeEntry(string entryName)
        {
            return new KiiServerCodeEntry(entryName);
        }

        // Stand-in only: the server's answer for one entry name.
        public static void SetServerCodeHandler(string entryName, Func<JsonObject, JsonObject> handler)
        {
            s_handlers[entryName] = handler;
        }

        // Also drops the answers not yet delivered.
        public static void ClearServerCodeHandlers()
        {
            s_handlers.Clear();
            s_pending.Clear();
        }

        internal static void DeliverPending()
        {
            Action[] due = s_pending.ToArray();
            s_pending.Clear();
            foreach (Action a in due)
            {
                a();
            }
        }

        internal static Func<JsonObject, JsonObject> GetHandler(string entryName)
        {
            Func<JsonObject, JsonObject> h;
            s_handlers.TryGetValue(entryName, out h);
            return h;
        }
    }

    public delegate void KiiServerCodeEntryCallback(KiiServerCodeEntry entry, KiiServerCodeEntryArgument argument, KiiServerCodeExecResult result, Exception exception);

    public class KiiServerCodeEntry
    {
        string m_name;

        internal KiiServerCodeEntry(string name)
        {
            m_name = name;
        }

        // Runs the entry and throws what the server call would.
        public KiiServerCodeExecResult Execute(KiiServerCodeEntryArgument argument)
        {
            Func<JsonObject, JsonObject> handler = Kii.GetHandler(m_name);
            if (handler == null)
            {
                throw new Exception("Kii server unreachable: " + m_name);
            }
            // The argument goes over the wire as JSON text.
            JsonObject reply = handler(new JsonObject(argument.ToJson().ToString()));
            return new KiiServerCodeExecResult(new JsonObject().Put("returnedValue", reply));
        }

        // The server answers on the next frame; the callback gets the result or the failure.
        public void Execute(KiiServerCodeEntryArgument argument, KiiServerCodeEntryCallback callback)
        {
            Kii.s_pending.Add(delegate { Answer(argument, callback); });
        }

        void Answer(KiiServerCodeEntryArgument argument, KiiServerCodeEntryCallback callback)
        {
            KiiServerCodeExecResult result = null;
            Exception error = null;
            try
            {
                result = Execute(argument);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (callback != null)
            {
                callback(this, argument, result, error);
            }
        }
    }

    public class KiiServerCodeEntryArgument
    {
        JsonObject m_json;

        public static KiiServerCodeEntryArgument NewArgument(JsonObject json)
        {
            KiiServerCodeEntryArgument arg = new KiiServerCodeEntryArgument();
            arg.m_json = json;
            return arg;
        }

        internal JsonObject ToJson() { return m_json; }
    }

    public class KiiServerCodeExecResult
    {
        JsonObject m_value;

        internal KiiServerCodeExecResult(JsonObject value)
        {
            m_value = value;
        }

        // {"returnedValue": <the server's reply>}
        public JsonObject ReturnedValue { get { return m_value; } }
    }
}
