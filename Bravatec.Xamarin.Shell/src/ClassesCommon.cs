using System;
using Xamarin.Forms;

// NOTE: Collection of classes use to consume api data
// Class does not need to completely model api object
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Fields that the page fills for one activity entry; EntryId is null when no id is set.
    /// </summary>
    public class AuthActivity
    {

        public String EntryHeading;
        public DateTime EntryDate;
        public Int64 Create_Id;
        public EntryType Type;
        public String EntryContent;
        public string EntryInitials;
        public int? EntryId;
        public bool NewPost;
    
        public Color BGColour;
        public Color HeaderColour;
       
    }

    public class AuthMU 
    {
        public int MultiUserId;
        public string Firstname;
        public string Surname;

    }

    /// <summary>
    /// Only the Id is read from the create result; other fields in the response are ignored.
    /// </summary>
    public class CreateCommentResult {
        public Int64 Id { get; set; }
    }
}
