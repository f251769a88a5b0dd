/*
 * Holds an outgoing message as a JSON-mapped object: title, body, five recipient ID strings, a
 * descendants byte, a message ID and an HTML byte. Each JsonProperty attribute maps its property
 * to a camelCase key. Each setter stores the value and then calls OnPropertyChanged with the
 * property's name, with no equality check, so listeners are notified on every assignment, even one
 * that repeats the current value.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Messages
{
  public class Send : NotifyChangedProperty
  {
    /// <summary>
    /// All five recipient strings start null and are stored exactly as given, with no parsing or
    /// validation here.
    /// </summary>
    private string _toMultiUserIds = null;
    private string _toPositionIds = null;
    private string _toSiteIds = null;
    private string _toDivisionIds = null;
    private string _toRoleIds = null;
    /// <summary>
    /// Unlike HtmlBody, this plain byte can never hold null, so it is serialized as 0 unless set.
    /// </summary>
    private byte _sendToAllDescendants = 0;
    /// <summary>
    /// default(int?) is null, so MessageId stays null until assigned.
    /// </summary>
    private Nullable<int> _messageId = default(int?);
    private string _title;
    private string _body;
    private byte? _htmlBody;

    [JsonProperty("title")]
    public string Title
    {
      get => _title;
      set
      {
        _title = value;
        // The store happens before the notification, so a handler that reads Title sees the new
        // value.
        OnPropertyChanged(nameof(Title));
      }
    }

    [JsonProperty("body")]
    public string Body
    {
      get => _body;
      set
      {
        _body = value;
        OnPropertyChanged(nameof(Body));
      }
    }

    [JsonProperty("toMultiUserIds")]
    public string ToMultiUserIds
    {
      get => _toMultiUserIds;
      set
      {
        _toMultiUserIds = value;
        OnPropertyChanged(nameof(ToMultiUserIds));
      }
    }

    [JsonProperty("toPositionIds")]
    public string ToPositionIds
    {
      get => _toPositionIds;
      set
      {
        _toPositionIds = value;
        OnPropertyChanged(nameof(ToPositionIds));
      }
    }

    [JsonProperty("toSiteIds")]
    public string ToSiteIds
    {
      get => _toSiteIds;
      set
      {
        _toSiteIds = value;
        OnPropertyChanged(nameof(ToSiteIds));
      }
    }

    [JsonProperty("toDivisionIds")]
    public string ToDivisionIds
    {
      get => _toDivisionIds;
      set
      {
        _toDivisionIds = value;
        OnPropertyChanged(nameof(ToDivisionIds));
      }
    }

    [JsonProperty("toRoleIds")]
    public string ToRoleIds
    {
      get => _toRoleIds;
      set
      {
        _toRoleIds = value;
        OnPropertyChanged(nameof(ToRoleIds));
      }
    }

    [JsonProperty("sendToAllDescendants")]
    public byte SendToAllDescendants
    {
      get => _sendToAllDescendants;
      set
      {
        _sendToAllDescendants = value;
        OnPropertyChanged(nameof(SendToAllDescendants));
      }
    }

    [JsonProperty("messageId")]
    public Nullable<int> MessageId
    {
      get => _messageId;
      set
      {
        _messageId = value;
        OnPropertyChanged(nameof(MessageId));
      }
    }

    [JsonProperty("htmlBody")]
    public byte? HtmlBody
    {
      get => _htmlBody;
      set
      {
        _htmlBody = value;
        OnPropertyChanged(nameof(HtmlBody));
      }
    }
  }
}
