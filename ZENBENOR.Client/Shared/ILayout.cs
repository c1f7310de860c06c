/*
 * Declares what a page layout offers to the pages inside it: loading, error and access-denied
 * states, message boxes, yes/no prompts, and control of the action bar and the Selrora control.
 */
using ZENBENOR.Client.Controls.ActionBar;
using ZENBENOR.Client.Controls.Selrora;

namespace ZENBENOR.Client.Shared
{
    public interface ILayout
    {
        void DisplayLoadingSpinner();
        void CloseLoadingSpinner();
        Task Init();
        Task DisplaySaved();
        void SetIsLoading(bool loading);
        void SetIsError(bool error);
        void SetAccessDenied(bool denied);
        void ShowMessageBox(string message, MessageBoxType type);
        void ShowMessageBox(string message);
        void ShowErrorMessage(string message);
        void ShowErrorMessage();
        /// <summary>
        /// The answer is awaited and may be null as well as true or false, so callers must handle
        /// all three.
        /// </summary>
        Task<bool?> ShowYesNoModal(string questionText);
        Task<bool?> ShowYesNoModal(string questionText, string header);
        void YesNoModalPicked(bool answer);

        void ToggleActionBar(bool show);
        void ToggleActionBar(bool show, bool showTaskManager);
        void SetActionBarBookingID(int id);

        /// <summary>
        /// Nested in the interface, so callers outside it refer to it as ILayout.MessageBoxType
        /// when choosing the style for ShowMessageBox.
        /// </summary>
        public enum MessageBoxType
        {
            Information,
            Error,
            None
        }
        ActionBar ActionBar { get; }
		Selrora Selrora { get; }
	}
}
