/*
 * Serialisable record for one item in a user's journey, linking a journey id with a parent, a
 * resource and its type, a status, and an allocation id and type. Each property wraps a private
 * field, and every assignment raises OnPropertyChanged with the property name. JsonProperty gives
 * lowercase names; without NullValueHandling, default settings write null values as JSON null.
 */
using Bravatec.Core.Models;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.Tables.LearningJourneys;

public class UserJourneyItem : NotifyChangedProperty
{
    #region Fields
    /// <summary>
    /// JourneyId is the only non-nullable id, so it is always written, as 0 when never set.
    /// </summary>
    private long _journeyid;
    private long? _parent_id;
    private long? _resourceid;
    private long? _resourcetypeid;
    private string _status;
    private long? _allocationid;
    /// <summary>
    /// A string here, while BatchRequest uses the AllocationType enum, so values cannot be assigned
    /// directly between the two.
    /// </summary>
    private string _allocationtype;
    #endregion

    #region Properties
    [JsonProperty("journeyid")]
    public long JourneyId
    {
        get { return _journeyid; }
        set
        {
            _journeyid = value;
            // The name must match the property exactly, because listeners receive only this
            // string.
            OnPropertyChanged("JourneyId");
        }
    }
    [JsonProperty("parent_id")]
    public long? Parent_Id
    {
        get { return _parent_id; }
        set
        {
            _parent_id = value;
            OnPropertyChanged("Parent_Id");
        }
    }
    [JsonProperty("resourceid")]
    public long? ResourceId
    {
        get { return _resourceid; }
        set
        {
            _resourceid = value;
            OnPropertyChanged("ResourceId");
        }
    }
    [JsonProperty("resourcetypeid")]
    public long? ResourceTypeId
    {
        get { return _resourcetypeid; }
        set
        {
            _resourcetypeid = value;
            OnPropertyChanged("ResourceTypeId");
        }
    }
    [JsonProperty("status")]
    public string Status
    {
        get { return _status; }
        set
        {
            _status = value;
            OnPropertyChanged("Status");
        }
    }
    [JsonProperty("allocationid")]
    public long? AllocationId
    {
        get { return _allocationid; }
        set
        {
            _allocationid = value;
            OnPropertyChanged("AllocationId");
        }
    }
    [JsonProperty("allocationtype")]
    public string AllocationType
    {
        get { return _allocationtype; }
        set
        {
            _allocationtype = value;
            OnPropertyChanged("AllocationType");
        }
    }
    #endregion
}
