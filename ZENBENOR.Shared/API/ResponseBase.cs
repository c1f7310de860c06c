/*
 * Common base for every API response. A new instance has Outcome set to Error and SessionState set
 * to Denied, so a response reads as failed until code sets a success outcome.
 */
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API
{
    public class ResponseBase
    {
        public string ErrorMessage { get; set; }

        public void SetError(string message = "Oops, something went wrong")
        {
            Outcome = APIResponse.Error;
            ErrorMessage = message;
        }

        /// <summary>
        /// Leaves ErrorMessage unchanged, unlike SetError.
        /// </summary>
        public void SetSessionError(SessionState state)
        {
            SessionState = state;
            Outcome = APIResponse.Error;
        }

        public SessionState SessionState { get; set; } = SessionState.Denied;
        public APIResponse Outcome { get; set; } = APIResponse.Error;
    }
}
