/*
 * Describes one history timeline entry, which may be a note, call, SMS or email, with its author,
 * time and attached files. Three computed properties turn raw fields into display values by
 * checking sources in a fixed order and returning the first that applies.
 */
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared
{
    public class ModelHistory
    {
        #region Files
        public class ModelHistoryFile
        {
            public int ID { get; set; }
            public string FileName { get; set; }
        }

        #endregion
        public int ID { get; set; }
        public DateTime Stamp { get; set; }
        public int HistoryTypeID { get; set; }
        public string? HistoryType { get; set; } 
        public int ByID { get; set; }
        public string By { get; set; }
        public List<ModelHistoryFile> Files { get; set; }
        public CallLog? CallLog { get; set; }
        public CallLogDirection? CallDirection { get; set; }
        public bool? CallSuccessful { get; set; }
        /// <summary>
        /// Checks the linked call log's customer, then driver, then AuthroisedContact, using the
        /// first one set. If none is set it falls back to the free-text CommunicationWith, and with
        /// no call log it returns an empty string.
        /// </summary>
        public string CallCommWith { 
            get
            {
                if (CallLog == null)
                {
                    return "";
                }
                if (CallLog.Customer != null)
                {
                    return CallLog.Customer.ToCustomersName();
                }
                if (CallLog.Driver != null)
                {
                    return CallLog.Driver.ToDisplayName();
                }
                if (CallLog.AuthroisedContact != null)
                {
                    return CallLog.AuthroisedContact.ToDisplayName();
                }
                return CallLog.CommunicationWith;
            }
        }


        public string Notes { get; set; }
        public string? CallLogNotes { get; set; }
        public string? SMSMessage { get; set; }
        public string ActualNotes
        {
            get
            {
                // Call log notes win over the SMS text, which wins over Notes; each is skipped
                // only when null or empty.
                if (!string.IsNullOrEmpty(CallLogNotes)){return CallLogNotes;}

                else if (!string.IsNullOrEmpty(SMSMessage)) { return SMSMessage; }

                else { return Notes; }
            }
        }
        public Email? Email { get; set; }


        private readonly string _red = "#ff6961";
        private readonly string _blue = "#8BD3E6";
        private readonly string _green = "#77DD77";
        private readonly string _black = "#1f2225";

        public class Icon
        {
            public string FAIconName { get; set; }
            public string HEXColor { get; set; }

            public Icon() { }
            public Icon(string icon, string color)
            {
                FAIconName = icon;
                HEXColor = color;
            }
        }

        public Icon LogIcon
        {
            get
            {
                // A call marked unsuccessful gets the red slashed phone before direction is looked
                // at; a successful or unrecorded outcome falls through.
                if (CallSuccessful != null)
                {
                    if (!(bool)CallSuccessful)
                    {
                        return new Icon("fas fa-phone-slash", _red);
                    }
                }

                // Inbound gives a blue phone and outbound a green one; any other direction value
                // falls through to the SMS and email checks.
                if (CallDirection != null)
                {
                    if (CallDirection == CallLogDirection.Inbound)
                    {
                        return new Icon("fas fa-phone-alt", _blue);
                    }
                    else if (CallDirection == CallLogDirection.Outbound)
                    {
                        return new Icon("fas fa-phone", _green);
                    }
                }

                if (!string.IsNullOrEmpty(SMSMessage))
                {
                    return new Icon("fas fa-sms", _blue);
                }

                if (Email != null)
                {
                    return new Icon("fas fa-envelope", _blue);
                }

                // Entries with no failed call, known direction, SMS text or email get the black
                // eye icon.
                return new Icon("fas fa-eye", _black);
            }
        }
    }
}
