// Stand-in for the Bravatec API, coffee chats: the topics, the colleagues a chat may be requested with, a chat
// requested (refused while another chat of its people overlaps it, unless forced), the caller's chats with each one's
// state, and a chat's attachments, from the seed's coffeeChatTopics / coffeeChats / coffeeChatInvites tables and the
// calls made since start.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>Coffee chat states (Bravatec.Core.Enums.Api.CoffeeChat.Status codes).</summary>
        const int ChatInvited = 13851, ChatAccepted = 13758, ChatCompleted = 13840, ChatCancelled = 13760, ChatWaiting = 13769, ChatDeclined = 13826, ChatExpired = 13859;
        /// <summary>The topic whose name the requester writes (TopicOther).</summary>
        const int OtherTopic = 13764;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] CoffeeChatRest =
        {
            ("GET", "/v1/coffeechat", false, c => new JArray(c.Store.Rows("coffeeChats").Where(ch => IsParty(c, ch)).OrderByDescending(ch => (DateTime)ch["StartTime"]).Select(ch => Chat(c, ch)))),
            ("GET", "/v1/coffeechat/topics", false, c => new JArray(CompanyRows(c, "coffeeChatTopics").Select(t => new JObject { ["Id"] = t["Id"], ["Label"] = t["Label"] }))),
            ("GET", "/v1/coffeechat/validrecipients", false, c => ValidRecipients(c, "")),
            ("GET", "/v1/coffeechat/validrecipients/{query}", false, c => ValidRecipients(c, c.Route("query"))),
            ("POST", "/v1/coffeechat", false, RequestChat),
            ("GET", "/v1/coffeechat/{id:long}", false, c => c.Store.Row("coffeeChats", "Id", c.Route("id")) is JObject ch && IsParty(c, ch) ? Chat(c, ch) : null),
            ("GET", "/v1/coffeechat/{id:long}/attachments", false, c => c.Store.Row("coffeeChats", "Id", c.Route("id")) is JObject ch && IsParty(c, ch)
                ? new JArray(c.Store.Rows("documents").Where(d => (string)d["DocumentType"] == "CoffeeChat" && d["ItemId"]?.ToString() == ch["Id"].ToString())) : new JArray()),
        };

        static IEnumerable<JObject> Invites(Call c, JToken chatId) => c.Store.Rows("coffeeChatInvites").Where(i => i["ChatId"].ToString() == chatId.ToString());

        static bool IsParty(Call c, JObject chat) => (int)chat["RequesterId"] == c.MultiUserId || Invites(c, chat["Id"]).Any(i => (int)i["MultiUserId"] == c.MultiUserId);

        static JObject Person(Call c, JToken multiUserId) => c.Store.User((int)multiUserId) is JObject u
            ? new JObject { ["MultiUserId"] = u["MultiUserId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"] } : null;

        /// <summary>The chat's state as the caller sees it: an invited colleague their own answer, the requester Waiting until someone
        /// accepts (Declined once all have); past chats are Completed when accepted, else Expired.</summary>
        static int ChatStatus(Call c, JObject chat)
        {
            var invites = Invites(c, chat["Id"]).ToList();
            var mine = invites.FirstOrDefault(i => (int)i["MultiUserId"] == c.MultiUserId);
            int status = (bool?)chat["Cancelled"] == true ? ChatCancelled
                : mine != null ? (int)mine["Status"]
                : invites.Any(i => (int)i["Status"] == ChatAccepted) ? ChatAccepted
                : invites.All(i => (int)i["Status"] == ChatDeclined) ? ChatDeclined : ChatWaiting;
            if ((DateTime)chat["EndTime"] < DateTime.Now && status == ChatAccepted)
                return ChatCompleted;
            return (DateTime)chat["StartTime"] < DateTime.Now && status is ChatInvited or ChatWaiting ? ChatExpired : status;
        }

        /// <summary>Shaped as the app's CoffeeChat: topic name, times, place, note, the invited colleagues, who asked, and the state.</summary>
        static JObject Chat(Call c, JObject chat) => new JObject
        {
            ["Id"] = chat["Id"],
            ["Topic"] = (int)chat["TopicId"] == OtherTopic ? chat["TopicOther"] : c.Store.Row("coffeeChatTopics", "Id", chat["TopicId"])?["Label"],
            ["Location"] = chat["Location"], ["StartTime"] = chat["StartTime"], ["EndTime"] = chat["EndTime"], ["Note"] = chat["Note"],
            ["Recipients"] = new JArray(Invites(c, chat["Id"]).Select(i => Person(c, i["MultiUserId"]))),
            ["Requester"] = Person(c, chat["RequesterId"]),
            ["Status"] = ChatStatus(c, chat),
        };

        /// <summary>Colleagues who can use coffee chats (their account is set up for the API), by name; ValidRecipientResult.</summary>
        static JToken ValidRecipients(Call c, string query)
        {
            var users = Colleagues(c).Where(u => (bool?)u["ApiEnabled"] == true && (u["Firstname"] + " " + u["Surname"]).Contains(query ?? "", StringComparison.OrdinalIgnoreCase))
                .Select(u => Person(c, u["MultiUserId"])).ToList();
            return new JObject { ["Users"] = new JArray(users), ["RecordCount"] = users.Count };
        }

        static bool Overlaps(JObject chat, DateTime start, DateTime end) => (DateTime)chat["StartTime"] < end && start < (DateTime)chat["EndTime"];

        /// <summary>Payload CoffeeChatRequest. A chat that overlaps another open chat of the requester or of an invited colleague answers
        /// Id -1 unless forceExecute=true; a request without a known topic, valid colleagues or a future time span is refused.</summary>
        static JToken RequestChat(Call c)
        {
            var request = (JObject)c.Body;
            var start = (DateTime)request["StartTime"];
            var end = (DateTime)request["EndTime"];
            var valid = ValidRecipients(c, "")["Users"].Select(u => (int)u["MultiUserId"]).ToHashSet();
            var to = request["RecipientIds"]?.Values<int>().Distinct().ToList() ?? new List<int>();
            if (!CompanyRows(c, "coffeeChatTopics").Any(t => t["Id"].ToString() == request["TopicId"]?.ToString()) || to.Count == 0 || !to.All(valid.Contains)
                || start >= end || start < DateTime.Now || (int)request["TopicId"] == OtherTopic && string.IsNullOrWhiteSpace((string)request["TopicOther"]))
                throw new ArgumentException("The coffee chat request is incomplete.");

            var people = to.Append(c.MultiUserId).ToHashSet();
            bool clash = c.Store.Rows("coffeeChats").Any(ch => (bool?)ch["Cancelled"] != true && Overlaps(ch, start, end)
                && (people.Contains((int)ch["RequesterId"]) || Invites(c, ch["Id"]).Any(i => (int)i["Status"] != ChatDeclined && people.Contains((int)i["MultiUserId"]))));
            if (clash && !string.Equals(c.Q("forceExecute"), "true", StringComparison.OrdinalIgnoreCase))
                return new JObject { ["Id"] = -1 };

            var chat = new JObject
            {
                ["Id"] = c.Store.NextId("coffeeChats", "Id"), ["MultiId"] = c.User["MultiId"], ["RequesterId"] = c.MultiUserId, ["TopicId"] = request["TopicId"],
                ["TopicOther"] = (int)request["TopicId"] == OtherTopic ? request["TopicOther"] : null, ["Location"] = request["Location"],
                ["StartTime"] = start, ["EndTime"] = end, ["Note"] = request["Note"], ["Created"] = DateTime.Now,
            };
            c.Store.Table("coffeeChats").Add(chat);
            foreach (var id in to)
                c.Store.Table("coffeeChatInvites").Add(new JObject { ["ChatId"] = chat["Id"], ["MultiUserId"] = id, ["Status"] = ChatInvited });
            return Chat(c, chat);
        }
    }
}
