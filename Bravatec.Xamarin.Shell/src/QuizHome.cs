/*
 * Rebuilds the quiz landing page each time it appears. It loads the teams, team memberships,
 * surveys and started rounds, works out the user's team and its members, and draws buttons to play
 * the live quiz, open the team page, view the leaderboard and read the guidelines. Play picks the
 * first round of the live survey that the user's team has not started and opens its intro video
 * page. The member list is static so that other pages can read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The quiz hub: the user's team, the live quiz's rounds to play, the leaderboard and the
    /// guidelines. The team members are shared with the team pages through l_YourTeamMembers.
    /// </summary>
    public class QuizHome : MenuContainerPage
    {
        /// <summary>
        /// Replaced on every successful load, and left empty when the user has no team.
        /// </summary>
        public static List<GenericLink> l_YourTeamMembers = new List<GenericLink>();

        readonly DataManager DataManager;
        readonly Label lbl_Team;
        readonly Image img_Team;
        readonly StackLayout sl_Buttons = new StackLayout { Padding = 20, Spacing = 10 };
        List<Generic_Configuration> l_Teams = new List<Generic_Configuration>();
        List<GenericLink> l_TeamLinks = new List<GenericLink>();
        List<GenericLink> l_RoundStarts = new List<GenericLink>();
        List<SurveyDescriptions> l_Surveys = new List<SurveyDescriptions>();
        List<SurveyDescriptions> l_IndividualSurveys = new List<SurveyDescriptions>();
        Generic_Configuration gc_YourTeam;

        /// <summary>
        /// Write-only: it sets the team label directly, but the next appearance overwrites the
        /// label with the loaded team name.
        /// </summary>
        public string parentPageTeamName { set => lbl_Team.Text = value; }
        /// <summary>
        /// Read on each appearance to set the team picture; an empty or whitespace value clears the
        /// picture.
        /// </summary>
        public string parentPageTeamURL { get; set; }
        public string parentPageIndividualURL { get; set; }

        public QuizHome(DataManager dataManager) : base(false)
        {
            DataManager = dataManager;
            Title = "Quiz";
            BackgroundColor = dataManager.Options.QuizPrimaryBGColor;
            lbl_Team = new Label { FontSize = dataManager.Options.LargeTextSize, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            img_Team = new Image { HeightRequest = 80 };
            Content = new ScrollView { Content = new StackLayout { Padding = 20, Children = { img_Team, lbl_Team, sl_Buttons } } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The four calls run one after another. If any of them fails, the fault message is
            // shown and the page keeps its previous state and buttons.
            var (teamsOk, teams) = await DataManager.api.CallApiAsync<List<Generic_Configuration>>("/v1/quiz/TeamLeaders");
            var (pointsOk, points) = await DataManager.api.CallApiAsync<TeamMemberPoints>("/v1/quiz/TeamMemberPoints");
            var (surveysOk, surveys) = await DataManager.api.CallApiAsync<List<SurveyDescriptions>>("/v1/quiz/Surveys");
            // the rounds each team has started: links of a round (table 118) to a team (table 17)
            var (startsOk, starts) = await DataManager.api.CallApiAsync<List<GenericLink>>("/v1/misc/GenericLink?objectTableId=118&linkTableId=17");
            if (!teamsOk || !pointsOk || !surveysOk || !startsOk)
            {
                DataManager.APIFaultMessage("Quiz");
                return;
            }

            l_Teams = teams;
            l_TeamLinks = points.l_TeamLinks;
            l_RoundStarts = starts;
            // Surveys with Display_Type 2 are kept apart as individual surveys. All the others
            // count as team quizzes, and only these are searched for a live quiz.
            l_Surveys = surveys.Where(s => s.Display_Type != 2).ToList();
            l_IndividualSurveys = surveys.Where(s => s.Display_Type == 2).ToList();
            // The user's membership is the team link whose Link_Id is their multi user id, and
            // that link's Object_Id is the team's Id. For example, a link with Link_Id 42 and
            // Object_Id 7 puts user 42 in team 7, and every link with Object_Id 7 is then a
            // member.
            var myLink = l_TeamLinks.FirstOrDefault(l => l.Link_Id == DataManager.MultiUser.MultiUserId);
            gc_YourTeam = myLink == null ? null : l_Teams.FirstOrDefault(t => t.Id == myLink.Object_Id);
            l_YourTeamMembers = gc_YourTeam == null ? new List<GenericLink>() : l_TeamLinks.Where(l => l.Object_Id == gc_YourTeam.Id).ToList();

            // With no team, the label shows the fallback text and the team button offers to create
            // one.
            lbl_Team.Text = gc_YourTeam?.Value ?? "You are not in a team yet";
            img_Team.Source = string.IsNullOrWhiteSpace(parentPageTeamURL) ? null : ImageSource.FromUri(new Uri(parentPageTeamURL));
            DrawButtons();
        }

        void DrawButtons()
        {
            // Clearing first stops buttons piling up, since this method runs on every appearance.
            sl_Buttons.Children.Clear();
            // Takes the first active survey whose live window contains the current time, with both
            // bounds inclusive.
            var live = l_Surveys.FirstOrDefault(s => s.Active && s.LiveStartDate <= DateTime.Now && s.LiveEndDate >= DateTime.Now);
            // Play is offered only when the user has a team, because choosing a round needs the
            // team's Id.
            if (live != null && gc_YourTeam != null)
            {
                AddButton("Play " + live.Title, () => Play(live));
            }
            // The last argument is true when there is no team or when the user is the team's
            // Amend_Id.
            AddButton(gc_YourTeam == null ? "Create a team" : "Your team", () => Navigation.PushAsync(new QuizTeamDetails(DataManager, gc_YourTeam, this, gc_YourTeam == null || gc_YourTeam.Amend_Id == DataManager.MultiUser.MultiUserId)));
            // The leaderboard receives the lists from the last successful load rather than
            // fetching its own.
            AddButton("Leaderboard", () => Navigation.PushAsync(new QuizLeaderboard(DataManager, l_Surveys, l_Teams, l_RoundStarts, l_IndividualSurveys, new KeyValuePair<bool, KeyValuePair<string, string>>(false, new KeyValuePair<string, string>()))));
            AddButton("How to play", () => Navigation.PushAsync(new QuizGuidelines(DataManager)));
        }

        void AddButton(string text, Action action)
        {
            sl_Buttons.Children.Add(new Button { Text = text, BackgroundColor = DataManager.Options.QuizPrimaryColor, TextColor = Color.White, Command = new Command(action) });
        }

        /// <summary>
        /// Starts the live quiz's first round that the team has not started, after its intro videos.
        /// </summary>
        async void Play(SurveyDescriptions survey)
        {
            var (ok, rounds) = await DataManager.api.CallApiAsync<List<Generic_SurveySection>>($"/v1/Quiz/Rounds?SurveyId={survey.Id}");
            // Rounds are taken in Order, skipping any round this team has already started, meaning
            // a start link whose Object_Id is the round and whose Link_Id is the team. For
            // example, with rounds of Order 1, 2 and 3 and starts recorded for the first two,
            // round 3 is chosen. A failed call also leads to the alert below.
            var round = ok ? rounds.OrderBy(r => r.Order).FirstOrDefault(r => !l_RoundStarts.Any(s => s.Object_Id == r.Id && s.Link_Id == gc_YourTeam.Id)) : null;
            if (round == null)
            {
                await DisplayAlert("Quiz", "There are no rounds to play yet", "OK");
                return;
            }

            // The assign Id comes from the survey's first assign, or 0 when the survey has none.
            var assign = new Bravatec.Core.Models.Sql.Tables.Generic_SurveyAssign
            {
                Id = survey.l_Assigns?.FirstOrDefault()?.SurveyAssignId ?? 0,
                SurveyId = survey.Id,
                MultiUserId = DataManager.MultiUser.MultiUserId
            };
            // the videos are linked (key 1082) to the quiz (table 75) and to the round (table 118)
            var (videosOk, videos) = await DataManager.api.CallApiAsync<List<GenericLink>>($"/v1/misc/GenericLink?keyId=1082&objectIds={survey.Id},{round.Id}");
            // Returns the Link_Description of the link for the given table and object. It returns
            // null when no link matches or the video call failed.
            string Video(int table, int id) => videos?.FirstOrDefault(v => v.Object_Generic_Configuration_Table_Id == table && v.Object_Id == id)?.Link_Description;
            await Navigation.PushAsync(new QuizIntroVideo(DataManager, Video(75, survey.Id), Video(118, round.Id), survey, round, assign, gc_YourTeam, "", null));
        }
    }
}
