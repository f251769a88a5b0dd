/*
 * Plain property bags describing a nine-box grid. It has a type string and a vertical and a
 * horizontal Axis, each with a title, its Cells and a Calculation naming a type and question ids.
 * It also holds per-position GridSettings text and flags for manager override and comments, with a
 * list of override options. Positions and ratings are held as strings, not numbers, so any
 * ordering or matching is left to the code that reads them.
 */
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell.Classes
{
    public class NineBoxParams
    {
        public string Type { get; set; }
        public Axis VerticalAxis { get; set; }
        public Axis HorizontalAxis { get; set; }
        public List<GridSettings> GridSettings { get; set; }
        public bool ManagerOverride { get; set; }
        public bool AllowComments { get; set; }
        public List<string> OverrideOptions { get; set; }
    }

    public class Axis
    {
        public string Title { get; set; }
        public List<Cells> Cells { get; set; }
        public Calculation Calculation { get; set; }
    }

    public class Cells
    {
        public string Position { get; set; }
        public string Name { get; set; }
        public string Rating { get; set; }
    }

    public class GridSettings
    {
        public string Position { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class Calculation
    {
        public string Type { get; set; }
        public List<int> QuestionIds { get; set; }
    }
}
