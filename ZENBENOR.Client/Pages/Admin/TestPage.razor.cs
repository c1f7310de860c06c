/*
 * Renders an authenticated test page that hosts the card payment form in take-payment mode, with a
 * locked "Testing" description and two-way binding to a sample customer.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ZENBENOR.Shared.Models;
using ZENBENOR.Client.Controls;

namespace ZENBENOR.Client.Pages.Admin
{
    [Authorize]
    [Route("/oraadmin/test")]
    public class TestPage : ComponentBase
    {
        #region Variables

        private Customer Customer { get; set; } = new Customer
            { Title = "Mr", Forenames = "Alex", Surname = "Sample", AddressLine1 = "1 Example House", AddressLine2 = "Example Court", AddressLine3 = "Sampletown", Postcode = "AB1 2CD" };

        #endregion

        /// <summary>
        /// The render tree is written by hand, so each sequence number must stay a fixed constant
        /// for Blazor's diffing to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>TestPage</h3>\r\n\r\n");
            builder.OpenComponent<ZENBENORCardPaymentForm>(1);
            builder.AddAttribute(2, "ZENBENORPaymentType", ZENBENORCardPaymentForm.PaymentType.TakePayment);
            builder.AddAttribute(3, "PaymentDescriptionLocked", true);
            builder.AddAttribute(4, "PaymentDescription", "Testing");
            builder.AddAttribute(5, "Customer", Customer);
            // This callback stores the customer the form reports back. Using this page as the
            // receiver also makes the page re-render, which completes the two-way binding.
            builder.AddAttribute(6, "CustomerChanged", EventCallback.Factory.Create<Customer>(this, value => Customer = value));
            builder.CloseComponent();
        }
    }
}
