/*
 * Renders a password-change page for a signed-in user and submits the new password. The render
 * tree binds two password inputs to Password and ConfirmPassword. The Update button and the enter
 * icon of either input both call ResetPassword. ResetPassword checks the input locally in a fixed
 * order and calls the API only when every check passes. On success it refreshes the login and
 * moves to /oraadmin; otherwise it shows a general error, while ShowError and ErrorMessage carry
 * the result of the last local check into the next render.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared;

namespace ZENBENOR.Client.Pages.Admin
{
    [Authorize]
    [Route("/resetpassword")]
    public class ResetPwd : ComponentBase
    {
        /// <summary>
        /// Added as a bare attribute on each element built here, so that the component's isolated
        /// CSS selectors, which match on this attribute, also reach hand-built markup.
        /// </summary>
        private const string CssScope = "b-xhf73u09x5";

        [Inject] private Functions.ZENBENOR ZENBENOR { get; set; }

        private string Password { get; set; }
        private string ConfirmPassword { get; set; }

        private bool ShowError { get; set; } = false;
        private string ErrorMessage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Base.Init is awaited before startAOS, so the script starts only after the shared
            // setup has finished.
            await ZENBENOR.Base.Init();
            await ZENBENOR.JS.InvokeVoidAsync("startAOS");
        }

        private async Task ResetPassword()
        {
            // Cleared first so that an error from an earlier click does not stay on screen when
            // this attempt passes or fails for another reason.
            ShowError = false;

            // The trimmed values are written back to the bound properties, so the inputs show what
            // was actually checked and sent.
            Password = Password.NullTrim();
            ConfirmPassword = ConfirmPassword.NullTrim();

            // Checks run in the order empty, match, strength, and each one stops at the first
            // failure; for example, "abc" and "abd" report a mismatch and never reach the strength
            // test.
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
            {
                ErrorMessage = "Please provide your new password";
                ShowError = true;
                return;
            }

            if (Password != ConfirmPassword)
            {
                ErrorMessage = "Passwords do not match";
                ShowError = true;
                return;
            }

            // global:: is needed because the injected ZENBENOR property hides the ZENBENOR namespace inside
            // this class.
            if (!global::ZENBENOR.Shared.Ext.CheckPwdStrength(Password))
            {
                ErrorMessage = "Password does not meet the strength criteria";
                ShowError = true;
                return;
            }

            // Stays false if the call throws, so a failed request takes the same error path as a
            // refused one.
            var success = false;

            ZENBENOR.DisplayLoadingSpinner();
            try
            {
                success = await ZENBENOR.API.Auth.ResetPwdAsync(Password);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Closed in finally before any navigation, so the spinner is hidden whether the
                // call succeeded, was refused or threw.
                ZENBENOR.CloseLoadingSpinner();

                if (success)
                {
                    // UpdateLogin is awaited first, so it completes before /oraadmin loads.
                    await ZENBENOR.API.UpdateLogin();
                    ZENBENOR.Nav.NavigateTo("/oraadmin");
                }
                else
                {
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ZENBENOR - Change Password")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "zenbenorPwdResetWrapper");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, $"<div data-aos=\"fade-up\" data-aos-easing=\"ease\" {CssScope}><img src=\"images/logo.png\" alt=\"ZENBENOR - Powered by Jalritix\" {CssScope}></div>");

            builder.OpenElement(7, "div");
            // The wobble class is present on every render while ShowError is true.
            builder.AddAttribute(8, "class", ShowError ? "wobble" : "");
            builder.AddAttribute(9, CssScope);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12,
                $" It's time to update your password. <br {CssScope}><br {CssScope}> " +
                $"Passwords cannot contain your user account name and must be a minimum of 10 characters in length.<br {CssScope}><br {CssScope}> " +
                $"Your password must also contain at least one of each of the following:<br {CssScope}> ");
            builder.OpenElement(13, "ul");
            builder.AddAttribute(14, CssScope);
            builder.AddMarkupContent(15, $"<li {CssScope}>Uppercase letters (A through Z)</li>");
            builder.AddMarkupContent(16, $"<li {CssScope}>Lowercase letters (a through z)</li>");
            builder.AddMarkupContent(17, $"<li {CssScope}>Numeric digits (0 through 9)</li>");
            builder.OpenElement(18, "li");
            builder.AddAttribute(19, CssScope);
            builder.AddContent(20, "Special Characters Example ((!#%@\\?/))");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The two inputs use the sequence ranges 21–34 and 41–54, which must not overlap each
            // other or the numbers from 61 onward used below.
            RenderPasswordInput(builder, 21, "Password", Password, value => Password = value);
            RenderPasswordInput(builder, 41, "Confirm Password", ConfirmPassword, value => ConfirmPassword = value);

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "errorMessage");
            builder.AddAttribute(63, CssScope);
            // The span exists only while ShowError is set; aria-live lets screen readers announce
            // the message when it appears.
            if (ShowError)
            {
                builder.OpenElement(64, "span");
                builder.AddAttribute(65, "aria-live", "polite");
                builder.AddAttribute(66, CssScope);
                builder.AddContent(67, ErrorMessage);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "data-aos", "fade-up");
            builder.AddAttribute(72, "data-aos-easing", "ease");
            builder.AddAttribute(73, CssScope);
            builder.OpenElement(74, "button");
            builder.AddAttribute(75, "class", "btn btn-success");
            builder.AddAttribute(76, "type", "button");
            builder.AddAttribute(77, "aria-label", "Click to login");
            builder.AddAttribute(78, "role", "button");
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetPassword));
            builder.AddAttribute(80, CssScope);
            builder.AddContent(81, "Update");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one animated wrapper around a password input, using seq through seq + 13. Value
        /// and ValueChanged form a two-way binding: setValue writes back to the page's property,
        /// and because the callback targets this component, the page re-renders after each change.
        /// </summary>
        private void RenderPasswordInput(RenderTreeBuilder builder, int seq, string placeholder, string value, Action<string> setValue)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "data-aos", "fade-up");
            builder.AddAttribute(seq + 2, "data-aos-easing", "ease");
            builder.AddAttribute(seq + 3, CssScope);
            builder.OpenComponent<ZENBENORTextInput>(seq + 4);
            builder.AddAttribute(seq + 5, "InputType", ZENBENORTextInput.InputStyle.Password);
            builder.AddAttribute(seq + 6, "Placeholder", placeholder);
            builder.AddAttribute(seq + 7, "IsRequired", true);
            builder.AddAttribute(seq + 8, "AriaLabel", "Password");
            builder.AddAttribute(seq + 9, "IconClass", "fal fa-key");
            // The input's enter icon submits the form as well; the string the input passes is
            // dropped because ResetPassword takes no arguments.
            builder.AddAttribute(seq + 10, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, ResetPassword));
            builder.AddAttribute(seq + 11, "CharLimit", 50);
            builder.AddAttribute(seq + 12, "Value", value);
            builder.AddAttribute(seq + 13, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
