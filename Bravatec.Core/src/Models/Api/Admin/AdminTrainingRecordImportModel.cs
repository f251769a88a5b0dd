/*
 * Carries the imported training-record rows together with an ImportSummary object that describes
 * the import.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminTrainingRecordImportModel
    {
        public List<Import_TrainingRecord> Records { get; set; }
        public ImportSummary ImportSummary { get; set; }
    }
}
