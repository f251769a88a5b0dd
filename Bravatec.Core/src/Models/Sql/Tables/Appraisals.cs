/*
 * Describes one appraisal definition: title, introduction, year, term, an intro video address and
 * the window in which it is live. Newtonsoft.Json maps it to lowercase keys. All fields are
 * declared together at the top, and every setter stores the value and then calls the inherited
 * OnPropertyChanged with its own property name. AppraisalId is an int here, while AppraisalAssign
 * holds the same key as a long.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Appraisals : NotifyChangedProperty
    {
        private int _appraisalId;
        /// <summary>
        /// MultiId is a non-nullable int, so it reads as 0 when the key is absent.
        /// </summary>
        private int _multiId;
        private string _title;
        private string _introduction;
        /// <summary>
        /// Year and term are strings, so this type enforces no numeric range or format and accepts
        /// any text.
        /// </summary>
        private string _appraisalYear;
        private string _appraisalTerm;
        /// <summary>
        /// Stored exactly as given. No URL format check is made.
        /// </summary>
        private string _introVideoUrl;
        /// <summary>
        /// Both ends of the live window are nullable and independent. An open-ended window with a
        /// null end is accepted, and so is a start later than the end.
        /// </summary>
        private DateTime? _liveStartDate;
        private DateTime? _liveEndDate;

        #region Properties
        [JsonProperty("appraisalid")]
        public int AppraisalId
        {
            get => _appraisalId;
            set
            {
                _appraisalId = value;
                OnPropertyChanged(nameof(AppraisalId));
            }
        }

        [JsonProperty("multiid")]
        public int MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged(nameof(MultiId));
            }
        }

        [JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [JsonProperty("introduction")]
        public string Introduction
        {
            get => _introduction;
            set
            {
                _introduction = value;
                OnPropertyChanged(nameof(Introduction));
            }
        }

        [JsonProperty("appraisalyear")]
        public string AppraisalYear
        {
            get => _appraisalYear;
            set
            {
                _appraisalYear = value;
                OnPropertyChanged(nameof(AppraisalYear));
            }
        }

        [JsonProperty("appraisalterm")]
        public string AppraisalTerm
        {
            get => _appraisalTerm;
            set
            {
                _appraisalTerm = value;
                OnPropertyChanged(nameof(AppraisalTerm));
            }
        }

        [JsonProperty("introvideourl")]
        public string IntroVideoUrl
        {
            get => _introVideoUrl;
            set
            {
                _introVideoUrl = value;
                OnPropertyChanged(nameof(IntroVideoUrl));
            }
        }

        [JsonProperty("livestartdate")]
        public DateTime? LiveStartDate
        {
            get => _liveStartDate;
            set
            {
                _liveStartDate = value;
                OnPropertyChanged(nameof(LiveStartDate));
            }
        }

        [JsonProperty("liveenddate")]
        public DateTime? LiveEndDate
        {
            get => _liveEndDate;
            set
            {
                _liveEndDate = value;
                OnPropertyChanged(nameof(LiveEndDate));
            }
        }
        #endregion
    }
}
