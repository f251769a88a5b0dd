using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// One value of the generic configuration: a row of a configuration table (e.g. a quiz team,
    /// a point reason) or a keyed setting, under an optional parent.
    /// </summary>
    public class Generic_Configuration
    {
        public int Id { get; set; }
        public int Parent_Id { get; set; }
        public int Generic_Configuration_Table_Id { get; set; }
        public int Generic_Configuration_Key_Id { get; set; }
        /// <summary>Which setting of a table a row is, e.g. 10 for evidence that needs an upload.</summary>
        public int Configuration_Id { get; set; }
        public string FieldName { get; set; }
        public int ReferenceId { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public int Create_Id { get; set; }
        public int? Amend_Id { get; set; }
    }

    /// <summary>Generic configuration keys the app reads by id.</summary>
    public enum Generic_Configuration_Key
    {
        /// <summary>Hides pathway paths the user may not open, rather than showing them locked.</summary>
        Pathway_Path_Hide_Restricted_Pwy = 1722
    }

    /// <summary>
    /// A link between two records of the generic configuration tables, e.g. evidence (a document)
    /// uploaded for an authorisation assignment, or a user in a quiz team.
    /// </summary>
    public class GenericLink
    {
        public int Id { get; set; }
        public int Object_Id { get; set; }
        public int Object_Generic_Configuration_Table_Id { get; set; }
        public int Generic_Configuration_Key_Id { get; set; }
        public int Link_Id { get; set; }
        public int Link_Generic_Configuration_Table_Id { get; set; }
        public string Link_Description { get; set; }
        public string Link_Additional { get; set; }
        /// <summary>The authorisation assignment evidence is linked to.</summary>
        public int Authorisation_Assign_Id { get; set; }
        public int? Create_Id { get; set; }
        public DateTime Create_Date { get; set; }
    }

    public class GenericNotes
    {
        public string Note { get; set; }
    }

    /// <summary>Points given to a user (Parent_Id) under a reason or league (Generic_Configuration_Table_Id).</summary>
    public class GenericLeaguePointTable
    {
        public int? Id { get; set; }
        public int Parent_Id { get; set; }
        public int Generic_Configuration_Table_Id { get; set; }
        public int? MultiId { get; set; }
        public int? MultiUserId { get; set; }
        public int Value { get; set; }
        public string Notes { get; set; }
        /// <summary>Text about the user the points are for.</summary>
        public string Parent_Information { get; set; }
        public int Create_Id { get; set; }
        public DateTime Create_Date { get; set; }
    }

    /// <summary>The current points period and the points already given in it.</summary>
    public class LeaguePointsPeriod
    {
        public int Id { get; set; }
        public List<GenericLeaguePointTable> currentPeriodLeaguePoints { get; set; } = new List<GenericLeaguePointTable>();
    }

    /// <summary>Who may book an event course: a site, position or division (0 for any).</summary>
    public class EventConfig
    {
        public int EventCourseNameId { get; set; }
        public int SiteId { get; set; }
        public int PositionId { get; set; }
        public int DivisionId { get; set; }
    }

    public class PathwayIcon
    {
        public int? Id { get; set; }
        public string CDN_Address { get; set; }
    }

    /// <summary>A feature of the app shown on the signed-out landing page.</summary>
    public class Features
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ImageSource img_Source { get; set; }
    }

    /// <summary>Kinds of object a log entry is about.</summary>
    public enum LogType
    {
        ViewGet
    }

    /// <summary>Activity codes of the stats pages (34: an item selected or a button tapped).</summary>
    public enum ActivityLog
    {
        StatsIndSelect = 34
    }

    public static class EventHub
    {
        /// <summary>Activity code of a button tap, as the pages record "Menu Button - ..." with.</summary>
        public const int ButtonClickId = 34;
    }

    /// <summary>Activity codes of the courses list (34: a course launched, 37: search text changed).</summary>
    public static class AnalysisSource
    {
        public const int LegacyCourses = 34;
        public const int LegacyCoursesSearch = 37;
    }
}

namespace Bravatec.API.Models.User
{
    /// <summary>Activity codes as the API names them (34: a button tapped).</summary>
    public static class Activities
    {
        public const int ActiveButtonTaps = 34;
    }
}
