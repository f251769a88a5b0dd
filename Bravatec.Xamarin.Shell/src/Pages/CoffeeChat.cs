using System;
using System.Collections.Generic;
using ChatStatus = Bravatec.Core.Enums.Api.CoffeeChat.Status;
using Bravatec.Core.Models.Api.CoffeeChat;

namespace Bravatec.Xamarin.Shell.Pages
{
    /// <summary>
    /// A coffee chat as the API returns it (/v1/coffeechat): its topic, time, place, note, the
    /// invited colleagues, who asked for it and its state for the caller. An Id of -1 on creation
    /// means another chat clashes with its time.
    /// </summary>
    public class CoffeeChat
    {
        public long Id { get; set; }
        public string Topic { get; set; }
        public string Location { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Note { get; set; }
        public List<CoffeeChatValidRecipient> Recipients { get; set; } = new List<CoffeeChatValidRecipient>();
        public CoffeeChatValidRecipient Requester { get; set; }
        public ChatStatus Status { get; set; }
    }
}
