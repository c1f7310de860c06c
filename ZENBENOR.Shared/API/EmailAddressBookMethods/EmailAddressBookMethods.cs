/*
 * Asks for address-book entries by an EmailUses value from the shared enums and returns them as an
 * EmailAddressBook list, which starts as null.
 */
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.EmailAddressBookMethods
{
    public class APIReqGetEmailAddresses
    {
        public EmailUses emailUses { get; set; }
    }

    public class APIRespGetEmailAddresses:ResponseBase
    {
        public List<EmailAddressBook> EmailAddresses { get; set; }
    }
}
