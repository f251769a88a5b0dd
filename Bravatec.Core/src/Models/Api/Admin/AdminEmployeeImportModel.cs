/*
 * Carries the imported user rows together with a plain-text summary of the employee import.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminEmployeeImportModel
    {
        public List<Import_MultiUsers> Users { get; set; }
        public string ImportSummary { get; set; }
    }
}
