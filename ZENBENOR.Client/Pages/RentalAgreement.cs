/*
 * Shows a signed-in customer their rental agreement document and records their consent to it.
 * After the first render, it fetches the agreement's file ID from the API and loads that file into
 * the viewer captured by the render tree, with a loading spinner up for the whole fetch. The
 * form's name fields and consent checkbox write straight into Model. Submit validates Model into
 * Errors, sends it, and on success switches State to Complete, so the next render shows only a
 * thank-you message. Errors is rebuilt on every submit, so a message from an earlier attempt
 * disappears once its field is fixed.
 */
using System;
using System.Collections.Generic;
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
    /// Reachable only with a signed-in session; the anonymous page at /RentalAgreement creates one
    /// and then reloads the app at this route.
    /// </summary>
    [Authorize]
    [Route("/RentalAgreementDoc")]
    [Layout(typeof(Shared.ClientLayout))]
    public class RentalAgreement : ComponentBase
    {
        [Inject]
        private Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is non-null only after
        /// a render in the Agreement state; OnAfterRenderAsync relies on the first render being in
        /// that state.
        /// </summary>
        private ZENBENORFileViewer _docViewer;
        /// <summary>
        /// Starting at Agreement is what puts the file viewer in the first render; only a
        /// successful SubmitConsent moves it to Complete, and nothing moves it back.
        /// </summary>
        private RentalAgreementState State { get; set; } = RentalAgreementState.Agreement;
        private ModelRentalAgreement Model { get; set; } = new ModelRentalAgreement();
        /// <summary>
        /// Maps a field key to the message shown under that field; the keys added in
        /// ValidateConsent must match the ones BuildRenderTree looks up.
        /// </summary>
        private Dictionary<string, string> Errors { get; set; } = new Dictionary<string, string>();

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The spinner stays up until the finally block, whether the file loads, there is
                // no file, or a call throws.
                ZENBENOR.DisplayLoadingSpinner();

                try
                {
                    // The first render comes while OnInitializedAsync still waits for the layout
                    // to sign in, and the API is there only once it has.
                    await ZENBENOR.Base.Init();
                    var fileID = await ZENBENOR.API.RentalAgreement.GetRentalAgreementFileID();

                    // A file ID of zero or less means no document is loaded, and the viewer is
                    // left empty without any message.
                    if (fileID > 0)
                        await _docViewer.LoadFile(fileID);
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the consent form still renders and can be
                    // submitted, just with nothing in the viewer.
                    ex.Log();
                }
                finally
                {
                    ZENBENOR.CloseLoadingSpinner();
                }
            }
        }

        private async Task SubmitConsent()
        {
            ZENBENOR.DisplayLoadingSpinner();
            var success = false;

            try
            {
                // Returning here still runs the finally block, which closes the spinner; success
                // stays false, so State is unchanged and the next render shows the messages
                // ValidateConsent added.
                if (!ValidateConsent())
                    return;

                var resp = await ZENBENOR.API.RentalAgreement.SubmitConsent(Model);
                // Any outcome other than Success keeps the form open and adds nothing to Errors,
                // so the page shows no sign of the failure.
                success = resp.Outcome == global::ZENBENOR.Shared.Functions.Enums.APIResponse.Success;
            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();

                // State changes only after DisplaySaved completes; Blazor re-renders once this
                // event handler's task ends, which swaps the form for the thank-you message.
                if (success)
                {
                    await ZENBENOR.Base.DisplaySaved();
                    State = RentalAgreementState.Complete;
                }
            }
        }
        /// <summary>
        /// Checks every rule instead of stopping at the first failure, so all problems are reported
        /// in one pass. For example, an empty first name, a filled surname and an unticked box give
        /// two entries, FirstName and Consent, and a false result. Clearing first lets Errors.Add
        /// be used on each submit without a duplicate-key exception.
        /// </summary>
        private bool ValidateConsent()
        {
            Errors.Clear();
            var valid = true;

            // A name made only of spaces is not empty, so it passes this check.
            if (string.IsNullOrEmpty(Model.FirstName))
            {
                Errors.Add("FirstName", "This field can't be blank");
                valid = false;
            }

            if (string.IsNullOrEmpty(Model.Surname))
            {
                Errors.Add("Surname", "This field can't be blank");
                valid = false;
            }

            if (!Model.GivenConsent)
            {
                Errors.Add("Consent", "You must accept to be able to continue. If you don't agree with the terms please contact our ZENBENOR team on [Insert phone number here]");
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Each call site keeps a fixed sequence number so the renderer can diff frames between
        /// renders; each error paragraph is emitted only while Errors holds its key.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Rental Agreement</h3>");

            switch (State)
            {
                case RentalAgreementState.Agreement:
                    builder.OpenElement(1, "div");

                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "style", "height: 90vh;");
                    builder.OpenComponent<ZENBENORFileViewer>(4);
                    // Stores the viewer instance once it exists; OnAfterRenderAsync calls LoadFile
                    // on it.
                    builder.AddComponentReferenceCapture(5, viewer => _docViewer = (ZENBENORFileViewer)viewer);
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(7, "div");

                    builder.OpenComponent<ZENBENORTextInput>(8);
                    builder.AddAttribute(9, "InputType", ZENBENORTextInput.InputStyle.Text);
                    builder.AddAttribute(10, "Placeholder", "First Name...");
                    builder.AddAttribute(11, "Value", Model.FirstName);
                    // Every change is written straight into Model, so SubmitConsent sends whatever
                    // the inputs last reported.
                    builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.FirstName = value));
                    builder.CloseComponent();
                    if (Errors.TryGetValue("FirstName", out var firstNameError))
                    {
                        builder.OpenElement(13, "p");
                        builder.AddContent(14, firstNameError);
                        builder.CloseElement();
                    }

                    builder.OpenComponent<ZENBENORTextInput>(15);
                    builder.AddAttribute(16, "InputType", ZENBENORTextInput.InputStyle.Text);
                    builder.AddAttribute(17, "Placeholder", "Surname...");
                    builder.AddAttribute(18, "Value", Model.Surname);
                    builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Surname = value));
                    builder.CloseComponent();
                    if (Errors.TryGetValue("Surname", out var surnameError))
                    {
                        builder.OpenElement(20, "p");
                        builder.AddContent(21, surnameError);
                        builder.CloseElement();
                    }

                    builder.AddMarkupContent(22, "<label>I confirm that I agree to the Rental Agreement</label>");
                    builder.OpenComponent<ZENBENORCheckbox>(23);
                    builder.AddAttribute(24, "Value", Model.GivenConsent);
                    builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.GivenConsent = value));
                    builder.CloseComponent();
                    if (Errors.TryGetValue("Consent", out var consentError))
                    {
                        builder.OpenElement(26, "p");
                        builder.AddContent(27, consentError);
                        builder.CloseElement();
                    }

                    builder.OpenElement(28, "button");
                    builder.AddAttribute(29, "class", "btn btn-success");
                    // SubmitConsent itself is the click handler, and the MouseEventArgs are not
                    // passed to it.
                    builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitConsent));
                    builder.AddContent(31, "Submit");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    break;

                case RentalAgreementState.Complete:
                    // No viewer is rendered in this state, so _docViewer is no longer used after
                    // completion.
                    builder.AddMarkupContent(32, "<div><h1>Thank you!</h1>\r\n            <h2>You can close this window</h2></div>");
                    break;
            }
        }

        private enum RentalAgreementState
        {
            ValidateLogin,
            Agreement,
            Complete
        }
    }
}
