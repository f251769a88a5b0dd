namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Who reacted to a social learning upload.
    /// </summary>
    public class UserUploadReactionInfo
    {
        public int Author_Profile_Pic_Id { get; set; }
        public string Firstname { get; set; }
        public string GUID { get; set; }
        public int MultiUserId { get; set; }
        public string Surname { get; set; }
    }
}
