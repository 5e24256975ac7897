/*
 * Builds analytics events of four kinds (general gameplay events, user attribution records,
 * payments and rewarded-ad outcomes), fills them from the current user, device and attribution
 * data, and posts them as hand-built JSON to the analytic/events endpoint. Each kind is appended
 * as a struct to its own list. Basic events wait until the list passes a count threshold or an
 * important event arrives. User, payment and ad events start a send at once. A send coroutine
 * reads the queue length, builds the request body from the same queue, waits for the response, and
 * on success drops that many events from the front, so events queued meanwhile survive and failed
 * batches stay for the next send. A flag lets only one basic send run at a time, and the ad path
 * posts just the one event it was given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class ApiAnalytic : ApiBase
{
    /// <summary>
    /// One general gameplay event. AddBasicEvent sets data_type to "events", and GenerateJsonEvent
    /// serializes the struct as {"data_type":...,"parameters":{...}}.
    /// </summary>
    [Serializable]
    public struct AnalyticEventBasic
    {
        public string data_type;
        public AnalyticEventBasicParameter parameters;
    }
    /// <summary>
    /// Wrapper whose array becomes the "events" array of the request body built by
    /// GenerateJsonEvents.
    /// </summary>
    [Serializable]
    public struct AnalyticEventBasicHolder
    {
        public AnalyticEventBasic[] events;
    }
    /// <summary>
    /// Every field is a string. GenerateJsonParams always writes userid, type, ts_event and
    /// platform. It writes each other field only when it is neither null nor empty.
    /// </summary>
    [Serializable]
    public struct AnalyticEventBasicParameter
    {
        public string userid;
        public string type;
        public string ts_event;
        public string platform;

        public string ad_id;
        public string os_version;
        public string app_version;

        public string panel_name;
        public string panel_tab_name;
        public string skin_name;
        public string skin_id;
        public string currency_type;
        public string tickets_type;
        public string level_name;
        public string level_id;
        public string arena_id;
        public string play_count;
        public string retry_count;
        public string checkpoint_id;
        public string amount;
        public string time_spent;

        public string product_id;
    }

    /// <summary>
    /// One user attribution record. GenerateJsonEvent forces data_type to "users" when serializing,
    /// whatever value is stored here.
    /// </summary>
    [Serializable]
    public struct AnalyticEventUser
    {
        public string data_type;
        public AnalyticEventUserParameter parameters;
    }
    /// <summary>
    /// Wrapper for a user event array. Only its first element reaches the JSON, because
    /// GenerateJsonEventArray for this type writes at most one event.
    /// </summary>
    [Serializable]
    public struct AnalyticEventUserHolder
    {
        public AnalyticEventUser[] events;
    }
    /// <summary>
    /// userid, country, ts_creation and platform are always written. The rest are written only when
    /// non-empty.
    /// </summary>
    [Serializable]
    public struct AnalyticEventUserParameter
    {
        public string userid;
        public string country;
        public string platform;
        public string ts_creation;

        public string network;
        public string campaign;
        public string adgroup;
        public string creative;
        public string ad_id;
        public string email;
        public string facebook_id;
        public string os_version;
        public string app_version; 
        public string ts_update;
    }

    /// <summary>
    /// One payment. AddPaymentEvent sets data_type to "payment", and serialization writes the
    /// stored value unchanged.
    /// </summary>
    [Serializable]
    public struct AnalyticEventPayment
    {
        public string data_type;
        public AnalyticEventPaymentParameter parameters;
    }
    /// <summary>
    /// Wrapper whose whole array is serialized, separated by commas.
    /// </summary>
    [Serializable]
    public struct AnalyticEventPaymentHolder
    {
        public AnalyticEventPayment[] events;
    }
    /// <summary>
    /// All fields except system_payment_id are always written, so a null one appears as an empty
    /// string.
    /// </summary>
    [Serializable]
    public struct AnalyticEventPaymentParameter
    {
        public string userid;
        public string country;
        public string ts_payment;
        public string amount_eur;
        public string provider;
        public string package;

        public string system_payment_id;
    }

    /// <summary>
    /// One rewarded-ad record. AddAdEvent sets data_type to "adsales_data_new", and that same
    /// string selects the ad branch in HandleRequestResponse.
    /// </summary>
    [Serializable]
    public struct AnalyticEventAdsales
    {
        public string data_type;
        public AnalyticEventAdsalesParameter parameters;
    }
    /// <summary>
    /// Wrapper built around a single event by GetJsonPostAdsales.
    /// </summary>
    [Serializable]
    public struct AnalyticEventAdsalesHolder
    {
        public AnalyticEventAdsales[] events;
    }
    /// <summary>
    /// The string fields from ts to format are always written, and the other strings only when
    /// non-empty. Every int field is always written as an unquoted JSON number.
    /// </summary>
    [Serializable]
    public struct AnalyticEventAdsalesParameter
    {
        public string ts;
        public string userid;
        public string country;
        public string platform;
        public string placement;
        public string format;
        public string gameversion;
        public string devicetype;
        public string devicename;
        /// <summary>
        /// The int fields from fakeadd to click hold 1 or 0, converted from the bool arguments of
        /// AddAdEvent.
        /// </summary>
        public int fakeadd;
        public int offered;
        public int request;
        public int fill;
        public int nofill;
        public int requesterror;
        public string requesterror_message;
        public int show; 
        public int showerror;
        public string showerror_message;
        public int crash;
        public int complete;
        public int click;
    }

    private bool singleTest = false;

    /// <summary>
    /// True while a basic post is in flight, so a second one does not repost the same events.
    /// </summary>
    private bool basicSendInFlight = false;

    /// <summary>
    /// Number of events in the body of the request whose response is being handled.
    /// </summary>
    private int sentEventCount = 0;

    /// <summary>
    /// Pending basic events in the order they were added. The front of the list is what gets sent,
    /// and a successful send removes that many entries from the front.
    /// </summary>
    private List<AnalyticEventBasic> basicEvents = new List<AnalyticEventBasic>();
    /// <summary>
    /// Pending user events. A successful user send removes up to the count read when that send
    /// began.
    /// </summary>
    private List<AnalyticEventUser> userEvents = new List<AnalyticEventUser>();
    /// <summary>
    /// Pending payment events, trimmed from the front the same way after a successful send.
    /// </summary>
    private List<AnalyticEventPayment> paymentEvents = new List<AnalyticEventPayment>();
    /// <summary>
    /// Ad events are appended here, but each ad request carries only the single event passed to
    /// SendAdEvents. A successful ad send clears the whole list.
    /// </summary>
    private List<AnalyticEventAdsales> adEvents = new List<AnalyticEventAdsales>();

    /// <summary>
    /// Time.realtimeSinceStartup at the moment the most recent basic send really started. Calls
    /// that SendBasicEvents skips leave it unchanged.
    /// </summary>
    public float lastBasicCalledTime;

    /// <summary>
    /// urlSuffix is combined with the versioned flag by ZenririoNetwork.GenerateApiUrl in both
    /// request builders.
    /// </summary>
    public ApiAnalytic()
    {
        urlSuffix = "analytic/events";
    }

    /// <summary>
    /// Records a gameplay event of the given type, stamped with the current user id, device
    /// platform and OS, game version, and a timestamp from AdjustManager.
    /// </summary>
    public void AddBasicEvent(string type, bool isImportant=false)
    {
        StateUser user = AppStateManager.Instance.GetUser();

        AnalyticEventBasic ev = new AnalyticEventBasic();
        ev.data_type = "events";
        ev.parameters.userid = user.id.ToString();
        ev.parameters.type = type;
        ev.parameters.ts_event = AdjustManager.GetTimestamp().ToString();
        ev.parameters.platform = user.device.deviceType;
        ev.parameters.os_version = user.device.osVersion;
        ev.parameters.app_version = GlobalSettings.gameVersion;

        // With no attribution info, ad_id stays null, so AppendIfExists leaves it out of the JSON.
        AttrInfo attrInfo = AdjustManager.GetAttrInfo();
        if (attrInfo != null)
        {
            ev.parameters.ad_id = attrInfo.idfa;
        }

        basicEvents.Add(ev);

        // With a threshold of > 10 the batch is sent when the 11th event is queued. An important
        // event forces a send at once, but SendBasicEvents still returns early if no user is
        // available or a basic send is in flight, and the queue keeps growing.
        if (basicEvents.Count > 10 || isImportant)
        {
            SendBasicEvents((string s, bool r) => { });
        }
    }

    /// <summary>
    /// Like the other overload, but it starts from the caller's parameters, so detail fields such
    /// as panel_name or level_id survive. It then overwrites the identity, type, timestamp and
    /// version fields.
    /// </summary>
    public void AddBasicEvent(string type, AnalyticEventBasic basicEvent, bool isImportant=false)
    {
        StateUser user = AppStateManager.Instance.GetUser();

        AnalyticEventBasic ev = new AnalyticEventBasic();
        ev.data_type = "events";

        // The struct is copied by value, so changes below do not touch the caller's basicEvent.
        ev.parameters = basicEvent.parameters;
        ev.parameters.userid = user.id.ToString();
        ev.parameters.type = type;
        ev.parameters.platform = user.device.deviceType;
        ev.parameters.ts_event = AdjustManager.GetTimestamp().ToString();
        ev.parameters.os_version = user.device.osVersion;
        ev.parameters.app_version = GlobalSettings.gameVersion;

        // When attribution info is missing, ad_id keeps whatever the caller supplied instead of
        // becoming null.
        AttrInfo attrInfo = AdjustManager.GetAttrInfo();
        if (attrInfo != null)
        {
            ev.parameters.ad_id = attrInfo.idfa;
        }

        basicEvents.Add(ev);

        // The list is shared with the other overload but uses a higher threshold. For example,
        // with 20 events queued, a non-important call here adds the 21st event and sends. A call
        // through the first overload would already send at 11.
        if (basicEvents.Count > 20 || isImportant)
        {
            SendBasicEvents((string s, bool r) => { });
        }
    }

    /// <summary>
    /// Produces {"events":[...]}, where the array text comes from GenerateJsonEventArray and is
    /// inserted unquoted.
    /// </summary>
    public string GenerateJsonEvents(AnalyticEventBasicHolder holder)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");

        builder.Append(GenerateJsonObjectLine("events", GenerateJsonEventArray(holder)));

        builder.Append("}");

        return builder.ToString();
    }

    public string GenerateJsonEvents(AnalyticEventUserHolder holder)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");

        builder.Append(GenerateJsonObjectLine("events", GenerateJsonEventArray(holder)));

        builder.Append("}");

        return builder.ToString();
    }

    public string GenerateJsonEvents(AnalyticEventPaymentHolder holder)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");

        builder.Append(GenerateJsonObjectLine("events", GenerateJsonEventArray(holder)));

        builder.Append("}");

        return builder.ToString();
    }

    public string GenerateJsonEvents(AnalyticEventAdsalesHolder holder)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");

        builder.Append(GenerateJsonObjectLine("events", GenerateJsonEventArray(holder)));

        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Joins the serialized events with commas between them and none after the last. An empty array
    /// gives [].
    /// </summary>
    public string GenerateJsonEventArray(AnalyticEventBasicHolder holder)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("[");
        for (int i = 0; i < holder.events.Length; i++)
        {
            builder.Append(GenerateJsonEvent(holder.events[i]));
            // The comma is skipped only after the last index. For three events the output is
            // [e0,e1,e2].
            if (i != holder.events.Length - 1)
            {
                builder.Append(",");
            }
        }
        builder.Append("]");
        return builder.ToString();
    }

    /// <summary>
    /// Writes only events[0] when the array is non-empty, so the body holds at most one user event
    /// however many are queued.
    /// </summary>
    public string GenerateJsonEventArray(AnalyticEventUserHolder holder)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("[");
        if (holder.events.Length > 0)
        {
            builder.Append(GenerateJsonEvent(holder.events[0]));
        }
        builder.Append("]");
        return builder.ToString();
    }

    /// <summary>
    /// Same comma joining as the basic array. An empty payment queue gives [].
    /// </summary>
    public string GenerateJsonEventArray(AnalyticEventPaymentHolder holder)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("[");
        for (int i = 0; i < holder.events.Length; i++)
        {
            builder.Append(GenerateJsonEvent(holder.events[i]));
            if (i != holder.events.Length - 1)
            {
                builder.Append(",");
            }
        }
        builder.Append("]");
        return builder.ToString();
    }

    /// <summary>
    /// Same comma joining. GetJsonPostAdsales always passes a one-element array, so the result is
    /// [e0].
    /// </summary>
    public string GenerateJsonEventArray(AnalyticEventAdsalesHolder holder)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("[");
        for (int i = 0; i < holder.events.Length; i++)
        {
            builder.Append(GenerateJsonEvent(holder.events[i]));
            if (i != holder.events.Length - 1)
            {
                builder.Append(",");
            }
        }
        builder.Append("]");
        return builder.ToString();
    }

    /// <summary>
    /// basicEv is a copy, so the refill below changes only the serialized text and not the queued
    /// entry.
    /// </summary>
    public string GenerateJsonEvent(AnalyticEventBasic basicEv)
    {
        // An event recorded while the user id was 0 takes the current id and platform here.
        // Because the queued entry keeps "0", this refill runs again on each serialization,
        // including the log pass and any retry.
        if (basicEv.parameters.userid == "0")
        {
            basicEv.parameters = RefillParameters(basicEv);
        }

        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        builder.Append(GenerateJsonParamLine("data_type", basicEv.data_type));
        builder.Append(",");
        builder.Append(GenerateJsonObjectLine("parameters", GenerateJsonParams(basicEv)));
        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Unlike the other kinds, the user event is refreshed from the current attribution info every
    /// time it is serialized.
    /// </summary>
    public string GenerateJsonEvent(AnalyticEventUser userEv)
    {
        // Overwrites every field that AddUserEvent copied from attribution info, leaving ts_update
        // as it was queued.
        userEv.parameters = RefillParameters(userEv);
        userEv.data_type = "users";

        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        builder.Append(GenerateJsonParamLine("data_type", userEv.data_type));
        builder.Append(",");
        builder.Append(GenerateJsonObjectLine("parameters", GenerateJsonParams(userEv)));
        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Serialized exactly as queued, with no refill step.
    /// </summary>
    public string GenerateJsonEvent(AnalyticEventPayment paymentEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        builder.Append(GenerateJsonParamLine("data_type", paymentEv.data_type));
        builder.Append(",");
        builder.Append(GenerateJsonObjectLine("parameters", GenerateJsonParams(paymentEv)));
        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Serialized exactly as queued. The int counters come out as bare numbers through the int
    /// AppendIfExists overload.
    /// </summary>
    public string GenerateJsonEvent(AnalyticEventAdsales adEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        builder.Append(GenerateJsonParamLine("data_type", adEv.data_type));
        builder.Append(",");
        builder.Append(GenerateJsonObjectLine("parameters", GenerateJsonParams(adEv)));
        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Takes the id and device platform from the current StateUser and leaves all other parameters
    /// as they were.
    /// </summary>
    private AnalyticEventBasicParameter RefillParameters(AnalyticEventBasic basicEv)
    {
        StateUser user = AppStateManager.Instance.GetUser();
        basicEv.parameters.userid = user.id.ToString();
        basicEv.parameters.platform = user.device.deviceType;

        return basicEv.parameters;
    }

    /// <summary>
    /// Copies the same attribution fields that AddUserEvent sets, so a user event always carries
    /// current attribution data when sent.
    /// </summary>
    private AnalyticEventUserParameter RefillParameters(AnalyticEventUser userEv)
    {
        AttrInfo attrInfo = AdjustManager.GetAttrInfo();

        userEv.parameters.userid = attrInfo.userid.ToString();
        userEv.parameters.country = attrInfo.country;
        userEv.parameters.ts_creation = attrInfo.ts_creation;
        userEv.parameters.platform = attrInfo.platform;
        userEv.parameters.network = attrInfo.network;
        userEv.parameters.campaign = attrInfo.campaign;
        userEv.parameters.adgroup = attrInfo.adgroup;
        userEv.parameters.creative = attrInfo.creative;
        userEv.parameters.ad_id = attrInfo.idfa;
        userEv.parameters.email = attrInfo.email;
        userEv.parameters.facebook_id = attrInfo.facebook_id;
        userEv.parameters.os_version = attrInfo.os_version;
        userEv.parameters.app_version = attrInfo.app_version;

        return userEv.parameters;
    }

    /// <summary>
    /// Every append, required or optional, ends with a comma. The four required keys always add at
    /// least one, so the single trim near the end never removes the opening brace.
    /// </summary>
    public string GenerateJsonParams(AnalyticEventBasic basicEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        //required
        builder.Append(GenerateJsonParamLine("userid", basicEv.parameters.userid));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("type", basicEv.parameters.type));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("ts_event", basicEv.parameters.ts_event));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("platform", basicEv.parameters.platform));
        builder.Append(",");

        // Each call adds "name":"value", only when the value is non-empty, so absent optional
        // fields produce no key at all.
        AppendIfExists(builder, "os_version", basicEv.parameters.os_version);
        AppendIfExists(builder, "app_version", basicEv.parameters.app_version);
        AppendIfExists(builder, "ad_id", basicEv.parameters.ad_id);
        AppendIfExists(builder, "panel_name", basicEv.parameters.panel_name);
        AppendIfExists(builder, "panel_tab_name", basicEv.parameters.panel_tab_name);
        AppendIfExists(builder, "skin_name", basicEv.parameters.skin_name);
        AppendIfExists(builder, "skin_id", basicEv.parameters.skin_id);
        AppendIfExists(builder, "currency_type", basicEv.parameters.currency_type);
        AppendIfExists(builder, "tickets_type", basicEv.parameters.tickets_type);
        AppendIfExists(builder, "level_name", basicEv.parameters.level_name);
        AppendIfExists(builder, "level_id", basicEv.parameters.level_id);
        AppendIfExists(builder, "arena_id", basicEv.parameters.arena_id);
        AppendIfExists(builder, "play_count", basicEv.parameters.play_count);
        AppendIfExists(builder, "retry_count", basicEv.parameters.retry_count);
        AppendIfExists(builder, "checkpoint_id", basicEv.parameters.checkpoint_id);
        AppendIfExists(builder, "amount", basicEv.parameters.amount);
        AppendIfExists(builder, "product_id", basicEv.parameters.product_id);
        AppendIfExists(builder, "time_spent", basicEv.parameters.time_spent);

        // Drops the final comma. For example,
        // {"userid":"5","type":"x","ts_event":"9","platform":"p","app_version":"1", becomes
        // ...:"1" and then } closes the object.
        builder.Length--;

        builder.Append("}");
        return builder.ToString();
    }

    /// <summary>
    /// Same scheme as the basic parameters. Required keys with null values still appear, as
    /// "key":"", because string.Format renders a null argument as empty.
    /// </summary>
    public string GenerateJsonParams(AnalyticEventUser userEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        //required
        builder.Append(GenerateJsonParamLine("userid", userEv.parameters.userid));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("country", userEv.parameters.country));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("ts_creation", userEv.parameters.ts_creation));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("platform", userEv.parameters.platform));
        builder.Append(",");

        AppendIfExists(builder, "network", userEv.parameters.network);
        AppendIfExists(builder, "campaign", userEv.parameters.campaign);
        AppendIfExists(builder, "adgroup", userEv.parameters.adgroup);
        AppendIfExists(builder, "creative", userEv.parameters.creative);
        AppendIfExists(builder, "ad_id", userEv.parameters.ad_id);
        AppendIfExists(builder, "email", userEv.parameters.email);
        AppendIfExists(builder, "facebook_id", userEv.parameters.facebook_id);
        AppendIfExists(builder, "os_version", userEv.parameters.os_version);
        AppendIfExists(builder, "app_version", userEv.parameters.app_version);
        AppendIfExists(builder, "ts_update", userEv.parameters.ts_update);

        builder.Length--;

        builder.Append("}");
        return builder.ToString();
    }

    /// <summary>
    /// Six keys are always written. The only optional one is system_payment_id.
    /// </summary>
    public string GenerateJsonParams(AnalyticEventPayment paymentEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        //required
        builder.Append(GenerateJsonParamLine("userid", paymentEv.parameters.userid));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("amount_eur", paymentEv.parameters.amount_eur));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("ts_payment", paymentEv.parameters.ts_payment));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("provider", paymentEv.parameters.provider));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("country", paymentEv.parameters.country));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("package", paymentEv.parameters.package));
        builder.Append(",");

        // When system_payment_id is empty, the comma trimmed below is the one after package.
        AppendIfExists(builder, "system_payment_id", paymentEv.parameters.system_payment_id);

        builder.Length--;

        builder.Append("}");
        return builder.ToString();
    }

    /// <summary>
    /// The int overload of AppendIfExists writes every counter, even 0, so each ad event has the
    /// same counter keys.
    /// </summary>
    public string GenerateJsonParams(AnalyticEventAdsales adEv)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("{");
        //required
        builder.Append(GenerateJsonParamLine("ts", adEv.parameters.ts));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("userid", adEv.parameters.userid));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("country", adEv.parameters.country));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("platform", adEv.parameters.platform));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("placement", adEv.parameters.placement));
        builder.Append(",");
        builder.Append(GenerateJsonParamLine("format", adEv.parameters.format));
        builder.Append(",");

        // String values here are still skipped when empty, for example requesterror_message when
        // the request did not fail.
        AppendIfExists(builder, "gameversion", adEv.parameters.gameversion);
        AppendIfExists(builder, "devicetype", adEv.parameters.devicetype);
        AppendIfExists(builder, "devicename", adEv.parameters.devicename);
        // These calls resolve to the int overload, producing an unquoted value such as
        // "fakeadd":0.
        AppendIfExists(builder, "fakeadd", adEv.parameters.fakeadd);
        AppendIfExists(builder, "offered", adEv.parameters.offered);
        AppendIfExists(builder, "request", adEv.parameters.request);
        AppendIfExists(builder, "fill", adEv.parameters.fill);
        AppendIfExists(builder, "nofill", adEv.parameters.nofill);
        AppendIfExists(builder, "requesterror", adEv.parameters.requesterror);
        AppendIfExists(builder, "requesterror_message", adEv.parameters.requesterror_message);
        AppendIfExists(builder, "show", adEv.parameters.show);
        AppendIfExists(builder, "showerror", adEv.parameters.showerror);
        AppendIfExists(builder, "showerror_message", adEv.parameters.showerror_message);
        AppendIfExists(builder, "crash", adEv.parameters.crash);
        AppendIfExists(builder, "complete", adEv.parameters.complete);
        AppendIfExists(builder, "click", adEv.parameters.click);

        builder.Length--;

        builder.Append("}");
        return builder.ToString();
    }

    /// <summary>
    /// Skips null and empty values. Otherwise it appends the escaped pair plus a trailing comma
    /// that the caller later trims.
    /// </summary>
    private void AppendIfExists(StringBuilder builder, string paramName, string paramValue)
    {
        if (!string.IsNullOrEmpty(paramValue))
        {
            builder.Append(GenerateJsonParamLine(paramName, paramValue));
            builder.Append(",");
        }
    }

    /// <summary>
    /// Despite the shared name, this overload has no condition and always writes the pair, with the
    /// number unquoted through the object format.
    /// </summary>
    private void AppendIfExists(StringBuilder builder, string paramName, int paramValue)
    {
        builder.Append(GenerateJsonObjectLine(paramName, paramValue.ToString()));
        builder.Append(",");
    }

    /// <summary>
    /// Values are escaped for JSON and inserted inside quotes. paramFormatObject leaves the value
    /// unquoted for nested objects, arrays and numbers.
    /// </summary>
    private string paramFormat = "\"{0}\":\"{1}\"";
    /// <summary>
    /// Inserts the value raw, so callers must pass text that is already valid JSON. Neither format
    /// escapes the key, and every key used here is a fixed literal.
    /// </summary>
    private string paramFormatObject = "\"{0}\":{1}";
    /// <summary>
    /// The value is escaped first. A null value comes back null and string.Format renders it as
    /// empty, giving "name":"".
    /// </summary>
    public string GenerateJsonParamLine(string paramName, string paramValue)
    {
        return string.Format(paramFormat, paramName, EscapeJsonString(paramValue));
    }

    /// <summary>
    /// Escapes quote, backslash, newline, carriage return and tab with short forms. For example,
    /// the text say "hi" followed by a newline becomes say \"hi\"\n.
    /// </summary>
    private static string EscapeJsonString(string value)
    {
        // Returning null lets string.Format in GenerateJsonParamLine turn a missing value into an
        // empty JSON string.
        if (value == null)
        {
            return null;
        }
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Used for nested objects, arrays and numbers, where quoting the value would turn it into a
    /// string.
    /// </summary>
    public string GenerateJsonObjectLine(string paramName, string paramValue)
    {
        return string.Format(paramFormatObject, paramName, paramValue);
    }

    /// <summary>
    /// Queues one user record built from AdjustManager attribution info and starts a send at once,
    /// with no batching.
    /// </summary>
    public void AddUserEvent()
    {
        AttrInfo attrInfo = AdjustManager.GetAttrInfo();

        AnalyticEventUser user = new AnalyticEventUser();

        //required
        user.data_type = "users";
        // attrInfo.userid is converted to a string here, and RefillParameters repeats this same
        // copy at serialization time.
        user.parameters.userid = attrInfo.userid.ToString();
        user.parameters.country = attrInfo.country;
        user.parameters.ts_creation = attrInfo.ts_creation;
        user.parameters.platform = attrInfo.platform;
        user.parameters.network = attrInfo.network;
        user.parameters.campaign = attrInfo.campaign;
        user.parameters.adgroup = attrInfo.adgroup;
        user.parameters.creative = attrInfo.creative;
        user.parameters.ad_id = attrInfo.idfa;
        user.parameters.email = attrInfo.email;
        user.parameters.facebook_id = attrInfo.facebook_id;
        user.parameters.os_version = attrInfo.os_version;
        user.parameters.app_version = attrInfo.app_version;
        // The only field set here that RefillParameters does not overwrite, so it records when the
        // event was queued.
        user.parameters.ts_update = AdjustManager.GetTimestamp().ToString();

        userEvents.Add(user);

        // The callback ignores the outcome. If no user is available the send is skipped, and the
        // event stays queued for the next user send.
        SendUserEvents((string s, bool r) => { });
    }

    /// <summary>
    /// Queues a payment with caller-supplied amount, package, payment id and timestamp, and takes
    /// the country and id from the current user.
    /// </summary>
    public void AddPaymentEvent(string amountEur, string package, string systemPaymentId, string tsPayment)
    {
        var user = AppStateManager.Instance.GetUser();

        AnalyticEventPayment paymentEv = new AnalyticEventPayment();

        paymentEv.data_type = "payment";
        paymentEv.parameters.amount_eur = amountEur;
        paymentEv.parameters.country = user.country;
        paymentEv.parameters.package = package;
        // The provider is fixed, so every payment event reports the same provider.
        paymentEv.parameters.provider = "google";
        paymentEv.parameters.system_payment_id = systemPaymentId;
        paymentEv.parameters.ts_payment = tsPayment;
        paymentEv.parameters.userid = user.id.ToString();

        paymentEvents.Add(paymentEv);

        // Sent at once. SendPaymentEvents does not check IsUserAvailable, unlike the user and ad
        // sends.
        SendPaymentEvents((string s, bool r) => { });
    }

    /// <summary>
    /// Each bool becomes a 1 or 0 counter, so one call describes one ad step, for example request:
    /// true for a request.
    /// </summary>
    public void AddAdEvent(string placement = null, bool fakeadd = false, bool offered = false, bool request = false, bool fill = false, bool nofill = false, bool requesterror = false,
        string requesterror_message = null, bool show = false, bool crash = false, bool showerror = false, string showerror_message = null, bool complete = false, bool click = false)
    {
        StateUser user = AppStateManager.Instance.GetUser();

        AnalyticEventAdsales ev = new AnalyticEventAdsales();
        ev.data_type = "adsales_data_new";
        ev.parameters.ts = AdjustManager.GetTimestamp().ToString();
        ev.parameters.userid = user.id.ToString();
        ev.parameters.country = user.country;
        ev.parameters.platform = user.device.deviceType;
        // Null or empty placement is replaced, so the required placement key is never empty.
        if (string.IsNullOrEmpty(placement))
        {
            ev.parameters.placement = "unknown";
        }
        else
        {
            ev.parameters.placement = placement;
        }
        // Format is fixed to "rv" for every ad event.
        ev.parameters.format = "rv";
        ev.parameters.gameversion = GlobalSettings.gameVersion;
        // Devices for which RabbitUtils.IsOnIPad returns true report "tablet", and all others
        // report "phone".
        if (RabbitUtils.IsOnIPad())
        {
            ev.parameters.devicetype = "tablet";
        }
        else
        {
            ev.parameters.devicetype = "phone";
        }
        ev.parameters.devicename = SystemInfo.deviceModel;
        // Each flag is stored as 1 or 0 so the JSON carries numbers rather than true or false.
        ev.parameters.fakeadd = fakeadd ? 1 : 0;
        ev.parameters.offered = offered ? 1 : 0;
        ev.parameters.request = request ? 1 : 0;
        ev.parameters.fill = fill ? 1 : 0;
        ev.parameters.nofill = nofill ? 1 : 0;
        ev.parameters.requesterror = requesterror ? 1 : 0;
        ev.parameters.requesterror_message = requesterror_message;
        ev.parameters.show = show ? 1 : 0;
        ev.parameters.showerror = showerror ? 1 : 0;
        ev.parameters.showerror_message = showerror_message;
        ev.parameters.crash = crash ? 1 : 0;
        ev.parameters.complete = complete ? 1 : 0;
        ev.parameters.click = click ? 1 : 0;

        // Queued here, but the request below is built from ev itself and not from this list.
        adEvents.Add(ev);

        // Sends immediately. If no user is available, nothing is posted for this event.
        SendAdEvents(ev, (string s, bool r) => { });
    }

    /// <summary>
    /// Serializes a copy of the whole basic queue. The JSON is built twice, once for the log and
    /// once for the body, so refills in GenerateJsonEvent run twice.
    /// </summary>
    private string GetJsonPostBasic()
    {
        AnalyticEventBasicHolder holder = new AnalyticEventBasicHolder();
        // ToArray copies the list, so events added after this point are not in this body.
        holder.events = basicEvents.ToArray();

        Debug.Log(GenerateJsonEvents(holder));

        return GenerateJsonEvents(holder);
    }

    /// <summary>
    /// The array holds the whole user queue, but GenerateJsonEventArray writes only its first
    /// element.
    /// </summary>
    private string GetJsonPostUser()
    {
        AnalyticEventUserHolder holder = new AnalyticEventUserHolder();
        holder.events = userEvents.ToArray();

        Debug.Log(GenerateJsonEvents(holder));

        return GenerateJsonEvents(holder);
    }

    /// <summary>
    /// Serializes every queued payment in list order.
    /// </summary>
    private string GetJsonPostPayment()
    {
        AnalyticEventPaymentHolder holder = new AnalyticEventPaymentHolder();
        holder.events = paymentEvents.ToArray();

        Debug.Log(GenerateJsonEvents(holder));

        return GenerateJsonEvents(holder);
    }

    /// <summary>
    /// Wraps the single event in a one-element array so it shares the {"events":[...]} layout.
    /// </summary>
    private string GetJsonPostAdsales(AnalyticEventAdsales ev)
    {
        AnalyticEventAdsalesHolder holder = new AnalyticEventAdsalesHolder();
        holder.events = new AnalyticEventAdsales[1];
        holder.events[0] = ev;

        Debug.Log(GenerateJsonEvents(holder));

        return GenerateJsonEvents(holder);
    }

    /// <summary>
    /// Builds a POST to the analytics URL with a JSON body chosen by eventType. "user" and
    /// "payment" pick their queues, and any other value, including "basic", picks the basic queue.
    /// </summary>
    UnityWebRequest GetRequestObject(ApiCallType callType, string eventType)
    {
        // The empty-string body is replaced right away by the JSON upload handler below.
        UnityWebRequest uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned), string.Empty);

        switch (eventType)
        {
            case "user":
                uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPostUser());
                break;
            case "payment":
                uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPostPayment());
                break;
            default:
                uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPostBasic());
                break;
        }

        // Marks the body as JSON.
        uwr.SetRequestHeader("Content-Type", "application/json");
        AddApiTokenHeader(uwr);

        return uwr;
    }

    /// <summary>
    /// Same request as GetRequestObject, except the body holds only the given ad event.
    /// </summary>
    UnityWebRequest GetRequestObjectAd(ApiCallType callType, AnalyticEventAdsales ev)
    {
        UnityWebRequest uwr = UnityWebRequest.Post(ZenririoNetwork.GenerateApiUrl(string.Format(urlSuffix), versioned), string.Empty);
        uwr.uploadHandler = GenerateUploadHandlerPost(GetJsonPostAdsales(ev));

        uwr.SetRequestHeader("Content-Type", "application/json");
        AddApiTokenHeader(uwr);

        return uwr;
    }

    /// <summary>
    /// Called only after a successful request. It removes the sent events from the queue that
    /// matches eventType, with any unknown type falling back to the basic queue. Events added while
    /// the request was in flight stay queued.
    /// </summary>
    string HandleRequestResponse(UnityWebRequest uwr, string eventType)
    {
        // Logs the response body, which is also returned to the caller's callback.
        Debug.Log(uwr.downloadHandler.text);

        switch (eventType)
        {
            case "user":
                // For example, if 12 events were sent and 3 more arrived meanwhile, the first 12
                // are removed and 3 stay. Math.Min keeps RemoveRange within bounds if the list has
                // fewer entries.
                userEvents.RemoveRange(0, Math.Min(sentEventCount, userEvents.Count));
                break;
            case "payment":
                paymentEvents.RemoveRange(0, Math.Min(sentEventCount, paymentEvents.Count));
                break;
            case "adsales_data_new":
                // Clears every ad event, not only the one sent, because ad requests are not
                // counted.
                adEvents.Clear();
                break;
            default:
                basicEvents.RemoveRange(0, Math.Min(sentEventCount, basicEvents.Count));
                break;
        }

        return uwr.downloadHandler.text;
    }

    public void SendBasicEvents(Action<string, bool> response)
    {
        // An empty queue, a basic send in flight or no available user skips the send entirely, so
        // the events stay queued until a later flush. lastBasicCalledTime is only updated when a
        // send really starts.
        if (basicEvents.Count <= 0 || basicSendInFlight || !ZenririoNetworkManager.Instance.IsUserAvailable())
        {
            return;
        }

        // Set together with the flag so the timestamp matches the send that is now in flight.
        lastBasicCalledTime = Time.realtimeSinceStartup;
        basicSendInFlight = true;

        // The coroutine and a failure callback are passed to HandleServerStatus, and its result is
        // handed to ZenririoNetworkManager.Instance.SC.
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.POST, response, "basic"),
                () =>
                {
                    // If this callback runs, it clears the flag so a later flush can send again,
                    // then reports failure.
                    basicSendInFlight = false;
                    response(null, false);
                }));
    }

    /// <summary>
    /// Posts the user queue without an empty-queue check, so an empty queue sends a body with an
    /// empty events array.
    /// </summary>
    public void SendUserEvents(Action<string, bool> response)
    {
        Debug.Log("AQU: sending user event");

        // Skipping keeps the queue intact for a later user send.
        if (!ZenririoNetworkManager.Instance.IsUserAvailable())
        {
            return;
        }

        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.POST, response, "user"),
                () =>
                {
                    response(null, false);
                }));
    }

    /// <summary>
    /// Posts the payment queue with no user or empty-queue check.
    /// </summary>
    public void SendPaymentEvents(Action<string, bool> response)
    {
        Debug.Log("AQU: sending paymen event");

        // The failure callback only reports false. Payments have no in-flight flag, so two payment
        // sends may overlap.
        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.POST, response, "payment"),
                () =>
                {
                    response(null, false);
                }));
    }

    /// <summary>
    /// Posts only ev, so ad events are sent one per request.
    /// </summary>
    public void SendAdEvents(AnalyticEventAdsales ev, Action<string, bool> response)
    {
        Debug.Log("AQU: sending adsales event");

        if (!ZenririoNetworkManager.Instance.IsUserAvailable())
        {
            return;
        }

        ZenririoNetworkManager.Instance.SC(
            HandleServerStatus(CSendRequest(ApiCallType.POST, response, ev),
                () =>
                {
                    response(null, false);
                }));
    }

    /// <summary>
    /// Sends one queued batch and, on success, trims the matching queue by the number of events
    /// counted here.
    /// </summary>
    IEnumerator CSendRequest(ApiCallType callType, Action<string, bool> response, string eventType)
    {
        // The count is read right before the body is built from the same list. For basic and
        // payment sends, it equals the number of events in the request.
        int eventCount = eventType == "user" ? userEvents.Count : (eventType == "payment" ? paymentEvents.Count : basicEvents.Count);
        // callType is passed through, and eventType picks the queue serialized into the body.
        UnityWebRequest uwr = GetRequestObject(callType, eventType);
        yield return uwr.SendWebRequest();

        // Cleared as soon as the request completes, on success or failure, and before the response
        // callback, so that callback may start the next basic send.
        if (eventType == "basic")
        {
            basicSendInFlight = false;
        }

        // Success is judged by ZenririoNetwork.IsFailedRequest.
        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // Stored in the field just before HandleRequestResponse, which uses it to decide how
            // many events to remove.
            sentEventCount = eventCount;
            response(HandleRequestResponse(uwr, eventType), true);
        }
        else
        {
            // Queues are not trimmed on failure, so the same events are sent again in the next
            // send of that kind.
            HandleFail();
            response(null, false);
        }
    }

    /// <summary>
    /// Ad variant that has no count to record, because success clears the whole ad list.
    /// </summary>
    IEnumerator CSendRequest(ApiCallType callType, Action<string, bool> response, AnalyticEventAdsales ev)
    {
        UnityWebRequest uwr = GetRequestObjectAd(callType, ev);
        yield return uwr.SendWebRequest();

        if (!ZenririoNetwork.IsFailedRequest(uwr))
        {
            // The literal "adsales_data_new" selects the branch in HandleRequestResponse that
            // clears adEvents.
            response(HandleRequestResponse(uwr, "adsales_data_new"), true);
        }
        else
        {
            HandleFail();
            response(null, false);
        }
    }
}
