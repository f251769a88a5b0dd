/*
 * Holds one certificate row for a list, with ids and pass date plus display colours, fonts, text
 * and icons. Its ShareItem command runs ExecuteShare, which passes this item to the owning
 * StatsCertificates page's DownloadCertificate with false and then clears Navigating. Both the
 * command's can-execute check and ExecuteShare refuse while Navigating is true.
 */
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class CertsListViewItem
    {
        /// <summary>
        /// Page that performs the download. It must be set before ShareItem runs, because
        /// ExecuteShare calls it without a null check.
        /// </summary>
        public StatsCertificates objectPage { get; set; }

        public ImageSource iconUrl { get; set; }
        public int SingleId { get; set; }
        public int MultiUserId { get; set; }
        public int ProductId { get; set; }
        public int CustomCourseId { get; set; }
        public int FakedPass { get; set; }
        public DateTime PassDate { get; set; }
        public Color TextColour { get; set; }
        public Color DateTextColour { get; set; }
        public string CourseNameText { get; set; }
        public string DateText { get; set; }
        public double DateTextSize { get; set; }
        public string DateFontFamily { get; set; }
        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }
        public int CertId { get; set; }
        public int EventCourseId { get; set; }
        public Int32 IconMargin { get; set; }

        public double CourseNameFontSize { get; set; }
        public string CourseNameFontFamily { get; set; }

        private bool _navigating = false;
        public bool Navigating
        {
            get
            {
                return _navigating;
            }
            set
            {
                _navigating = value;
            }
        }

        private Command _shareItem;
        public Command ShareItem
        {
            get
            {
                // Created on first read and cached, so every binding shares one Command; its
                // predicate reads Navigating when queried.
                return _shareItem ?? (_shareItem = new Command(ExecuteShare, () =>
                        {
                            return !Navigating;
                        }));
            }
        }

        void ExecuteShare()
        {
            if (Navigating)
            {
                return;
            }

            objectPage.DownloadCertificate(this, false);
            // Cleared after DownloadCertificate returns, whatever that call did to the flag.
            Navigating = false;
        }

        /// <summary>
        /// Loaded by manifest name from this assembly's embedded resources, once per item.
        /// </summary>
        public ImageSource ShareIcon { get; set; } = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ShareIcon.png");

        public CertsListViewItem()
        {

        }
    }
}
