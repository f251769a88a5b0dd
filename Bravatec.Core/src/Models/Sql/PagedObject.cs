using Bravatec.Core.Enums;
using Bravatec.Core.Exceptions;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql
{
    /// <summary>
    /// Paging state for result lists. It starts at page 1 with 100 rows per page. Changing
    /// CurrentPage also raises notifications for PreviousPage and NextPage, because both are
    /// derived from it.
    /// </summary>
    public class PagedObject : NotifyChangedProperty
    {
        private int _currentPage = 1;

        private int _pageSize = 100;


        #region Properties

        /// <summary>
        /// NullValueHandling has no effect on a non-nullable int, so currentPage is always written.
        /// </summary>
        [JsonProperty("currentPage", NullValueHandling = NullValueHandling.Ignore)]
        public int CurrentPage
        {
            get => _currentPage;

            set
            {
                _currentPage = value;
                // PreviousPage and NextPage have no setters, so listeners learn of their change
                // only through these extra notifications.
                OnPropertyChanged(nameof(CurrentPage));
                OnPropertyChanged(nameof(PreviousPage));
                OnPropertyChanged(nameof(NextPage));
            }
        }

        [JsonProperty("pageSize", NullValueHandling = NullValueHandling.Ignore)]
        public int PageSize
        {
            get => _pageSize;

            // PageSize has no lower bound here, so zero or negative values are stored as given.
            set
            {
                _pageSize = value;
                OnPropertyChanged(nameof(PageSize));
            }
        }

        [JsonIgnore]
        public int PreviousPage => CurrentPage - 1;

        [JsonIgnore]
        public int NextPage => CurrentPage + 1;
        #endregion

        #region Methods

        /// <summary>
        /// Method to change the pagesize whilst keeping the user on the same page of data
        /// </summary>
        /// <param name="newPageSize">New page size must be greater than 0</param>
        /// <returns>PagedObject with changed pagesize</returns>
        /// <exception cref="InvalidArgumentException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public PagedObject ChangePageSize(int newPageSize)
        {
            // Zero and negative sizes are rejected before any state is read.
            if (!(newPageSize > 0))// check if the new page size is greater than 0, if not throw exception
            {
                throw new InvalidArgumentException(ExceptionCode.Invalid, nameof(newPageSize), newPageSize, "Value cannot be less than 1");
            }
            var m = PageSize; // persist existing page size

            throw new NotImplementedException("Implement this ~Sam");
        }
        #endregion
    }
}
