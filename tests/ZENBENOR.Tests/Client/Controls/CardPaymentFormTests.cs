/*
 * Renders the card form in the client layout with an amount of 150, a "Deposit" description and a
 * sample customer, and fills in the card fields by their aria labels. The server's
 * OpayoStandIn.Gateway service declines payments until the tests set its Accept flag. The form
 * reports a payment through its TransactionCompleted callback, which the tests keep in _taken to
 * check.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Controls;
using ZENBENOR.Server;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Controls
{
    public class CardPaymentFormTests : ControlTest
    {
        private PaymentTakenEventData _taken;

        private async Task<IRenderedComponent<ZENBENORCardPaymentForm>> RenderForm(ZENBENORCardPaymentForm.PaymentType type)
        {
            var cut = RenderInLayout(b =>
            {
                b.OpenComponent<ZENBENORCardPaymentForm>(0);
                b.AddAttribute(1, "ZENBENORPaymentType", type);
                b.AddAttribute(2, "Amount", 150.0);
                b.AddAttribute(3, "PaymentDescription", "Deposit");
                b.AddAttribute(4, "Customer", new Customer { Forenames = "Alex", Surname = "Sample", AddressLine1 = "1 Example Court", AddressLine2 = "Sampleton", Postcode = "ZZ1 1AA" });
                b.AddAttribute(5, "TransactionCompleted", EventCallback.Factory.Create<PaymentTakenEventData>(this, d => _taken = d));
                b.CloseComponent();
            });
            var form = cut.FindComponent<ZENBENORCardPaymentForm>();
            // The card number ends in 0006, the last four digits that the first test expects back.
            foreach (var (label, value) in new[] { ("Name on card", "A Sample"), ("Card number", "4929 0000 0000 6"), ("Expiry (MMYY)", "1230"), ("Security code", "123") })
                await form.Find($"input[aria-label='{label}']").InputAsync(new ChangeEventArgs { Value = value });
            return form;
        }

        [Fact]
        public async Task APaymentIsDeclinedUntilTheGatewayIsSetToAccept()
        {
            var form = await RenderForm(ZENBENORCardPaymentForm.PaymentType.TakePayment);
            await form.Find("button").ClickAsync(new());
            // With Accept still unset the gateway declines, the form shows the issuer's rejection,
            // and no payment is reported.
            form.WaitForAssertion(() => Assert.Equal("Transaction has been rejected by the card issuer", form.Find(".text-danger").TextContent));
            Assert.Null(_taken);

            // Setting Accept on the running server's service changes the gateway's answer for the
            // next attempt without a restart.
            Server.App.Services.GetRequiredService<OpayoStandIn.Gateway>().Accept = true;
            await form.Find("button").ClickAsync(new());
            form.WaitForState(() => _taken != null);
            Assert.Equal("0006", _taken.Last4Digits);
            Assert.NotEmpty(_taken.TransactionID);
        }

        [Fact]
        public async Task AnAcceptedCardIsAuthorised()
        {
            Server.App.Services.GetRequiredService<OpayoStandIn.Gateway>().Accept = true;
            var form = await RenderForm(ZENBENORCardPaymentForm.PaymentType.AuthoriseCard);
            // With the AuthoriseCard type the button reads "Authorise Card" instead of taking a
            // payment.
            Assert.Equal("Authorise Card", form.Find("button").TextContent);
            await form.Find("button").ClickAsync(new());
            form.WaitForState(() => _taken != null);
            Assert.NotEmpty(_taken.TransactionID);
        }
    }
}
