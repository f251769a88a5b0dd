/*
 * Groups training record documents and MIRIVO training records into one result object.
 */
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    class TrainingRecordResults
    {
        public List<TrainingRecordDocument> l_TrainingRecordDocuments { get; set; }
        public List<MIRIVOTrainingRecord> l_MIRIVOTrainingRecords { get; set; }
    }
}
