using Bravatec.Core.Models.Sql.Procedures.Authorisations;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A comment on an authorisation assignment, as /v1/authorisations/AuthCommentList returns it.
    /// </summary>
    public class AuthorisationAssignComment : Get_Authorisation_Assign_Comment
    {

    }
}
