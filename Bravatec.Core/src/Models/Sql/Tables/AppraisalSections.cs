/*
 * Holds one appraisal section row, with its title, introduction text and sort position, serialized
 * by Newtonsoft.Json under lowercase keys. Each setter stores the value and then passes the
 * property's name to the inherited OnPropertyChanged, even when the value is unchanged.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
    public class AppraisalSections : NotifyChangedProperty
    {
        private int _appraisalSectionId;

        private int _appraisalId;

        private string _title;

        private string _introduction;

        /// <summary>
        /// An int sort key. Duplicates and gaps are accepted, and an absent key yields 0, which
        /// sorts ahead of every positive order.
        /// </summary>
        private int _sectionOrder;

        #region Properties
        [Newtonsoft.Json.JsonProperty("appraisalsectionid")]
        public int AppraisalSectionId
        {
            get => _appraisalSectionId;
            set
            {
                _appraisalSectionId = value;
                OnPropertyChanged(nameof(AppraisalSectionId));
            }
        }

        [Newtonsoft.Json.JsonProperty("appraisalid")]
        public int AppraisalId
        {
            get => _appraisalId;
            set
            {
                _appraisalId = value;
                OnPropertyChanged(nameof(AppraisalId));
            }
        }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [Newtonsoft.Json.JsonProperty("introduction")]
        public string Introduction
        {
            get => _introduction;
            set
            {
                _introduction = value;
                OnPropertyChanged(nameof(Introduction));
            }
        }

        [Newtonsoft.Json.JsonProperty("sectionorder")]
        public int SectionOrder
        {
            get => _sectionOrder;
            set
            {
                _sectionOrder = value;
                OnPropertyChanged(nameof(SectionOrder));
            }
        }
        #endregion
    }
}
