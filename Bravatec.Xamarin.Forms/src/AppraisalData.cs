/*
 * Bundles appraisal questions, sections, answers and objectives into one object as four settable
 * lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Bravatec.Core.Models.Sql.Tables;

namespace Bravatec.Xamarin.Forms
{
    public class AppraisalData
    {
         /// <summary>
         /// No list is initialized here, so each stays null until a caller assigns it.
         /// </summary>
         public List<AppraisalQuestions> l_Questions { get; set; }

         public List<AppraisalSections> l_Sections { get; set; }

         public List<AppraisalAnswers> l_Answers { get; set; }
         
         public List<AppraisalObjectives> l_Objectives { get; set; }


    }
}
