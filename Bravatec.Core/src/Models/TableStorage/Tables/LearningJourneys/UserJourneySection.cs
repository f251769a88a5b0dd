/*
 * Serialisable per-user section state: the owning journey id, a progress value and a status
 * string. Each setter stores into its private field and raises OnPropertyChanged with the property
 * name, on every assignment.
 */
using Bravatec.Core.Models;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.TableStorage.Tables.LearningJourneys;

public class UserJourneySection : NotifyChangedProperty
{
    #region Fields
    /// <summary>
    /// Non-nullable, so JourneyId is always written, as 0 when never set.
    /// </summary>
    private long _journeyid;
    /// <summary>
    /// Accepts any int or null; nothing here enforces a range.
    /// </summary>
    private int? _progress;
    private string _status;
    #endregion

    #region Properties
    [JsonProperty("journeyid")]
    public long JourneyId
    {
        get { return _journeyid; }
        set
        {
            _journeyid = value;
            OnPropertyChanged("JourneyId");
        }
    }
    [JsonProperty("progress")]
    public int? Progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
            OnPropertyChanged("Progress");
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
    #endregion
}
