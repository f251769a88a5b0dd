/*
 * Groups four lists of like, rating, summary and comment records with one URL string into a single
 * settable object; it holds no logic, and every property starts null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
        public class UserUploadDetails
        {
            public List<Bravatec.Xamarin.Forms.UserUploadsLikes> l_Likes { get; set; }
        public List<Bravatec.Xamarin.Forms.UserUploadsRatings> l_Ratings { get; set; }
        public List<Bravatec.Xamarin.Forms.GetUserUploadsSummaryResult> l_Summary { get; set; }
        public List<Bravatec.Xamarin.Forms.UserUploadsComments_Extended> l_Comment { get; set; }
        public String AzureUrl { get; set; }
    }
}
