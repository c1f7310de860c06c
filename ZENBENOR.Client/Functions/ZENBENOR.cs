/*
 * Holds the shared client state. SetBase stores the current layout, and Init stores navigation,
 * the API and JS interop, then raises OnChange for subscribers. The spinner, message, modal and
 * saved helpers forward to Base, so SetBase must run before them. The login and role checks read
 * through the API's Login and come out false while anything on that path is null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ZENBENOR.Client.Shared;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Functions
{
    /// <summary>
    /// The state the layouts and pages share: the current layout, the API, JS interop, navigation
    /// and the signed-in user's roles.
    /// </summary>
    public class ZENBENOR
    {
        public ILayout Base { get; private set; }

        public global::ZENBENOR.Client.API.API API { get; private set; }

        public IJSRuntime JS { get; private set; }

        public NavigationManager Nav { get; private set; }

        /// <summary>
        /// Shows the test-version banner and keeps new bookings out of Proclaim.
        /// </summary>
        public bool IsOnDev { get; set; }

        /// <summary>
        /// A null API or Login makes the comparison false.
        /// </summary>
        public bool IsLoggedIn => API?.Login?.Id > 0;

        public event Action OnChange;

        public void SetBase(ILayout layout)
        {
            Base = layout;
        }

        public void Init(NavigationManager nav, global::ZENBENOR.Client.API.API api, IJSRuntime js)
        {
            Nav = nav;
            API = api;
            JS = js;
            OnChange?.Invoke();
        }

        /// <summary>
        /// The == true comparison turns a null anywhere on the path into false.
        /// </summary>
        public bool HasRole(Role role) =>
            API?.Login?.AccessGroup?.AccessAssignments?.Any(a => a.RoleId == (int)role) == true;

        public bool HasAccessGroup(AccessGroups group) => API?.Login?.AccessGroupId == (int)group;

        /// <summary>
        /// Base must already be set; these forwards do not check it for null.
        /// </summary>
        public void DisplayLoadingSpinner() => Base.DisplayLoadingSpinner();

        public void CloseLoadingSpinner() => Base.CloseLoadingSpinner();

        public void ShowErrorMessage() => Base.ShowErrorMessage();

        public void ShowErrorMessage(string message) => Base.ShowErrorMessage(message);

        public Task<bool?> ShowYesNoModal(string question) => Base.ShowYesNoModal(question);

        public Task DisplaySaved() => Base.DisplaySaved();
    }
}
