/*
 * Groups data kept for a login as plain settable properties with no logic: user records, activity
 * list and summary, position, and version configuration.
 */
using System.Collections.Generic;

using Bravatec.Xamarin.Forms;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

public class LoginInformation
{
    public MultiUserExtended mu_MultiUser { get; set; }

    public Bravatec.Xamarin.Forms.Single su_Single { get; set; }

    public List<ActivityView> l_UserActivity { get; set; }

    public ActivityView av_Summary { get; set; }

    public Position Position { get; set; }

    public Bravatec.Xamarin.Forms.Generic_Configuration versionNotSupported { get; set; }

}
