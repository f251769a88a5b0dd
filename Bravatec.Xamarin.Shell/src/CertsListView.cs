/*
 * Plain settable record for one certificate entry: several ids, a pass date and an int FakedPass,
 * with a constructor that sets nothing, so unset fields stay zero or default.
 */
using System;

namespace Bravatec.Xamarin.Shell
{
    public class CertsListView
    {
        public int SingleId { get; set; }
        public int MultiUserId { get; set; }
        public int ProductId { get; set; }
        public int CustomCourseId { get; set; }
        public int FakedPass { get; set; }
        public DateTime PassDate { get; set; }
        public int CertId { get; set; }
        public int EventCourseId { get; set; }

        public CertsListView()
        {

        }
    }
}
