/*
 * JSON model of counts and a file name, with PascalCase keys that match the property names. Every
 * setter stores its value and then notifies through the inherited OnPropertyChanged.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class ImportSummary : NotifyChangedProperty
    {
        /// <summary>
        /// Counts are plain ints: an absent key leaves 0. Nothing checks that ValidInserts plus
        /// Exceptions equals RowsInFile, so values such as 8, 1 and 10 are all kept as given.
        /// </summary>
        private int _validinserts;
        private int _exceptions;
        private int _rowsInFile;
        private string _filename;

        [Newtonsoft.Json.JsonProperty("ValidInserts")]
        public int ValidInserts
        {
            get => _validinserts;
            set
            {
                _validinserts = value;
                OnPropertyChanged(nameof(ValidInserts));
            }
        }

        [Newtonsoft.Json.JsonProperty("Exceptions")]
        public int Exceptions
        {
            get => _exceptions; 
            set
            {
                _exceptions = value;
                OnPropertyChanged(nameof(Exceptions));
            }
        }

        [Newtonsoft.Json.JsonProperty("RowsInFile")]
        public int RowsInFile
        {
            get => _rowsInFile; 
            set
            {
                _rowsInFile = value; 
                OnPropertyChanged(nameof(RowsInFile));
            }
        }

        /// <summary>
        /// The key is FileName while the backing field is _filename. Only the attribute decides the
        /// name used on the wire.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("FileName")]
        public string FileName
        {
            get => _filename; 
            set
            {
                _filename = value;
                OnPropertyChanged(nameof(FileName));
            }
        }


    }
}
