/*
 * Holds a Multi row's id, company name and first address line. Each setter raises PropertyChanged
 * with a literal property name, which has to be kept in step with the property if it is renamed.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// A company or site.
    /// </summary>
    public class Multi : NotifyChangedProperty
    {
        private int _multiId;
        public int MultiId { get { return _multiId; } set { _multiId = value; OnPropertyChanged("MultiId"); } }

        private string _companyName;
        public string CompanyName { get { return _companyName; } set { _companyName = value; OnPropertyChanged("CompanyName"); } }

        private string _address1;
        public string Address1 { get { return _address1; } set { _address1 = value; OnPropertyChanged("Address1"); } }
    }
}
