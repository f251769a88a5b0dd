/*
 * Pairs a user id and a lookup id with a question and its answer text, serialised under camelCase
 * keys. Each setter stores the value and calls OnPropertyChanged, which is inherited through Base.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SecurityQuestion : Base
    {
        private int _userId;
        private int _lookupId;
        private string _question;
        private string _answer;

        [JsonProperty("userId")]
        public int UserId { get => _userId; 
            set
            {
                _userId = value;
                OnPropertyChanged("UserId");
            }
        }

        [JsonProperty("lookupId")]
        public int LookupId { get => _lookupId; 
            set
            {
                _lookupId = value;
                OnPropertyChanged("LookupId");
            }
        }

        [JsonProperty("question")]
        public string Question { get => _question; 
            set
            {
                _question = value;
                OnPropertyChanged("Question");
            }
        }

        /// <summary>
        /// Answer carries a JsonProperty attribute, so it is written out whenever this object is
        /// serialised.
        /// </summary>
        [JsonProperty("answer")]
        public string Answer { get => _answer; 
            set
            {
                _answer = value;
                OnPropertyChanged("Answer");
            }
        }
    }
}
