/*
 * Table Storage entity for an identity session, holding a Utilised flag plus an id token and
 * session id beside the ITableEntity keys.
 */
using System;
using Azure;
using Azure.Data.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.User;

public class IdentitySession : ITableEntity
{
    private string _idToken;
    private string _sessionId;

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    /// <summary>
    /// A plain bool, so a new session starts as false.
    /// </summary>
    public bool Utilised { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }

    /// <summary>
    /// JsonProperty affects only Newtonsoft serialisation; Azure Tables stores this column under
    /// the C# name IdToken.
    /// </summary>
    [JsonProperty("idToken")]
    public string IdToken
    {
        get { return _idToken; }
        set { _idToken = value; }
    }
    [JsonProperty("sessionId")]
    public string SessionId
    {
        get { return _sessionId; }
        set { _sessionId = value; }
    }
}
