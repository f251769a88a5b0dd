/*
 * Serialisable summary of a learning journey: a name, counts of assignments and completions, and
 * an active flag. Each property is backed by a private field, and every assignment raises
 * OnPropertyChanged with the property name. JsonProperty sets lowercase names without
 * NullValueHandling, so under default serializer settings null counts or flags are written as JSON
 * null.
 */
using Bravatec.Core.Models;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.Tables.LearningJourneys;

public class Journey_Summary : NotifyChangedProperty
{
    #region Fields
    private string _name;
    /// <summary>
    /// Nullable, so an unknown count stays distinct from zero.
    /// </summary>
    private long? _numberofassignments;
    private long? _numberofcompletion;
    private bool? _active;
    #endregion

    #region Properties
    [JsonProperty("name")]
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            // Fires on every assignment, even when the new value equals the old one.
            OnPropertyChanged("Name");
        }
    }
    [JsonProperty("numberofassignments")]
    public long? NumberOfAssignments
    {
        get { return _numberofassignments; }
        set
        {
            _numberofassignments = value;
            OnPropertyChanged("NumberOfAssignments");
        }
    }
    [JsonProperty("numberofcompletion")]
    public long? NumberOfCompletion
    {
        get { return _numberofcompletion; }
        set
        {
            _numberofcompletion = value;
            OnPropertyChanged("NumberOfCompletion");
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
