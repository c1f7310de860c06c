/*
 * Signs a user in with a username or email and a password, then with a one-time code when the
 * server asks for one. AttemptLogin sends the three values, waits a random few seconds after most
 * failed outcomes, and maps the outcome to a message, to showing the code field, or to storing the
 * session token and reloading into the admin area. ResendCode asks the server to send the code
 * again for the entered credential. The render reads ShowError, ErrorMessage and ShowMFACode,
 * which AttemptLogin sets, so the form changes after each attempt.
 */
namespace ZENBENOR.Client.Pages.Admin {
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using ZENBENOR.Client.Controls;
    using ZENBENOR.Client.Functions;
    using ZENBENOR.Shared.API.Auth;
    using static ZENBENOR.Shared.Functions.Enums;

    [AllowAnonymous]
    [Route("/admin")]
    [Route("/")]
    public class Login : ComponentBase {

        [Inject] ZENBENOR ZENBENOR { get; set; }
        [Inject] AuthStateProvider Auth { get; set; }

        bool ShowError { get; set; }
        string? ErrorMessage { get; set; }
        string Credential { get; set; }
        string Pwd { get; set; }
        string MFACode { get; set; }
        bool ShowMFACode { get; set; }
        

        protected override async Task OnInitializedAsync() {
            await ZENBENOR.Base.Init();
            await ZENBENOR.JS.InvokeVoidAsync("startAOS");

            // Someone who already has a login with a positive Id is sent straight to the admin
            // area without a full reload.
            if (ZENBENOR.API.Login != null && ZENBENOR.API.Login.Id > 0) {
                ZENBENOR.Nav.NavigateTo("/oraadmin", forceLoad: false, replace: false);
            }
        }

        async Task AttemptLogin() {
            // Set before validation so the error area and the wobble class show on every attempt,
            // and the old message is cleared.
            ShowError = true;
            ErrorMessage = null;

            if (string.IsNullOrEmpty(Credential) || string.IsNullOrEmpty(Pwd)) {
                ErrorMessage = "Username/Email and/or Password required";
                return;
            }

            // Cut to 50 characters, the same limit the inputs are given in the render.
            if (Credential.Length > 50)
                Credential = Credential.Substring(0, 50);

            if (Pwd.Length > 50)
                Pwd = Pwd.Substring(0, 50);

            ZENBENOR.DisplayLoadingSpinner();

            // Created up front so the catch block can fill it with a failure when LoginAsync
            // throws before assigning results.
            APIRespLogin results = new APIRespLogin();

            try {
                // MFACode is null or empty until the code field has been shown and filled.
                results = await ZENBENOR.API.Auth.LoginAsync(Credential, Pwd, MFACode);

                if (results.LoginOutcome != LoginOutcome.Ok && results.LoginOutcome != LoginOutcome.RequestCode) {
                    //add a random delay to prevent dictionary attacks being found
                    //between 2 and 8 seconds

                    Random random = new Random();
                    // Runs before the finally block, so the spinner stays up for the whole wait.
                    await Task.Delay(new TimeSpan(0, 0, random.Next(2, 9)));
                }
            } catch (Exception ex) {
                Ext.Log(ex);
                results.SetError("Oops, something went wrong");
                results.LoginOutcome = LoginOutcome.Fail;
            } finally {
                ZENBENOR.CloseLoadingSpinner();

                // Runs after success or failure; an outcome with no case here leaves ErrorMessage
                // null, so the error area shows no text.
                switch (results.LoginOutcome) {
                    case LoginOutcome.Ok:
                        //this sets the session cookie and refreshes the page
                        await Auth.SetTokenAsync(results.SessionID, results.SessionExpiry);
                        ZENBENOR.Nav.NavigateTo("/oraadmin", forceLoad: true);
                        break;

                    case LoginOutcome.Fail:
                        ErrorMessage = "Please try again";
                        ShowError = true;
                        break;

                    case LoginOutcome.NotFound:
                        ErrorMessage = "Account not recognised";
                        ShowError = true;
                        break;

                    case LoginOutcome.Unconfirmed:
                        ErrorMessage = "Account not active";
                        ShowError = true;
                        break;

                    case LoginOutcome.Locked:
                        ErrorMessage = "Account locked";
                        ShowError = true;
                        break;

                    case LoginOutcome.RequestCode:
                        // Makes the render add the code field and the resend link on the next
                        // pass.
                        ShowMFACode = true;
                        ErrorMessage = "We have sent or previously sent you a code, please input that code to continue";
                        ShowError = true;
                        break;
                }
            }
        }

        async Task ResendCode() {
            ZENBENOR.DisplayLoadingSpinner();

            try {
                // Sends whatever is currently in the username field, so the code goes to the
                // account being logged into.
                await ZENBENOR.API.Auth.ResendCodeAsync(Credential);
                ZENBENOR.Base.ShowMessageBox("Code resent");
            } catch (Exception ex) {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            } finally {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "zenbenorLoginWrapper");

            builder.AddMarkupContent(2, "<div data-aos=\"fade-up\" data-aos-easing=\"ease\"><img src=\"images/logo.png\" alt=\"ZENBENOR - Powered by Jalritix\"></div>");

            builder.OpenElement(3, "div");
            // The wobble class applies to the whole input group whenever an error is being shown.
            builder.AddAttribute(4, "class", ShowError ? "wobble" : "");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "data-aos", "fade-up");
            builder.AddAttribute(7, "data-aos-easing", "ease");
            builder.OpenComponent<ZENBENORTextInput>(8);
            builder.AddAttribute(9, "Placeholder", "Username/Email");
            builder.AddAttribute(10, "AriaLabel", "Username or email address");
            builder.AddAttribute(11, "IsRequired", true);
            builder.AddAttribute(12, "IconClass", "fal fa-user-alt");
            builder.AddAttribute(13, "CharLimit", 50);
            builder.AddAttribute(14, "Value", Credential);
            builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Credential = value; }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "data-aos", "fade-up");
            builder.AddAttribute(18, "data-aos-easing", "ease");
            builder.OpenComponent<ZENBENORTextInput>(19);
            builder.AddAttribute(20, "InputType", ZENBENORTextInput.InputStyle.Password);
            builder.AddAttribute(21, "Placeholder", "Password");
            builder.AddAttribute(22, "IsRequired", true);
            builder.AddAttribute(23, "AriaLabel", "Password");
            builder.AddAttribute(24, "IconClass", "fal fa-key");
            // Pressing the enter icon on the password field runs the same login as the button.
            builder.AddAttribute(25, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, AttemptLogin));
            builder.AddAttribute(26, "CharLimit", 50);
            builder.AddAttribute(27, "Value", Pwd);
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Pwd = value; }));
            builder.CloseComponent();
            builder.CloseElement();

            // Only shown after a RequestCode outcome; the code is limited to 6 characters.
            if (ShowMFACode) {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "data-aos", "fade-up");
                builder.AddAttribute(31, "data-aos-easing", "ease");
                builder.OpenComponent<ZENBENORTextInput>(32);
                builder.AddAttribute(33, "Placeholder", "Code");
                builder.AddAttribute(34, "IsRequired", true);
                builder.AddAttribute(35, "AriaLabel", "Access code");
                builder.AddAttribute(36, "IconClass", "fal fa-fingerprint");
                builder.AddAttribute(37, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, AttemptLogin));
                builder.AddAttribute(38, "CharLimit", 6);
                builder.AddAttribute(39, "Value", MFACode);
                builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { MFACode = value; }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(41, "div");
                builder.OpenElement(42, "a");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResendCode));
                builder.AddContent(44, "Click here to resend the code");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "errorMessage");
            // The span is only added while ShowError is true, and aria-live lets screen readers
            // announce each new message.
            if (ShowError) {
                builder.OpenElement(47, "span");
                builder.AddAttribute(48, "aria-live", "polite");
                builder.AddContent(49, ErrorMessage);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "data-aos", "fade-up");
            builder.AddAttribute(52, "data-aos-easing", "ease");
            builder.OpenElement(53, "button");
            builder.AddAttribute(54, "class", "btn btn-success");
            builder.AddAttribute(55, "type", "button");
            builder.AddAttribute(56, "aria-label", "Click to login");
            builder.AddAttribute(57, "role", "button");
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AttemptLogin));
            builder.AddContent(59, "Login");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
