/*
 * Serialisable per-user journey state: a version Guid, a status string, a progress value and an
 * active flag. Each setter stores into its private field and raises OnPropertyChanged with the
 * property name, on every assignment.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.TableStorage.Tables.LearningJourneys;

public class UserJourney : NotifyChangedProperty
{
    #region Fields
    /// <summary>
    /// Non-nullable, so Version is always written, taking the Guid default when never set.
    /// </summary>
    private Guid _version;
    private string _status;
    /// <summary>
    /// Accepts any int or null; nothing here clamps progress to a range.
    /// </summary>
    private int? _progress;
    private bool? _active;
    #endregion

    #region Properties
    [JsonProperty("version")]
    public Guid Version
    {
        get { return _version; }
        set
        {
            _version = value;
            OnPropertyChanged("Version");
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
    [JsonProperty("active")]
    public bool? Active
    {
        get { return _active; }
        set
        {
            _active = value;
            OnPropertyChanged("Active");
        }
    }
    #endregion
}
