/*
 * Models an allocatable course as AllocatableObject plus a programme flag and a "courses" list of
 * the same type, so the JSON can nest to any depth; Courses stays null when that key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AllocatableCourse : AllocatableObject
    {
        private bool _programme;
        [JsonProperty("programme")]
        public bool Programme
        {
            get { return _programme; }
            set { _programme = value; OnPropertyChanged("Programme"); }
        }

        private List<AllocatableCourse> _courses;
        [JsonProperty("courses")]
        public List<AllocatableCourse> Courses
        {
            get { return _courses; }
            set { _courses = value; OnPropertyChanged("Courses"); }
        }

    }
}
