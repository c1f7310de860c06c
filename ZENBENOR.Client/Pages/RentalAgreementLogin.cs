/*
 * Lets a customer without an account sign in to view their rental agreement by entering a booking
 * reference, date of birth and postcode. Each input writes into Model. Login validates the three
 * fields into Errors and asks the API to check the booking. On success, it stores the returned
 * session ID and expiry through the auth state provider and reloads the app at the agreement page.
 * A failed check adds the API's message under the DatabaseCheck key after a random wait, and that
 * message renders just above the Login button.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Controls;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;

namespace ZENBENOR.Client.Pages
{
    /// <summary>
    /// Open to anonymous users, since this page creates the session that the agreement page's
    /// Authorize attribute requires.
    /// </summary>
    [AllowAnonymous]
    [Route("/RentalAgreement")]
    [Layout(typeof(Shared.ClientLayout))]
    public class RentalAgreementLogin : ComponentBase
    {
        [Inject]
        private Functions.ZENBENOR ZENBENOR { get; set; }
        /// <summary>
        /// Receives the session token once CheckBooking succeeds; nothing else on this page touches
        /// it.
        /// </summary>
        [Inject]
        private AuthStateProvider Auth { get; set; }
        private ModelRentalAgreementLogin Model { get; set; } = new ModelRentalAgreementLogin();
        /// <summary>
        /// Holds the Reference, DOB, Postcode and DatabaseCheck keys, each rendered as a paragraph
        /// by BuildRenderTree.
        /// </summary>
        private Dictionary<string, string> Errors { get; set; } = new Dictionary<string, string>();

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
        }
        private async Task Login()
        {
            var success = false;
            ZENBENOR.DisplayLoadingSpinner();
            try
            {
                // A return here still runs the finally block, which closes the spinner with
                // success false, so there is no navigation and the field messages render instead.
                if (!ValidateLogin())
                    return;

                var resp = await ZENBENOR.API.RentalAgreement.CheckBooking(Model);

                if (resp.Outcome != global::ZENBENOR.Shared.Functions.Enums.APIResponse.Success)
                {
                    // ValidateLogin cleared Errors at the start of this call, so this key cannot
                    // collide with one from an earlier attempt.
                    Errors.Add("DatabaseCheck", resp.ErrorMessage);
                    var random = new Random();
                    // Random.Next(2, 9) excludes its upper bound, so the wait is a whole number of
                    // seconds from 2 to 8. The spinner stays up throughout, because the finally
                    // block runs only after the delay.
                    await Task.Delay(new TimeSpan(0, 0, random.Next(2, 9)));
                    return;
                }

                // Reached only on Success, so a failed check never stores a session.
                await Auth.SetTokenAsync(resp.SessionID, resp.SessionExpiry);
                success = true;
            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();
                // Navigation happens only after the spinner closes and the saved notice has been
                // shown. It reloads the app, as staff sign-in does, so the API takes the new session.
                if (success)
                {
                    await ZENBENOR.Base.DisplaySaved();
                    ZENBENOR.Nav.NavigateTo("/RentalAgreementDoc", forceLoad: true);
                }
            }
        }
        /// <summary>
        /// Runs all three checks so every blank field is flagged at once. A null DOB counts as
        /// blank, while any date at all passes, and only empty strings fail the text checks.
        /// </summary>
        private bool ValidateLogin()
        {
            Errors.Clear();
            var valid = true;

            if (string.IsNullOrEmpty(Model.Reference))
            {
                Errors.Add("Reference", "This field can't be blank");
                valid = false;
            }

            if (!Model.DOB.HasValue)
            {
                Errors.Add("DOB", "This field can't be blank");
                valid = false;
            }

            if (string.IsNullOrEmpty(Model.Postcode))
            {
                Errors.Add("Postcode", "This field can't be blank");
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Field messages render under their own inputs, and the DatabaseCheck message comes after
        /// all of them, just above the button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Rental Agreement Login</h3>\r\n\r\n");
            builder.AddMarkupContent(1, "<div><p>Please enter your details below to view your Rental Agreement</p></div>\r\n\r\n");

            builder.OpenElement(2, "div");

            builder.OpenComponent<ZENBENORTextInput>(3);
            builder.AddAttribute(4, "InputType", ZENBENORTextInput.InputStyle.Text);
            builder.AddAttribute(5, "Placeholder", "Booking Reference...");
            builder.AddAttribute(6, "value", Model.Reference);
            builder.AddAttribute(7, "valueChanged", EventCallback.Factory.Create<string>(this, value => Model.Reference = value));
            builder.CloseComponent();
            if (Errors.TryGetValue("Reference", out var referenceError))
            {
                builder.OpenElement(8, "p");
                builder.AddContent(9, referenceError);
                builder.CloseElement();
            }

            builder.OpenComponent<ZENBENORDateInput>(10);
            builder.AddAttribute(11, "NullableDateTime", Model.DOB);
            builder.AddAttribute(12, "NullableDateTimeChanged", EventCallback.Factory.Create<DateTime?>(this, value => Model.DOB = value));
            builder.CloseComponent();
            if (Errors.TryGetValue("DOB", out var dobError))
            {
                builder.OpenElement(13, "p");
                builder.AddContent(14, dobError);
                builder.CloseElement();
            }

            builder.OpenComponent<ZENBENORTextInput>(15);
            builder.AddAttribute(16, "InputType", ZENBENORTextInput.InputStyle.Text);
            builder.AddAttribute(17, "Placeholder", "Postcode");
            builder.AddAttribute(18, "value", Model.Postcode);
            builder.AddAttribute(19, "valueChanged", EventCallback.Factory.Create<string>(this, value => Model.Postcode = value));
            builder.CloseComponent();
            if (Errors.TryGetValue("Postcode", out var postcodeError))
            {
                builder.OpenElement(20, "p");
                builder.AddContent(21, postcodeError);
                builder.CloseElement();
            }

            if (Errors.TryGetValue("DatabaseCheck", out var databaseCheckError))
            {
                builder.OpenElement(22, "p");
                builder.AddContent(23, databaseCheckError);
                builder.CloseElement();
            }

            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "class", "btn btn-success");
            // Login is the handler itself; the spinner, any random wait and the reload all happen
            // within this one click.
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Login));
            builder.AddContent(27, "Login");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
