/*
 * Runs a booking's subscription panel. It shows the deposit, the authorised card and the schedule
 * of subscription payments, and hosts modals for card payment, editing an amount and recording
 * consent to terms. Button handlers first set the shared fields _paymentProcess, PaymentType and
 * Transaction, and only then set ShowPaymentModal. The card form in that modal reports back
 * through PaymentProcessCompleted, which logs Transaction and branches on _paymentProcess, so
 * those fields must be set before the modal opens. Subscription payments can also be charged again
 * on an earlier card without the modal. After a successful server call the payment and edit
 * handlers reload subscriptions through Model or patch the local row, and show a saved or error
 * notice around a loading spinner.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Controls;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using System.Web;
using System.IO;
using Microsoft.AspNetCore.Authorization;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    /// <summary>
    /// Applies ASP.NET Core authorization to this component. Model, API, ZENBENOR and Display, used
    /// throughout but not declared here, are inherited from Base.
    /// </summary>
    [Authorize]
    public class Subs : Base
    {
        //ShowModal is toggles visibility for the payment modal
        private bool ShowPaymentModal { get; set; } = false;

        //PaymentType is passed to the Card Payment Form
        private ZENBENORCardPaymentForm.PaymentType PaymentType { get; set; }

        //Transaction is the transaction that will be paid
        private MoneyTransaction Transaction { get; set; } = new();

        //PaymentProcess enum will be set to match the process being done/upcoming
        private PaymentProcess _paymentProcess { get; set; }
        
        //Get Deposit amount caters for the VAT exmept amount - error prone
        public string DepositAmount
        {
            // Returns the deposit as text: the ex-VAT figure for a VAT-exempt customer, otherwise
            // the full figure. Both the render and TakeDeposit read it. TakeDeposit turns it back
            // into a number with Double.Parse. ToString and Double.Parse both use the current
            // culture, so that round trip keeps the value.
            get
            {
                // Model.Booking.Customer is dereferenced without a check, so a missing customer
                // throws here and in every handler that builds a transaction.
                if (Model.Booking.Customer.Vatexempt)
                {
                    return Model.Rate.FullDepositExcVat.ToString();
                }
                else
                {
                    return Model.Rate.FullDeposit.ToString();
                }
            }
        }

        //Gets the next subscription in line to be taken
        //If there is no next subscription null is returned
        public SubscriptionPayment? NextPaymentDue
        {
            // Looks only at the row with the latest DueOn. If that row has no TakenStamp it is
            // returned. If it is taken the result is null, whatever the earlier rows hold.
            // Example: untaken rows due on day 10 and day 40 give the day-40 row; once day 40 is
            // taken the result is null and the header buttons disappear. A null or empty list also
            // gives null.
            get
            {
                if (Model.SubscriptionPayments != null)
                {
                    if (Model.SubscriptionPayments.Any())
                    {
                        // OrderBy is stable, so when two rows share the latest DueOn, the one
                        // later in the list is the one inspected and returned.
                        if (Model.SubscriptionPayments.OrderBy(x => x.DueOn).Last().TakenStamp != null)
                        {
                            return null!;
                        }
                        else
                        {
                            return Model.SubscriptionPayments.OrderBy(x => x.DueOn).Last();
                        }
                    }
                    else
                    {
                        return null!;
                    }
                }
                else
                {
                    return null!;
                }
            }
        }

        /// <summary>
        /// Sets up a deposit charge and opens the payment modal. The amount is DepositAmount parsed
        /// back to a double, for example "250" becomes 250.0. Vatincluded is the inverse of the
        /// customer's VAT exemption. With _paymentProcess set to Deposit, PaymentProcessCompleted
        /// stores the logged transaction as Model.SubscriptionDeposit. The button for this method
        /// is rendered only while no deposit exists and at least one vehicle booking exists.
        /// </summary>
        public void TakeDeposit()
        {
            // Set before the modal opens because the modal header and PaymentProcessCompleted both
            // read it.
            _paymentProcess = PaymentProcess.Deposit;
            PaymentType = ZENBENORCardPaymentForm.PaymentType.TakePayment;
            // A new object each time, so VAT, reduction and notes choices made in an earlier modal
            // session are not carried into this one.
            Transaction = new MoneyTransaction
            {
                BookingId = Model.Booking.Id,
                Amount = Double.Parse(DepositAmount),
                TransactionDescription = $"ZENBENOR Deposit {Model.Booking.Id}",
                TransactionsForId = (int)Enums.TransactionsFor.BookingDeposit,
                VehicleBookingId = Model.ActiveVehicleBooking.Id,
                Vatincluded = Model.Booking.Customer.Vatexempt ? false : true
            };

            // Set last, so the modal renders with the amount, description and payment type already
            // in place.
            ShowPaymentModal = true;
        }

        /// <summary>
        /// Authorises using the first payment row's amount. First throws on an empty list, but the
        /// button is only rendered when NextPaymentDue is not null, which needs at least one
        /// row.
        /// </summary>
        public void AuthCard()
        {
            // With SubAuthCard, PaymentProcessCompleted also records the authorisation through
            // SubAuthCardAsync after the usual logging, and then reloads subscriptions.
            _paymentProcess = PaymentProcess.SubAuthCard;
            // Selects the card form's AuthoriseCard mode instead of the TakePayment mode that the
            // other two entry points use.
            PaymentType = ZENBENORCardPaymentForm.PaymentType.AuthoriseCard;
            // BookingId is left unset here. PaymentProcessCompleted assigns it before logging, so
            // the logged record still carries the booking.
            Transaction = new MoneyTransaction
            {
                Amount = Model.SubscriptionPayments.First().Amount,
                TransactionDescription = $"ZENBENOR Subscription Authorisation {Model.Booking.Id}",
                TransactionsForId = (int)Enums.TransactionsFor.BookingDeposit,
                VehicleBookingId = Model.ActiveVehicleBooking.Id,
                Vatincluded = Model.Booking.Customer.Vatexempt ? false : true
            };

            // Same ordering as TakeDeposit: the shared fields are in place before the modal
            // becomes visible.
            ShowPaymentModal = true;
        }

        /// <summary>
        /// Offers these steps in order: a not-yet-due confirmation, the last taken payment's card
        /// (only with two or more rows, one of them taken), the deposit card, then the manual card
        /// form. Declining a card prompt falls through to the next option. The repeat-card paths
        /// charge directly and never open the modal or set _paymentProcess.
        /// </summary>
        public async Task TakeSubscriptionPayment(SubscriptionPayment payment)
        {
            // Compares dates only. A payment due today counts as due, and only a future DueOn asks
            // for confirmation. The comparison uses the local clock of the process running this
            // code.
            if (DateTime.Now.Date < payment.DueOn.Date)
            {
                //Subscription payemnt not yet due, please confirm you want to process it.
                if (!Convert.ToBoolean(await ZENBENOR.ShowYesNoModal("The payment is not due yet, are you sure you want to process it?")))
                {
                    //no need for any other checks becasue its confirmed false
                    return;
                }
            }

            //attempt to use the last card if existing payment
            if (Model.SubscriptionPayments.Count >= 2 && Model.SubscriptionPayments.Any(x => x.TakenStamp.HasValue))
            {
                // Picks the most recently taken payment and reuses its transaction. Having two or
                // more rows does not guarantee that one is taken, so with none taken this step is
                // skipped and the next option is offered.
                MoneyTransaction lastTransaction = Model.SubscriptionPayments.Where(x => x.TakenStamp.HasValue).OrderBy(x => x.TakenStamp!.Value).Last().MoneyTransaction!;
                // ShowYesNoModal's result goes through Convert.ToBoolean, so a null result counts
                // the same as No. The digits shown come from the reused transaction, not from the
                // row being paid.
                if (Convert.ToBoolean(await ZENBENOR.ShowYesNoModal($"Do you want to process this payment on the last payments card? The card ended in {lastTransaction.Last4Digits}.")))
                {
                    // success picks the notice shown in finally. suppressFinalErrorMessage stops
                    // that notice when the provider's own errors have already been shown.
                    bool success = false;
                    bool suppressFinalErrorMessage = false;
                    // Opened before the try, so the matching close in finally runs on every exit,
                    // including the early returns.
                    ZENBENOR.DisplayLoadingSpinner();
                    try
                    {
                        // Charges payment.Amount by repeating the stored TransactionId of the most
                        // recently taken payment. The new transaction id comes back as the return
                        // value, but success is judged from API.Payments.Outcome on the next line,
                        // not from that value.
                        string? transactionId = await API.Payments.RepeatPaymentAsync(lastTransaction.TransactionId, $"ZENBENOR Subscription Payment {Model.Booking.Id}", payment.Amount);

                        // A charge the provider reports as unsuccessful shows its PaymentErrors
                        // joined with ". ", for example "Card declined. Try again". The flag then
                        // keeps finally from adding the "payment was successful" text on top of
                        // it.
                        if (API.Payments.Outcome != Enums.APIResponse.Success)
                        {
                            ZENBENOR.ShowErrorMessage(String.Join(". ", API.Payments.PaymentErrors));
                            success = false;
                            suppressFinalErrorMessage = true;
                            return;
                        }

                        //initialise the Money Transaction
                        MoneyTransaction toLog = new()
                        {
                            BookingId = Model.Booking.Id,
                            Amount = payment.Amount,
                            TransactionDescription = $"ZENBENOR Subscription Payment {Model.Booking.Id}",
                            TransactionsForId = (int)Enums.TransactionsFor.SubscriptionPayment,
                            VehicleBookingId = Model.ActiveVehicleBooking.Id,
                            Vatincluded = Model.Booking.Customer.Vatexempt ? false : true,
                            TransactionId = transactionId!,
                            Last4Digits = lastTransaction.Last4Digits
                        };

                        // Records the new transaction against this specific row by payment.Id. A
                        // false result leaves success false, so finally shows the "do not repeat
                        // the payment" message.
                        if (!await API.BookingManagement.TakeSubscriptionPaymentAsync(toLog, payment.Id))
                        {
                            success = false;
                            return;
                        }

                        // Reloading picks up the new TakenStamp, so NextPaymentDue moves on (or
                        // returns null) and the row shows its card digits.
                        await Model.LoadSubscriptions(true);
                        // Reached only after both the charge and the record succeeded, and after
                        // the reload.
                        success = true;

                    }
                    catch (Exception ex)
                    {
                        // Every exception in the try comes here, whichever call threw it. With
                        // suppressFinalErrorMessage still false, finally then shows the "do not
                        // repeat" message.
                        ex.Log();
                        success = false;
                    }
                    finally
                    {
                        // Closes the spinner before any notice, so the notice is not hidden behind
                        // it.
                        ZENBENOR.CloseLoadingSpinner();
                        if (success)
                        {
                            await ZENBENOR.DisplaySaved();
                        }
                        else if (!suppressFinalErrorMessage)
                        {
                            ZENBENOR.ShowErrorMessage("The payment was succesful, but failed to update ZENBENOR. PLEASE DO NOT REPEAT THE PAYMENT - contact support.");
                        }
                    }

                    //stop taking further actions
                    return;
                }
            }

            //attempt to use the deposit card if the exist
            if (Model.SubscriptionDeposit != null && Model.SubscriptionDeposit.Id > 0)
            {
                // Reached when no last-card charge was made: that step was skipped or declined.
                // The deposit must exist with a positive Id, and it supplies the card digits shown
                // in the prompt.
                if (Convert.ToBoolean(await ZENBENOR.ShowYesNoModal($"Do you want to process this payment on the card used to pay the deposit? The last 4 digits are {Model.SubscriptionDeposit.Last4Digits}.")))
                {
                    //deposit card is requested

                    bool suppressFinalErrorMessage = false;
                    // Same success and suppression flags as the last-card branch, with the same
                    // meaning for the notices in finally.
                    bool success = false;
                    ZENBENOR.DisplayLoadingSpinner();
                    try
                    {
                        // Repeats the deposit's TransactionId for payment.Amount. Everything after
                        // this mirrors the last-card branch, except that Last4Digits is copied
                        // from the deposit record.
                        string? transactionId = await API.Payments.RepeatPaymentAsync(Model.SubscriptionDeposit.TransactionId, $"ZENBENOR Subscription Payment {Model.Booking.Id}", payment.Amount);

                        // A failed outcome shows the provider's errors and skips the generic
                        // message, as in the branch above.
                        if (API.Payments.Outcome != Enums.APIResponse.Success)
                        {
                            ZENBENOR.ShowErrorMessage(String.Join(". ", API.Payments.PaymentErrors));
                            success = false;
                            suppressFinalErrorMessage = true;
                            return;
                        }

                        //initialise the Money Transaction
                        MoneyTransaction toLog = new()
                        {
                            BookingId = Model.Booking.Id,
                            Amount = payment.Amount,
                            TransactionDescription = $"ZENBENOR Subscription Payment {Model.Booking.Id}",
                            TransactionsForId = (int)Enums.TransactionsFor.SubscriptionPayment,
                            VehicleBookingId = Model.ActiveVehicleBooking.Id,
                            Vatincluded = Model.Booking.Customer.Vatexempt ? false : true,
                            TransactionId = transactionId!,
                            Last4Digits = Model.SubscriptionDeposit.Last4Digits
                        };

                        // The row id ties this logged transaction to the subscription payment, so
                        // the reload below shows it as taken.
                        if (!await API.BookingManagement.TakeSubscriptionPaymentAsync(toLog, payment.Id))
                        {
                            success = false;
                            return;
                        }

                        // The reload refreshes TakenStamp and the card digits, so NextPaymentDue
                        // and the table reflect the charge.
                        await Model.LoadSubscriptions(true);
                        success = true;

                    }
                    catch (Exception ex)
                    {
                        // Logged and treated as a recording failure, so the "do not repeat"
                        // message follows in finally.
                        ex.Log();
                        success = false;
                    }
                    finally
                    {
                        ZENBENOR.CloseLoadingSpinner();
                        if (success)
                        {
                            await ZENBENOR.DisplaySaved();
                        }
                        else if (!suppressFinalErrorMessage)
                        {
                            ZENBENOR.ShowErrorMessage("The payment was succesful, but failed to update ZENBENOR. PLEASE DO NOT REPEAT THE PAYMENT - contact support.");
                        }
                    }

                    //stop taking further actions
                    return;
                }
            }


            //no last card or deposit available, so enter as normal
            _paymentProcess = PaymentProcess.SubPayment;
            // Manual entry: the card form takes a fresh payment for this row's amount. After
            // logging, PaymentProcessCompleted reloads the subscriptions because _paymentProcess
            // is SubPayment.
            PaymentType = ZENBENORCardPaymentForm.PaymentType.TakePayment;
            // Replaced rather than edited, so nothing from an earlier deposit or authorisation
            // session leaks into this payment.
            Transaction = new MoneyTransaction
            {
                BookingId = Model.Booking.Id,
                Amount = payment.Amount,
                TransactionDescription = $"ZENBENOR Subscription Payment {Model.Booking.Id}",
                TransactionsForId = (int)Enums.TransactionsFor.SubscriptionPayment,
                VehicleBookingId = Model.ActiveVehicleBooking.Id,
                Vatincluded = Model.Booking.Customer.Vatexempt ? false : true
            };

            // The payment modal opens only on this fallback path.
            ShowPaymentModal = true;
        }

        /// <summary>
        /// Called by the card form once it reports a completed transaction. It copies the
        /// provider's transaction id and card digits onto the shared Transaction, logs it, and then
        /// acts on _paymentProcess. Deposit stores the logged record as the subscription deposit.
        /// SubPayment reloads. SubAuthCard records the authorisation and then reloads. Any failure
        /// after the card step ends with the "do not repeat the payment" message.
        /// </summary>
        private async Task PaymentProcessCompleted(PaymentTakenEventData data)
        {
            ZENBENOR.DisplayLoadingSpinner();

            // Hidden before the awaited calls, so the next render no longer shows the card form
            // while logging runs.
            ShowPaymentModal = false;
            bool success = false;

            //decide what to do based on the payment type
            try
            {
                // Set for every process. AuthCard leaves it unset, so this line is what ties an
                // authorisation transaction to the booking.
                Transaction.BookingId = Model.Booking.Id;
                // The provider's id from the card form. The SubAuthCard branch passes the same
                // value on as the authorisation reference.
                Transaction.TransactionId = data.TransactionID;
                Transaction.Last4Digits = data.Last4Digits;

                // The outcome is read from API.BookingManagement after the call, not from the
                // returned object. logRes is used only by the Deposit branch.
                MoneyTransaction logRes = await API.BookingManagement.LogPaymentAsync(Transaction);
                // A failed log returns with success false, so finally shows the "do not repeat"
                // message even though the card step completed.
                if (API.BookingManagement.Outcome != Enums.APIResponse.Success)
                {
                    success = false;
                    return;
                }

                // The enum has exactly three members and each has a case. The Deposit case sets no
                // success flag of its own and relies on the assignment after the switch.
                switch (_paymentProcess)
                {
                    case PaymentProcess.Deposit:
                        // This record switches the Deposit card to its "taken" text. It also makes
                        // the deposit card available to the fallback in TakeSubscriptionPayment.
                        Model.SubscriptionDeposit = logRes;
                        break;
                    // Only reloads here, because the logged transaction already carries the
                    // payment details.
                    case PaymentProcess.SubPayment:
                        //mark succesful payment
                        await Model.LoadSubscriptions(true);
                        success = true;
                        break;
                    // Passes the booking, the card form's transaction id and the card digits. A
                    // false result returns before the reload with success false.
                    case PaymentProcess.SubAuthCard:
                        //mark successful card auth
                        //take the session ID as the card auth reference
                        if (!await API.BookingManagement.SubAuthCardAsync(Model.Booking.Id, data.TransactionID, data.Last4Digits))
                        {
                            success = false;
                            return;
                        }
                        // The reload brings in CardAuthorisationLast4Digits, which the Authorised
                        // Card section reads.
                        await Model.LoadSubscriptions(true);
                        break;
                }

                // Reached by every case that did not return early, including Deposit.
                success = true;

            }
            catch (Exception ex)
            {
                // Logged and turned into the generic failure notice in finally.
                ex.Log();
                success = false;
            }
            finally
            {
                // Closing the spinner first means the saved or error notice shows without it.
                ZENBENOR.CloseLoadingSpinner();
                if (success)
                {
                    await ZENBENOR.DisplaySaved();
                }
                else
                {
                    ZENBENOR.ShowErrorMessage("The payment was succesful, but failed to update ZENBENOR. PLEASE DO NOT REPEAT THE PAYMENT - contact support.");
                }
            }

            // Requests a render after the notices, so the closed modal and any reloaded or
            // replaced model data are drawn once this handler finishes.
            StateHasChanged();
        }

        //Editing
        private int EditingAmountID { get; set; }
        /// <summary>
        /// Decimal for the decimal text input. It is cast from and back to the row's Amount, for
        /// example 49.99 as a double becomes 49.99M for editing and 49.99 again when saved.
        /// </summary>
        private decimal EditingAmount { get; set; }
        /// <summary>
        /// Bound two-way to the edit modal, so its close event also writes here.
        /// </summary>
        private bool ShowEditAmountModal { get; set; } = false;
        /// <summary>
        /// Toggled by OpenTermsAndConditionsModal, CancelTermsAndConditions and a successful
        /// SaveTermsAndConditions.
        /// </summary>
        private bool ShowTermsAndConditionsModal { get; set; } = false; 
        /// <summary>
        /// Shared by both checkboxes in the terms modal. SaveTermsAndConditions sends consent only
        /// when it is true.
        /// </summary>
        private bool TermsAndConditions { get; set; } = false;

        /// <summary>
        /// An id of zero means no row is being edited.
        /// </summary>
        private void ResetEditAmount()
        {
            EditingAmountID = 0;
            EditingAmount = 0M;
        }

        /// <summary>
        /// Copies the row's id and amount into the editing fields before showing the modal, so the
        /// input starts from the current value.
        /// </summary>
        private void DisplayEditAmount(SubscriptionPayment payment)
        {
            ResetEditAmount();
            EditingAmountID = payment.Id;
            EditingAmount = (decimal)payment.Amount;
            ShowEditAmountModal = true;
        }

        /// <summary>
        /// Clears the edit state so a later open cannot reuse a stale id.
        /// </summary>
        private void CloseEditAmount()
        {
            ResetEditAmount();
            ShowEditAmountModal = false;
        }

        /// <summary>
        /// Closes the modal, sends the new amount for EditingAmountID and, on success, patches that
        /// row in Model.SubscriptionPayments instead of reloading. The patch in finally still needs
        /// EditingAmountID, so ResetEditAmount has to stay the last step. Moving it earlier would
        /// make First look for id zero.
        /// </summary>
        private async Task SaveNewPaymentAmount()
        {
            ShowEditAmountModal = false;
            ZENBENOR.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                // The amount is converted to double for the API, for example 12.50M becomes 12.5.
                success = await API.BookingManagement.EditSubscriptionPaymentAmountAsync(EditingAmountID, (double)EditingAmount);
            }
            catch (Exception ex)
            {
                // An exception is logged and treated like a false result, so the row keeps its old
                // amount and the error notice shows.
                ex.Log();
                success = false;
            }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();
                if (success)
                {
                    // First needs the edited row to still be in the list. The local copy then
                    // matches what the server accepted without a reload.
                    Model.SubscriptionPayments.First(x => x.Id == EditingAmountID).Amount = (double)EditingAmount;
                    await ZENBENOR.DisplaySaved();
                }
                else
                {
                    // Called with no arguments, unlike the payment handlers, which pass a specific
                    // message.
                    ZENBENOR.ShowErrorMessage();
                }
                // Runs on both outcomes, so the next open starts clean.
                ResetEditAmount();
            }
        }
        /// <summary>
        /// Only shows the modal. The checkbox keeps whatever value it last had.
        /// </summary>
        private void OpenTermsAndConditionsModal()
        {
            ShowTermsAndConditionsModal = true;
        }

        /// <summary>
        /// Asks the server to produce a subscription rental agreement for the booking. Only success
        /// shows a notice. A false result, or an exception (which is logged), just closes the
        /// spinner.
        /// </summary>
        private async Task GenerateRentalAgreement()
        {
            ZENBENOR.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                success = await API.BookingManagement.RequestSubscriptionRentalAgreement(Model.Booking.Id);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Closed whatever the outcome, so the page is never left behind the spinner.
                ZENBENOR.CloseLoadingSpinner();
                if (success)
                {
                    await ZENBENOR.DisplaySaved();
                }
            }
        }

        /// <summary>
        /// Hides the modal without touching TermsAndConditions, so a ticked box stays ticked the
        /// next time it opens.
        /// </summary>
        private void CancelTermsAndConditions()
        {
            ShowTermsAndConditionsModal = false;
        }

        /// <summary>
        /// Records consent only when the checkbox is ticked. With it unticked, the spinner closes
        /// and the modal stays open with no message. On success the booking's flag is set locally
        /// and the modal closes after the saved notice. The outer try catches anything thrown from
        /// the inner finally, such as from DisplaySaved, and logs it.
        /// </summary>
        private async Task SaveTermsAndConditions()
        {
            try
            {
                ZENBENOR.DisplayLoadingSpinner();
                bool success = false;
                try
                {
                    if (TermsAndConditions)
                    {
                        // The local flag below is set only after this awaited call returns without
                        // throwing.
                        await API.BookingManagement.AcceptTermsAndConditions(Model.Booking.Id);
                        Model.Booking.AcceptedTermsAndConditions = true;
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Logged, and success stays false, so the modal stays open for another try.
                    ex.Log();
                }
                finally
                {
                    ZENBENOR.CloseLoadingSpinner();
                    if (success)
                    {
                        // The notice comes before the modal is hidden.
                        await ZENBENOR.DisplaySaved();
                        ShowTermsAndConditionsModal = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches what escapes the inner finally, so the button handler itself does not
                // throw.
                ex.Log();
            }
        }

        //Page layout
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Builds the page by hand with RenderTreeBuilder. Each number is a sequence number
            // that Blazor's diff uses to match output between renders, so it belongs to its place
            // in the code rather than being a counter.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "subsWrapper baseGrid");
            // Display comes from Base and only toggles CSS, so the tree is built and diffed even
            // while hidden.
            builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
            builder.AddMarkupContent(3, "<h1>Subscription</h1>\r\n    <hr>");

            // Shows the special-rates notes only when the booking applies special rates.
            if (Model.Booking.ApplySpecialRates)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "style", "display: flex;");
                builder.AddMarkupContent(6, "<span class=\"fas fa-exclamation-circle\" style=\"color: deeppink;\">&nbsp;&nbsp;</span>");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "handlerAlertTwo");
                builder.AddContent(9, "Special rates apply to this customer: " + Model.Booking.SpecialRatesAppliedNotes);
                builder.CloseElement();
                builder.CloseElement();
            }

            //VAT status
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "baseFlex");
            builder.AddMarkupContent(12, "<span class=\"fas fa-exclamation-circle\" style=\"color: deeppink;\">&nbsp;&nbsp;</span>");
            // Non-exempt customers are shown as "Not set", not as VAT registered.
            if (Model.Booking.Customer.Vatexempt)
            {
                builder.AddMarkupContent(13, "<span class=\"handlerAlertTwo\">VAT Status: Client is VAT exempt</span>");
            }
            else
            {
                builder.AddMarkupContent(14, "<span class=\"handlerAlertTwo\">VAT Status: Not set </span>");
            }
            builder.CloseElement();

            // With no vehicle bookings only the notice shows. The overview, deposit, card and
            // payment sections all sit in the else branch, which keeps their buttons off the page.
            // The modals below are outside the branch.
            if (!Model.VehicleBookings.Any())
            {
                builder.AddMarkupContent(15, "<span class=\"noBooking\">The booking process has not been started for this client. Please source and reserve a vehicle first.</span>");
            }
            else
            {
                //Overview
                builder.AddMarkupContent(16, "<div><h2 class=\"sectionHeader\"><b>Subscription Overview</b></h2></div>");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card-body");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "subInfoCard baseGrid");
                // The vehicle and hire-start row is skipped when there is no active vehicle
                // booking. The rest of the overview still renders.
                if (Model.ActiveVehicleBooking != null)
                {
                    builder.AddMarkupContent(21, "<span class=\"fal fa-car-side infoIcon\"></span>");
                    builder.OpenElement(22, "span");
                    builder.AddAttribute(23, "style", "grid-column: span 2;");
                    builder.AddContent(24, $"{Model.ActiveVehicleBooking.Vehicle.Vrn} - {Model.ActiveVehicleBooking.Vehicle.VehicleMake} {Model.ActiveVehicleBooking.Vehicle.VehicleModel}");
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "<span class=\"fal fa-calendar-alt infoIcon\"></span>");
                    builder.AddMarkupContent(26, "<span>Hire Start:</span>");
                    builder.OpenElement(27, "span");
                    builder.AddContent(28, Model.ActiveVehicleBooking.StartDate.ToShortDateString());
                    builder.CloseElement();
                }
                builder.AddMarkupContent(29, "<div></div>");
                builder.AddMarkupContent(30, "<span>Subscription Start:</span>");
                builder.OpenElement(31, "div");
                // Two-way binding: choosing a date writes straight into
                // Model.Subscription.StartDate, and the change stays in that model object.
                builder.OpenComponent<ZENBENORDateInput>(32);
                builder.AddAttribute(33, "DT", Model.Subscription.StartDate);
                builder.AddAttribute(34, "DTChanged", EventCallback.Factory.Create<DateTime>(this, value => Model.Subscription.StartDate = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n    <hr>");

                //Deposit
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "card");
                builder.AddAttribute(38, "style", "width: max-content;");
                builder.AddMarkupContent(39, "<div class=\"card-header\"><b>Deposit</b></div>");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card-body");
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "subDepositWrapper baseGrid");
                // An untaken deposit shows the amount due and the button that starts TakeDeposit.
                // A taken deposit shows its date, amount and card digits.
                if (Model.SubscriptionDeposit == null)
                {
                    builder.OpenElement(44, "label");
                    builder.AddMarkupContent(45, "Deposit due £");
                    builder.AddContent(46, DepositAmount);
                    builder.CloseElement();
                    builder.OpenElement(47, "span");
                    builder.AddAttribute(48, "class", "fal fa-credit-card faLink wiggleHover");
                    builder.AddAttribute(49, "title", "Take Deposit Payment");
                    builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakeDeposit));
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(51, "label");
                    builder.AddAttribute(52, "style", "grid-column: span 2;");
                    builder.AddContent(53, $"Deposit taken on {Model.SubscriptionDeposit.TakenStamp.ToShortDateString()} (£{Model.SubscriptionDeposit.Amount}). Card ending in {Model.SubscriptionDeposit.Last4Digits}.");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //Authorised card
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "card");
                builder.AddAttribute(56, "style", "width: max-content;");
                builder.AddMarkupContent(57, "<div class=\"card-header\"><b>Authorised Card</b></div>");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "card-body");
                builder.OpenElement(60, "div");
                // Prefers the lowest-Id row that carries authorisation digits, then the deposit
                // card, then a prompt. Example: rows with Id 3 and 5 both authorised show the
                // digits from row 3.
                if (Model.SubscriptionPayments.Any(x => !string.IsNullOrEmpty(x.CardAuthorisationLast4Digits)))
                {
                    builder.AddContent(61, "Card ending in " + Model.SubscriptionPayments.OrderBy(x => x.Id).First(x => !string.IsNullOrEmpty(x.CardAuthorisationLast4Digits)).CardAuthorisationLast4Digits);
                }
                else if (Model.SubscriptionDeposit != null)
                {
                    builder.AddContent(62, "Card ending in " + Model.SubscriptionDeposit.Last4Digits);
                }
                else
                {
                    builder.AddMarkupContent(63, "Please authorise a card or take the deposit payment\r\n");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //Subscription payments
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "card-header");
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "baseGrid subPaymentsHeader");
                builder.AddMarkupContent(70, "<b>Subscription Payments</b>");
                // All three header actions depend on NextPaymentDue, so they disappear once the
                // latest-due row is taken or the list is empty.
                if (NextPaymentDue != null)
                {
                    builder.OpenElement(71, "span");
                    builder.AddAttribute(72, "class", "fal fa-credit-card faLink wiggleHover");
                    builder.AddAttribute(73, "title", "Take Payment");
                    builder.AddAttribute(74, "style", "margin-right: 2vw;");
                    // The lambda calls NextPaymentDue again when clicked, not when rendered, so
                    // the payment charged is whichever untaken latest-due row exists at click
                    // time.
                    builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TakeSubscriptionPayment(NextPaymentDue!)));
                    builder.CloseElement();
                    builder.OpenElement(76, "span");
                    builder.AddAttribute(77, "class", "fal fa-badge-check fa-exchange-alt faLink wiggleHover");
                    builder.AddAttribute(78, "title", "Authorise Card");
                    builder.AddAttribute(79, "style", "margin-right: 2vw;");
                    // AuthCard takes its amount from the first row in list order, not from
                    // NextPaymentDue.
                    builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AuthCard));
                    builder.CloseElement();
                    builder.OpenElement(81, "span");
                    builder.AddAttribute(82, "class", "fal fa-edit faLink wiggleHover");
                    builder.AddAttribute(83, "title", "Edit Amount");
                    // Resolves NextPaymentDue at click time, like the payment button, so only that
                    // row's amount can be edited from here.
                    builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayEditAmount(NextPaymentDue!)));
                    builder.CloseElement();
                }
                else
                {
                    // Fills the grid cells the three buttons would otherwise occupy.
                    builder.AddMarkupContent(85, "<div></div>\r\n                    <div></div>\r\n                    <div></div>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "card-body");
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "subPaymentsWrapper baseGrid");
                builder.OpenElement(90, "table");
                builder.AddAttribute(91, "class", "table");
                builder.AddMarkupContent(92, "<thead><tr><th>Due On</th>\r\n                            <th>Amount</th>\r\n                            <th>Taken On</th>\r\n                            <th>Last 4 Digits</th></tr></thead>");
                builder.OpenElement(93, "tbody");
                // Rows are rendered in list order as loaded, not sorted by DueOn.
                foreach (SubscriptionPayment payment in Model.SubscriptionPayments)
                {
                    builder.OpenElement(94, "tr");

                    builder.OpenElement(95, "td");
                    builder.AddContent(96, payment.DueOn.ToShortDateString());
                    builder.CloseElement();

                    builder.OpenElement(97, "td");
                    builder.AddMarkupContent(98, "£");
                    builder.AddContent(99, payment.Amount);
                    builder.CloseElement();

                    builder.OpenElement(100, "td");
                    // Untaken rows show a dash instead of a date.
                    if (payment.TakenStamp.HasValue)
                    {
                        builder.AddContent(101, payment.TakenStamp.ToShortDateString());
                    }
                    else
                    {
                        builder.AddMarkupContent(102, "<span class=\"fal fa-minus\"></span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(103, "td");
                    // Card digits need both a TakenStamp and an attached MoneyTransaction. A taken
                    // row without a transaction shows a dash.
                    if (payment.TakenStamp.HasValue && payment.MoneyTransaction != null)
                    {
                        builder.AddContent(104, payment.MoneyTransaction.Last4Digits);
                    }
                    else
                    {
                        builder.AddMarkupContent(105, "<span class=\"fal fa-minus\"></span>");
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            //Payment modal
            builder.OpenComponent<ZENBENORModal>(106);
            // Bound two-way so the modal's own close writes false back here.
            builder.AddAttribute(107, "ShowModal", ShowPaymentModal);
            builder.AddAttribute(108, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowPaymentModal = value));
            builder.AddAttribute(109, "HeaderContent", (RenderFragment)(header =>
            {
                // Only deposits get header text. The other two processes leave the header empty.
                if (_paymentProcess == PaymentProcess.Deposit)
                {
                    header.AddMarkupContent(110, "Deposit Payment\r\n");
                }
            }));
            builder.AddAttribute(111, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(112, "div");
                content.AddAttribute(113, "class", "baseGrid paymentWrapper");
                content.AddMarkupContent(114, "<h2 style=\"grid-column: span 2;\">Payment Details</h2>");
                content.AddMarkupContent(115, "<label>VAT Include?</label>");
                content.OpenComponent<ZENBENORYesNoRadio>(116);
                // VAT and reduction edits are written straight onto Transaction, which
                // PaymentProcessCompleted later logs as it stands.
                content.AddAttribute(117, "NonNullableValue", Transaction.Vatincluded);
                content.AddAttribute(118, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Transaction.Vatincluded = value));
                content.CloseComponent();
                content.AddMarkupContent(119, "<label>Reduced Amount?</label>");
                content.OpenComponent<ZENBENORYesNoRadio>(120);
                content.AddAttribute(121, "NonNullableValue", Transaction.IsReduced);
                content.AddAttribute(122, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Transaction.IsReduced = value));
                content.CloseComponent();
                // The reason box appears only while IsReduced is true. Its notes stay on
                // Transaction if the flag is turned off again.
                if (Transaction.IsReduced)
                {
                    content.AddMarkupContent(123, "<label style=\"grid-column: span 2;\">Reduced reason:</label>");
                    content.OpenElement(124, "div");
                    content.AddAttribute(125, "style", "grid-column: span 2;");
                    content.OpenComponent<ZENBENORTextInput>(126);
                    content.AddAttribute(127, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                    content.AddAttribute(128, "Lines", 4);
                    content.AddAttribute(129, "Value", Transaction.ReducedNotes);
                    content.AddAttribute(130, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Transaction.ReducedNotes = value));
                    content.CloseComponent();
                    content.CloseElement();
                }
                content.AddMarkupContent(131, "<hr style=\"grid-column: span 2;\">");
                content.OpenElement(132, "div");
                content.AddAttribute(133, "style", "grid-column: span 2;");
                content.OpenComponent<ZENBENORCardPaymentForm>(134);
                // Amount and description come from Transaction as set by the button handler.
                // Nothing in this modal changes the amount passed to the form.
                content.AddAttribute(135, "Amount", Transaction.Amount);
                content.AddAttribute(136, "PaymentDescription", Transaction.TransactionDescription);
                content.AddAttribute(137, "Customer", Model.Booking.Customer);
                content.AddAttribute(138, "ZENBENORPaymentType", PaymentType);
                // The form's completion event is the only route into PaymentProcessCompleted.
                content.AddAttribute(139, "TransactionCompleted", EventCallback.Factory.Create<PaymentTakenEventData>(this, PaymentProcessCompleted));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();

            //Edit amount modal
            builder.OpenComponent<ZENBENORModal>(140);
            // Without a close button the modal is left through the Close or Save buttons, which
            // both reset the edit state.
            builder.AddAttribute(141, "ShowCloseButton", false);
            builder.AddAttribute(142, "HeaderText", "Edit Amount");
            builder.AddAttribute(143, "ShowModal", ShowEditAmountModal);
            builder.AddAttribute(144, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowEditAmountModal = value));
            builder.AddAttribute(145, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(146, "div");
                content.AddAttribute(147, "class", "baseGrid");
                content.OpenComponent<ZENBENORTextInput>(148);
                content.AddAttribute(149, "InputType", ZENBENORTextInput.InputStyle.Decimal);
                content.AddAttribute(150, "IconClass", "fal fa-pound-sign");
                // Bound to EditingAmount, the value SaveNewPaymentAmount sends.
                content.AddAttribute(151, "DecimalValue", EditingAmount);
                content.AddAttribute(152, "DecimalValueChanged", EventCallback.Factory.Create<decimal>(this, value => EditingAmount = value));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.AddAttribute(153, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(154, "div");
                footer.AddAttribute(155, "class", "baseGrid footerButtons");
                footer.OpenElement(156, "button");
                footer.AddAttribute(157, "class", "btn btn-outline-secondary");
                // Close discards the edit. Save, on the next button, sends it.
                footer.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseEditAmount));
                footer.AddContent(159, "Close");
                footer.CloseElement();
                footer.OpenElement(160, "button");
                footer.AddAttribute(161, "class", "btn btn-success");
                footer.AddAttribute(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveNewPaymentAmount));
                footer.AddContent(163, "Save");
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();

            //Terms and conditions modal
            builder.OpenComponent<ZENBENORModal>(164);
            // Also closed only through its footer buttons.
            builder.AddAttribute(165, "ShowCloseButton", false);
            builder.AddAttribute(166, "HeaderText", "Subscriptions Terms and Conditions");
            builder.AddAttribute(167, "ShowModal", ShowTermsAndConditionsModal);
            builder.AddAttribute(168, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowTermsAndConditionsModal = value));
            builder.AddAttribute(169, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(170, "div");
                content.AddAttribute(171, "style", "overflow: none;");
                content.AddMarkupContent(172, "<div style=\"width:50vw; text-align:left;\"><p>\r\n" +
                    "                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna.\r\n" +
                    "                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus.\r\n" +
                    "                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci.\r\n" +
                    "                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue.\r\n" +
                    "                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.\r\n" +
                    "                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna.\r\n" +
                    "                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus.\r\n" +
                    "                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci.\r\n" +
                    "                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue.\r\n" +
                    "                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.\r\n" +
                    "                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna.\r\n" +
                    "                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus.\r\n" +
                    "                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci.\r\n" +
                    "                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue.\r\n" +
                    "                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.\r\n" +
                    "                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna.\r\n" +
                    "                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus.\r\n" +
                    "                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci.\r\n" +
                    "                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue.\r\n" +
                    "                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.\r\n" +
                    "                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna.\r\n" +
                    "                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus.\r\n" +
                    "                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci.\r\n" +
                    "                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue.\r\n" +
                    "                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.\r\n" +
                    "                </p></div>");
                content.OpenComponent<ZENBENORCheckbox>(173);
                // Bound to TermsAndConditions, which SaveTermsAndConditions checks before sending
                // consent.
                content.AddAttribute(174, "Value", TermsAndConditions);
                content.AddAttribute(175, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => TermsAndConditions = value));
                content.CloseComponent();
                content.AddMarkupContent(176, "<label>Does the customer verbally consent to these terms and conditions</label>");
                content.CloseElement();
                content.OpenComponent<ZENBENORCheckbox>(177);
                content.AddAttribute(190, "Value", TermsAndConditions);
                content.AddAttribute(191, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => TermsAndConditions = value));
                content.CloseComponent();
                content.AddMarkupContent(178, "<label>Does the customer verbally consent to these terms and conditions</label>");
            }));
            builder.AddAttribute(179, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(180, "div");
                footer.AddAttribute(181, "class", "baseGrid footerButtons");
                footer.OpenElement(182, "button");
                footer.AddAttribute(183, "class", "btn btn-outline-success");
                // Cancel hides the modal but leaves the checkbox value as it is.
                footer.AddAttribute(184, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelTermsAndConditions));
                footer.AddContent(185, "Cancel");
                footer.CloseElement();
                footer.OpenElement(186, "button");
                footer.AddAttribute(187, "class", "btn btn-success");
                // Save closes the modal only after a successful consent call.
                footer.AddAttribute(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTermsAndConditions));
                footer.AddContent(189, "Save");
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Records which flow opened the payment modal. The field holding it starts as Deposit, the
        /// first member, until a button handler sets it. PaymentProcessCompleted switches on it,
        /// and the modal header shows text only for Deposit.
        /// </summary>
        private enum PaymentProcess
        {
            Deposit,
            SubPayment,
            SubAuthCard
        }
    }
}
