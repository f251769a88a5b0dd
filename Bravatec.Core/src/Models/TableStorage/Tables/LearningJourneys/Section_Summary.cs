/*
 * Serialisable summary of a journey section: a parent id, counts of assignments and completions,
 * and an active flag. Each private field sits behind a setter that raises OnPropertyChanged with
 * the property name. With no NullValueHandling on the attributes, default serializer settings
 * write null values as JSON null instead of dropping them.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.Tables.LearningJourneys;

public class Section_Summary : NotifyChangedProperty
{
    #region Fields
    /// <summary>
    /// Nullable, so a summary can be written with no parent id.
    /// </summary>
    private long? _parent_id;
    private long? _numberofassignments;
    private long? _numberofcompletion;
    private bool? _active;
    #endregion

    #region Properties
    [JsonProperty("parent_id")]
    public long? Parent_Id
    {
        get { return _parent_id; }
        set
        {
            _parent_id = value;
            // The string must match the property name exactly, because listeners receive only this
            // name.
            OnPropertyChanged("Parent_Id");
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
