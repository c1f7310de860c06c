/*
 * A card payment form that runs one chain when its button is pressed. Pay fetches a merchant
 * session key, sends the card details to the gateway's card-identifier endpoint with that key as
 * bearer token, then asks the server to take a payment or authorise the card using the identifier,
 * key, amount and billing customer. Errors holds the messages shown above the button: each Pay
 * clears it, and the gateway, the server's PaymentErrors or a fixed text fills it on failure. The
 * loading spinner wraps the whole chain. Card fields stay inside the component, while billing
 * edits are written into the bound Customer and raised through CustomerChanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZENBENOR.Shared.Models;
using ZENBENOR.Shared.Opayo.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Card payment form. The card goes from the browser straight to the payment gateway, which gives
/// a card identifier under a merchant session key from api/payments/GetMSK; the server then takes
/// the payment (TakePayment) or authorises the card (AuthCard) with the customer's billing details.
/// TransactionCompleted is raised with the gateway's transaction id once it succeeds.
/// </summary>
[Authorize]
public class ZENBENORCardPaymentForm : ComponentBase
{
    /// <summary>The gateway's card identifier service; the server answers it here.</summary>
    private const string CardIdentifiersURL = "standins/opayo/api/v1/card-identifiers";

    /// <summary>
    /// Picks which server call Pay makes and the button's label, and AuthoriseCard also makes the
    /// Description input read-only.
    /// </summary>
    public enum PaymentType
    {
        TakePayment,
        AuthoriseCard
    }

    [Inject]
    private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    [Parameter]
    public PaymentType ZENBENORPaymentType { get; set; }

    /// <summary>
    /// Sent unchanged to both TakePayment and AuthCard; the form edits it through the text input's
    /// double mode.
    /// </summary>
    [Parameter]
    public double Amount { get; set; }

    [Parameter]
    public string PaymentDescription { get; set; }

    /// <summary>
    /// AuthoriseCard makes Description read-only even when this is false.
    /// </summary>
    [Parameter]
    public bool PaymentDescriptionLocked { get; set; }

    [Parameter]
    public Customer Customer { get; set; }

    [Parameter]
    public EventCallback<Customer> CustomerChanged { get; set; }

    [Parameter]
    public EventCallback<PaymentTakenEventData> TransactionCompleted { get; set; }

    /// <summary>
    /// The card fields are not parameters; they live only in this component and are filled through
    /// AddInput's change callbacks.
    /// </summary>
    private string NameOnCard { get; set; }
    private string CardNumber { get; set; }
    private string Expiry { get; set; }
    private string SecurityCode { get; set; }
    /// <summary>
    /// Rendered as one red line per entry above the button.
    /// </summary>
    private List<string> Errors { get; set; } = new();

    protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

    /// <summary>Asks the gateway for the card's identifier; null with Errors filled when it refuses the card.</summary>
    private async Task<string> CardIdentifier(string msk)
    {
        // The request body nests the four card fields under cardDetails, in the gateway's JSON
        // field names.
        var req = new HttpRequestMessage(HttpMethod.Post, CardIdentifiersURL)
        {
            Content = new StringContent(JsonConvert.SerializeObject(new { cardDetails = new { cardholderName = NameOnCard, cardNumber = CardNumber, expiryDate = Expiry, securityCode = SecurityCode } }), System.Text.Encoding.UTF8, "application/json")
        };
        req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", msk);
        var resp = await Http.SendAsync(req);
        // The body is parsed as JSON whatever the status, so success and refusal are both read
        // from it.
        var body = JObject.Parse(await resp.Content.ReadAsStringAsync());
        if (resp.IsSuccessStatusCode) return (string)body["cardIdentifier"];
        // A refusal without an errors array gives one generic message, and one with it gives each
        // entry's description.
        Errors = body["errors"]?.Select(x => (string)x["description"]).ToList() ?? new() { "The card was not accepted" };
        return null;
    }

    private async Task Pay()
    {
        // Cleared first so messages from an earlier attempt do not stay on screen.
        Errors = new();
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            var msk = await ZENBENOR.API.Payments.GetMSKAsync();
            // An empty key skips the gateway, leaving cardID null with Errors still empty.
            var cardID = string.IsNullOrEmpty(msk) ? null : await CardIdentifier(msk);
            if (cardID == null)
            {
                // CardIdentifier fills Errors whenever it refuses, so this generic message covers
                // the case where no key came back.
                if (!Errors.Any()) Errors.Add("Unable to reach the payment gateway");
                return;
            }
            var customer = new OPayoCustomerInfo(NameOnCard, Customer);
            // Only TakePayment sends the description; AuthCard gets no description.
            var transactionID = ZENBENORPaymentType == PaymentType.TakePayment
                ? await ZENBENOR.API.Payments.TakePaymentAsync(cardID, msk, Amount, PaymentDescription, customer)
                : await ZENBENOR.API.Payments.AuthCardAsync(cardID, msk, Amount, customer);
            // Success is read from Outcome on the Payments API object, which the call just above
            // sets, so this check must follow that call.
            if (ZENBENOR.API.Payments.Outcome != APIResponse.Ok)
            {
                Errors = ZENBENOR.API.Payments.PaymentErrors;
                return;
            }
            // Non-digits are stripped before taking the last four, e.g. "4111 1111 1111 1234"
            // gives "4111111111111234" and then "1234".
            await TransactionCompleted.InvokeAsync(new PaymentTakenEventData { TransactionID = transactionID, Last4Digits = new string(CardNumber.Where(char.IsDigit).ToArray())[^4..] });
        }
        catch (Exception ex)
        {
            // Any exception is logged to the browser console and the user sees one generic
            // message.
            Ext.Log(ex);
            Errors = new() { "Oops, something went wrong" };
        }
        finally
        {
            // Runs on every path, including the early returns, so the spinner never stays up.
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// Each input sits in its own region, so its inner sequence numbers 0 to 5 can repeat across
    /// calls made at different outer sequences.
    /// </summary>
    private void AddInput(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> changed, bool readOnly = false)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, $"<label>{label}</label>");
        builder.OpenComponent<ZENBENORTextInput>(1);
        builder.AddAttribute(2, "Value", value);
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, changed));
        builder.AddAttribute(4, "AriaLabel", label);
        builder.AddAttribute(5, "IsReadOnly", readOnly);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "baseGrid cardPaymentForm");
        AddInput(builder, 2, "Description", PaymentDescription, v => PaymentDescription = v, PaymentDescriptionLocked || ZENBENORPaymentType == PaymentType.AuthoriseCard);
        builder.AddMarkupContent(3, "<label>Amount</label>");
        builder.OpenComponent<ZENBENORTextInput>(4);
        // In double mode the input binds through DoubleValue and DoubleValueChanged instead of
        // Value.
        builder.AddAttribute(5, "InputType", ZENBENORTextInput.InputStyle.Double);
        builder.AddAttribute(6, "DoubleValue", Amount);
        builder.AddAttribute(7, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, v => Amount = v));
        builder.AddAttribute(8, "AriaLabel", "Amount");
        builder.CloseComponent();
        AddInput(builder, 9, "Name on card", NameOnCard, v => NameOnCard = v);
        AddInput(builder, 10, "Card number", CardNumber, v => CardNumber = v);
        AddInput(builder, 11, "Expiry (MMYY)", Expiry, v => Expiry = v);
        AddInput(builder, 12, "Security code", SecurityCode, v => SecurityCode = v);
        // Billing edits change the bound Customer in place and then raise CustomerChanged with
        // that same object.
        AddInput(builder, 13, "Billing address", Customer?.AddressLine1, v => { Customer.AddressLine1 = v; CustomerChanged.InvokeAsync(Customer); });
        AddInput(builder, 14, "Billing town", Customer?.AddressLine2, v => { Customer.AddressLine2 = v; CustomerChanged.InvokeAsync(Customer); });
        AddInput(builder, 15, "Billing postcode", Customer?.Postcode, v => { Customer.Postcode = v; CustomerChanged.InvokeAsync(Customer); });
        foreach (var error in Errors)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "text-danger");
            builder.AddAttribute(18, "style", "grid-column: span 2;");
            builder.AddContent(19, error);
            builder.CloseElement();
        }
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "btn btn-success");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Pay));
        builder.AddContent(23, ZENBENORPaymentType == PaymentType.TakePayment ? "Take Payment" : "Authorise Card");
        builder.CloseElement();
        builder.CloseElement();
    }
}

/// <summary>The gateway's transaction id and the card's last four digits, once a payment is taken.</summary>
public class PaymentTakenEventData
{
    public string TransactionID { get; set; }
    public string Last4Digits { get; set; }
}
