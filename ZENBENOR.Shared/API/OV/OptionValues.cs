/*
 * Requests option values by a list of wanted option strings. A second response type returns login
 * records, and that list may be null.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.OV
{
    public class APIReqGetOptionValues
    {
        public List<string> OptionsWanted { get; set; }
    }

    public class APIRespGetOptionValues:ResponseBase
    {
        public List<OptionValue> OptionValues { get; set; }
    }

    public class APIRespGetUsernames : ResponseBase
    {
        public List<Login>? logins { get; set; }
    }
}
