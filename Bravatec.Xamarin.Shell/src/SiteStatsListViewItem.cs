/*
 * A list row for per-site statistics that turns four status percentages from the query result into
 * the widths and colours of four grid columns. Setting Mode runs CalcValsAndColours, which stores
 * the percentages and matching colours in column order. The width and colour properties then only
 * read those cached fields. Mode must be set before binding, and set again if the percentages or
 * status colours change, because nothing else recomputes the cache.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class SiteStatsListViewItem : MIRIVOMobileSiteHierarchyStatsQueryResult
    {

        /// <summary>
        /// Cached results of CalcValsAndColours. Until Mode is first set, every value is 0, so all
        /// four widths collapse, and the colours keep their struct defaults.
        /// </summary>
        private StatsSites.DrawMode dm_Mode;
        private double d_Val1;
        private double d_Val2;
        private double d_Val3;
        private double d_Val4;
        private Color c_Col1;
        private Color c_Col2;
        private Color c_Col3;
        private Color c_Col4;

        /// <summary>
        /// Public status colours, copied into the column colours only when Mode is set. Changing
        /// one later has no effect until Mode is assigned again.
        /// </summary>
        public Color c_notStarted = Color.FromHex("F2F2F9");
        public Color c_passed = Color.FromHex("00A96C");
        public Color c_failed = Color.FromHex("D81C33");
        public Color c_inProgress = Color.FromHex("FF9200");

        public SiteStatsListViewItem()
            : base()
        {
            
        }

        public StatsSites.DrawMode Mode
        {
            get
            {
                return dm_Mode;
            }
            // Every assignment recomputes the columns, even when the mode is unchanged, so
            // reassigning the current mode refreshes them.
            set
            {
                dm_Mode = value;
                CalcValsAndColours();
            }
        }

        public Color TextColour { get; set; }
        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }

        /// <summary>
        /// Read-only view of the base result's Sitename, so the name and the bars come from one
        /// object.
        /// </summary>
        public string NameText
        {
            get
            {
                return Sitename;
            }
        }

        /// <summary>
        /// The chosen status goes in column 1, and the rest follow in the fixed cycle passed,
        /// failed, in progress, not started. For example, Failed gives failed, in progress, not
        /// started, passed. Default is treated like Passed. Any other mode matches no case and
        /// leaves the previous values in place.
        /// </summary>
        private void CalcValsAndColours()
        {
            switch (Mode)
            {
                case StatsSites.DrawMode.Default:
                case StatsSites.DrawMode.Passed:
                    d_Val1 = CompletePercentage;
                    d_Val2 = FailPercentage;
                    d_Val3 = PartCompletePercentage;
                    d_Val4  = NotStartedPercentage;

                    c_Col1 = c_passed;
                    c_Col2 = c_failed;
                    c_Col3 = c_inProgress;
                    c_Col4 = c_notStarted;
                    break;
                case StatsSites.DrawMode.Failed:
                    d_Val1 = FailPercentage;
                    d_Val2 = PartCompletePercentage;
                    d_Val3 = NotStartedPercentage;
                    d_Val4 = CompletePercentage;

                    c_Col1 = c_failed;
                    c_Col2 = c_inProgress;
                    c_Col3 = c_notStarted;
                    c_Col4 = c_passed;
                    break;
                case StatsSites.DrawMode.Incomplete:
                    d_Val1 = PartCompletePercentage;
                    d_Val2 = NotStartedPercentage;
                    d_Val3 = CompletePercentage;
                    d_Val4 = FailPercentage;

                    c_Col1 = c_inProgress;
                    c_Col2 = c_notStarted;
                    c_Col3 = c_passed;
                    c_Col4 = c_failed;
                    break;
                case StatsSites.DrawMode.NotStarted:
                    d_Val1 = NotStartedPercentage;
                    d_Val2 = CompletePercentage;
                    d_Val3 = FailPercentage;
                    d_Val4 = PartCompletePercentage;

                    c_Col1 = c_notStarted;
                    c_Col2 = c_passed;
                    c_Col3 = c_failed;
                    c_Col4 = c_inProgress;
                    break;
            }

            
        }

        /// <summary>
        /// A zero percentage gives a zero absolute width, so that column takes no space. Any other
        /// value is used as a star weight. For example, with values 60, 25, 15 and 0, the first
        /// three columns split the row 60:25:15 and the fourth collapses.
        /// </summary>
        public GridLength Col1Width
        {
            get
            {
                if(d_Val1 == 0)
                    return new GridLength(0, GridUnitType.Absolute);
                return new GridLength(d_Val1, GridUnitType.Star);
            }
        }

        public GridLength Col2Width
        {
            get
            {
                if (d_Val2 == 0)
                    return new GridLength(0, GridUnitType.Absolute);
                return new GridLength(d_Val2, GridUnitType.Star);
            }
        }

        public GridLength Col3Width
        {
            get
            {
                if (d_Val3 == 0)
                    return new GridLength(0, GridUnitType.Absolute);
                return new GridLength(d_Val3, GridUnitType.Star);
            }
        }

        public GridLength Col4Width
        {
            get
            {
                if (d_Val4 == 0)
                    return new GridLength(0, GridUnitType.Absolute);
                return new GridLength(d_Val4, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The colour getters only return the cached colour for each column, so they always match
        /// the order the width getters use.
        /// </summary>
        public Color Col1Colour
        {
            get
            {
                return c_Col1;
            }
        }

        public Color Col2Colour
        {
            get
            {
                return c_Col2;
            }
        }

        public Color Col3Colour
        {
            get
            {
                return c_Col3;
            }
        }

        public Color Col4Colour
        {
            get
            {
                return c_Col4;
            }
        }
    }
}
