/*
 * Renders a booking's payments view and handles its actions: an outstanding-payments table, tables
 * of completed and removed money transactions, and modal dialogs for logging a transaction,
 * viewing an invoice, removing a transaction and recording consent to the rental terms. Picking an
 * outstanding payment, or changing a dropdown in the new transaction modal, sets the shared
 * Payment. CalcHireCharges then fetches recalculated charges into Charges, copies the matching
 * figure into Payment.Amount and flags a hire/type pair that already has a transaction.
 * LogTransaction validates Payment, sends it and reloads the booking's transactions. The Show*
 * properties are bound two ways into the modals, so handlers open and close dialogs by setting
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    /// <summary>
    /// Only authenticated users can reach this component. Model, API, Display and the spinner,
    /// saved and message helpers it calls all come from Base.
    /// </summary>
    [Authorize]
    public class Payments : Base
    {
        #region Attributes

        #region Public
        #endregion

        #region Private
        /// <summary>
        /// Filled by the component reference capture inside the invoice viewer modal; ViewInvoice
        /// loads files through it, so it stays null until that modal content has rendered.
        /// </summary>
        ZENBENORFileViewer _fileViewer;
        /// <summary>
        /// Bound to the New Transaction modal; LogTransaction clears it before the API call so the
        /// spinner is not hidden behind the dialog.
        /// </summary>
        bool ShowLogPaymentModal { get; set; }

        /// <summary>
        /// Gates the Calculated Charges block in the new transaction modal; set only after
        /// ReCalcChargesAsync returns and cleared by ResetPaymentModal.
        /// </summary>
        bool ShowCalcCharges { get; set; }

        /// <summary>
        /// Result of TransactionAlreadyTaken; it only drives a warning, and LogTransaction does not
        /// consult it before saving.
        /// </summary>
        bool ShowTransactionAlreadyTaken { get; set; }

        bool ShowFileViewer { get; set; }

        /// <summary>
        /// Remove-transaction dialog state: the flag shows the modal, the notes are the required
        /// reason, and an id of 0 means no transaction is selected.
        /// </summary>
        bool ShowRemoveTransaction { get; set; }
        string RemoveTransactionNotes { get; set; }
        int RemoveTransactionID { get; set; }

        /// <summary>
        /// TermsAndConditions mirrors the consent checkbox; SaveTermsAndConditions calls the API
        /// only while it is true.
        /// </summary>
        bool ShowTermsAndConditionsModal { get; set; }
        bool TermsAndConditions { get; set; }

        /// <summary>
        /// The transaction being edited in the new transaction modal. Reset paths replace it with a
        /// new instance rather than clearing fields, so stale values from an earlier entry cannot
        /// carry over.
        /// </summary>
        MoneyTransaction Payment { get; set; } = new MoneyTransaction();

        /// <summary>
        /// Last result of ReCalcChargesAsync. It starts as an empty instance so the modal can read
        /// its figures before any calculation has run.
        /// </summary>
        ChargesCalculator Charges { get; set; } = new ChargesCalculator();

        /// <summary>
        /// Built once per type: Enumerable.Repeat yields the text block five times and
        /// string.Concat joins them. The result is later inserted as raw markup in the terms modal.
        /// </summary>
        static readonly string TermsAndConditionsText = string.Concat(Enumerable.Repeat(
            "\r\n                    Lorem ipsum dolor sit amet, consectetuer adipiscing elit. Maecenas porttitor congue massa. Fusce posuere, magna sed pulvinar ultricies, purus lectus malesuada libero, sit amet commodo magna eros quis urna." +
            "\r\n                    Nunc viverra imperdiet enim. Fusce est. Vivamus a tellus." +
            "\r\n                    Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Proin pharetra nonummy pede. Mauris et orci." +
            "\r\n                    Aenean nec lorem. In porttitor. Donec laoreet nonummy augue." +
            "\r\n                    Suspendisse dui purus, scelerisque at, vulputate vitae, pretium mattis, nunc. Mauris eget neque at sem venenatis eleifend. Ut nonummy.", 5));


        #endregion

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Opens the new transaction modal preset for one outstanding payment row. It returns
        /// silently when vbID is not among Model.VehicleBookings, which also keeps CalcHireCharges
        /// from failing on its First lookup. Vatincluded keeps the MoneyTransaction default here;
        /// only DisplayLogPaymentModal derives it from the customer's VAT exemption.
        /// </summary>
        private async Task LogOutstandingPayment(int vbID, int transactionForID)
        {

            if (!Model.VehicleBookings.Any(x => x.Id == vbID))
                return;

            Payment = new MoneyTransaction
            {
                BookingId = Model.Booking.Id,
                VehicleBookingId = vbID,
                TransactionsForId = transactionForID,
            };

            // Fills Amount from the recalculated charges and sets the already-taken warning before
            // the modal is shown.
            await CalcHireCharges();

            ShowLogPaymentModal = true;
        }

        /// <summary>
        /// Keyboard route for an outstanding-payment row. KeyboardEventArgs.Code names the physical
        /// key, so only the main Enter key and the space bar trigger it; the numpad Enter reports
        /// "NumpadEnter" and is ignored.
        /// </summary>
        private async Task LogOutstandingPaymentKeyboardInput(KeyboardEventArgs e, int vbID, int transactionForID)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await LogOutstandingPayment(vbID, transactionForID);
        }

        /// <summary>
        /// Starts an empty entry for this booking and hides the charge and duplicate panels that
        /// belonged to the previous entry.
        /// </summary>
        private void ResetPaymentModal()
        {
            Payment = new MoneyTransaction
            {
                BookingId = Model.Booking.Id
            };

            ShowCalcCharges = false;
            ShowTransactionAlreadyTaken = false;
        }

        /// <summary>
        /// Opens the modal for a free-form transaction. The reset must run first, since it replaces
        /// Payment and would discard the VAT default set next. Example: a VAT-exempt customer gives
        /// Vatincluded = false; any other customer gives true.
        /// </summary>
        private void DisplayLogPaymentModal()
        {
            ResetPaymentModal();
            Payment.Vatincluded = !Model.Booking.Customer.Vatexempt;
            ShowLogPaymentModal = true;
        }

        /// <summary>
        /// Only hides the dialog. Payment keeps its values until the next open resets or replaces
        /// it.
        /// </summary>
        private void CloseLogPaymentModal()
        {
            ShowLogPaymentModal = false;
        }

        /// <summary>
        /// Recalculates charges for the selected hire and fills the amount for the selected
        /// transaction type. It returns before the spinner appears when no hire is chosen (null or
        /// 0). A hire id missing from Model.VehicleBookings, a null EndDate or an API failure all
        /// throw inside the try; the error is logged and a message shown, and finally closes the
        /// spinner on both the success return and the failure path.
        /// </summary>
        private async Task CalcHireCharges()
        {
            if (!Payment.VehicleBookingId.HasValue || Payment.VehicleBookingId == 0)
                return;

            DisplayLoadingSpinner();

            try
            {

                var vb = Model.VehicleBookings.First(x => x.Id == Payment.VehicleBookingId);

                Charges = await API.BookingManagement.ReCalcChargesAsync(vb.VehicleId, vb.StartDate, vb.EndDate.Value);

                // Keeps the modal open after the async call, which matters when the call came from
                // LogOutstandingPayment before it set the flag.
                ShowLogPaymentModal = true;

                // Depending on what the transaction is for, the charge amount will be between three options.
                // So Hire, Deposit or Holding Deposit. So add the correct amount in, preferably VAT values.
                switch ((TransactionFor)Payment.TransactionsForId)
                {
                    // Example: TransactionsForId set to RefundHireCharges takes
                    // Charges.HireCharges, converted to double because Payment.Amount is a double.
                    // Types not listed leave Amount as it was.
                    case TransactionFor.HireCharges:
                    case TransactionFor.RefundHireCharges:
                        Payment.Amount = (double)Charges.HireCharges;
                        break;
                    case TransactionFor.FullDeposit:
                    case TransactionFor.RefundDeposit:
                        Payment.Amount = (double)Charges.FullDeposit;
                        break;
                    case TransactionFor.HoldingDeposit:
                    case TransactionFor.RefundHoldingDeposit:
                        Payment.Amount = (double)Charges.HoldingDeposit;
                        break;
                }

                // Shown only on success, so a failed recalculation never displays figures from the
                // previous Charges.
                ShowCalcCharges = true;

                // Rechecked after every recalculation, because both the hire and the type can
                // change while the modal is open.
                TransactionAlreadyTaken();

                return;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ShowErrorMessage();
            }
            finally
            {
                CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Collects every validation failure before returning, so the user sees all problems at
        /// once, joined with &lt;br&gt; line breaks. A negative amount passes; only zero is
        /// rejected. A reason is required only when the amount is marked as amended.
        /// </summary>
        private async Task LogTransaction()
        {
            List<string> requiredFields = new List<string>();

            if (Payment.TransactionsForId == 0)
            {
                requiredFields.Add("Please state what the transaction is for");
            }
            if (Payment.Amount == 0)
            {
                requiredFields.Add("Amount must not be zero");
            }
            if (string.IsNullOrEmpty(Payment.TransactionId))
            {
                requiredFields.Add("Please provide the Sage Transaction ID");
            }
            if (string.IsNullOrEmpty(Payment.TransactionDescription))
            {
                requiredFields.Add("Please provide the Sage Transaction Description");
            }
            if (Payment.IsReduced == true && string.IsNullOrEmpty(Payment.ReducedNotes))
            {
                requiredFields.Add("Please provide the reason why the transaction amount has been reduced");
            }

            if (requiredFields.Any())
            {
                ShowErrorMessage(string.Join("<br>", requiredFields));
                return;
            }

            bool success = false;

            // The modal is hidden before the request and is not reopened on failure. Payment keeps
            // the entered values until the next reset.
            ShowLogPaymentModal = false;
            DisplayLoadingSpinner();

            try
            {
                success = await API.BookingManagement.LogMoneyTransactionAsync(Payment);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // The reloads run in finally, outside the catch above, so an exception from them
                // leaves this method instead of showing the error message.
                if (success)
                {
                    // Reloads the payments model, then replaces Model.MoneyTransactions with a
                    // fresh fetch for the booking, which feeds both transaction tables and the
                    // duplicate check.
                    await Model.LoadPayments(false);

                    Model.MoneyTransactions = await API.BookingManagement.GetMoneyTransactionsAsync(Model.Booking.Id);

                    // The spinner is closed before DisplaySaved is awaited, so the saved notice is
                    // not shown under the spinner.
                    CloseLoadingSpinner();
                    await DisplaySaved();
                }
                else
                {
                    CloseLoadingSpinner();
                    ShowErrorMessage();
                }
            }
        }

        /// <summary>
        /// Flags whether a transaction already exists for the chosen hire and type. Any missing
        /// part of that pair (no hire, hire 0, or type 0) clears the flag instead of matching.
        /// </summary>
        private void TransactionAlreadyTaken()
        {
            if (!Payment.VehicleBookingId.HasValue)
            {
                ShowTransactionAlreadyTaken = false;
                return;
            }

            if (Payment.VehicleBookingId == 0)
            {
                ShowTransactionAlreadyTaken = false;
                return;
            }

            if (Payment.TransactionsForId == 0)
            {
                ShowTransactionAlreadyTaken = false;
                return;
            }

            // Example: hire 12 with type HireCharges matches any entry in Model.MoneyTransactions
            // with that same pair. The query does not filter on Removed, so removed entries count
            // as well.
            ShowTransactionAlreadyTaken = Model.MoneyTransactions.Any(x => x.VehicleBookingId == Payment.VehicleBookingId && x.TransactionsForId == Payment.TransactionsForId);
        }

        /// <summary>
        /// Asks the server to send the client invoice for one transaction. Model.MoneyTransactions
        /// is not reloaded here, so the row keeps its request icon until the list is next loaded.
        /// Exceptions are logged and shown as the generic error.
        /// </summary>
        private async Task RequestInvoice(int transactionID)
        {
            DisplayLoadingSpinner();

            bool success = false;

            try
            {
                success = await API.BookingManagement.SendClientInvoiceAsync(transactionID);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // Closed before either outcome is reported, so the message boxes are not covered
                // by the spinner.
                CloseLoadingSpinner();

                if (success)
                {
                    await DisplaySaved();
                    ShowMessageBox("A task will appear shortly for the invoice document");
                }
                else
                {
                    ShowErrorMessage();
                }
            }
        }


        /// <summary>
        /// Keyboard route to RequestInvoice, using the same Enter/Space rule as the other row
        /// handlers.
        /// </summary>
        private async Task RequestInvoiceKeyboardInput(KeyboardEventArgs e, int transactionID)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await RequestInvoice(transactionID);
        }

        /// <summary>
        /// Shows the invoice for a transaction in the file viewer modal. It prefers the
        /// InvoiceFileId already held in Model.MoneyTransactions and asks the API only when that is
        /// null. A transaction id not in the list makes First throw, which ends in the catch.
        /// finally closes the spinner on every path, including both early returns.
        /// </summary>
        private async Task ViewInvoice(int transactionID)
        {
            DisplayLoadingSpinner();

            try
            {
                var fileID = Model.MoneyTransactions.First(x => x.Id == transactionID).InvoiceFileId;

                if (!fileID.HasValue)
                    fileID = await API.BookingManagement.GetTransactionFileIDAsync(transactionID);

                // Still null after the API call means the file does not exist yet, so the user is
                // told to retry rather than being shown an error.
                if (!fileID.HasValue)
                {
                    ShowMessageBox("The invoice is still generating, please check in a short while.");
                    return;
                }

                // The file is loaded before the modal is shown, so the viewer has its content when
                // it appears.
                await _fileViewer.LoadFile(fileID.Value);

                ShowFileViewer = true;
                return;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ShowErrorMessage();
            }
            finally
            {
                CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Keyboard route to ViewInvoice for completed-transaction rows.
        /// </summary>
        private async Task ViewInvoiceKeyboardInput(KeyboardEventArgs e, int transactionID)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await ViewInvoice(transactionID);
        }

        private void OpenTermsAndConditionsModal()
        {
            ShowTermsAndConditionsModal = true;
        }


        /// <summary>
        /// Asks the API for the booking's rental agreement. A failure is only logged; no message is
        /// shown, and only success triggers the saved notice.
        /// </summary>
        private async Task GenerateRentalAgreement()
        {
            DisplayLoadingSpinner();

            bool success = false;

            try
            {
                success = await API.BookingManagement.RequestRentalAgreement(Model.Booking.Id);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
            }
            finally
            {
                CloseLoadingSpinner();

                if (success)
                {
                    await DisplaySaved();
                }
            }

        }

        private void CancelTermsAndConditions()
        {
            ShowTermsAndConditionsModal = false;
        }

        /// <summary>
        /// Records the customer's consent. Nothing is sent while the checkbox is unticked; the Save
        /// button is also disabled in that state. On success the local Booking flag is set without
        /// a reload, and the modal closes only after the saved notice. If the checkbox is unticked,
        /// the method just closes the spinner and leaves the modal open.
        /// </summary>
        private async Task SaveTermsAndConditions()
        {
            DisplayLoadingSpinner();

            bool success = false;

            try
            {
                if (TermsAndConditions)
                {
                    await API.BookingManagement.AcceptTermsAndConditions(Model.Booking.Id);
                    Model.Booking.AcceptedTermsAndConditions = true;
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ShowErrorMessage();
            }
            finally
            {
                CloseLoadingSpinner();

                if (success)
                {
                    await DisplaySaved();

                    ShowTermsAndConditionsModal = false;
                }
            }
        }

        /// <summary>
        /// Clears the reason and selection; id 0 stands for no transaction chosen.
        /// </summary>
        private void ResetRemoveTransaction()
        {
            RemoveTransactionNotes = null;
            RemoveTransactionID = 0;
        }

        /// <summary>
        /// The reset runs before the id is stored, so a reason typed for an earlier row is not
        /// reused.
        /// </summary>
        private void DisplayRemoveTransaction(int id)
        {
            ResetRemoveTransaction();
            RemoveTransactionID = id;
            ShowRemoveTransaction = true;
        }

        private void CloseRemoveTransaction()
        {
            ShowRemoveTransaction = false;
            ResetRemoveTransaction();
        }

        /// <summary>
        /// Removes the selected transaction with its reason. Empty notes stop it before any
        /// request. On success the payments are reloaded and the selection cleared. On failure the
        /// id and notes are kept, although the modal stays hidden and DisplayRemoveTransaction
        /// clears them on the next open.
        /// </summary>
        private async Task RemoveTransaction()
        {
            if (string.IsNullOrEmpty(RemoveTransactionNotes))
            {
                ShowErrorMessage("Please provide the reason why the transaction is being removed");
                return;
            }

            bool success = false;

            DisplayLoadingSpinner();
            ShowRemoveTransaction = false;

            try
            {
                success = await API.BookingManagement.RemovePaymentAsync(RemoveTransactionID, RemoveTransactionNotes);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                CloseLoadingSpinner();

                if (success)
                {
                    // Reloads the payments model so the entry moves from the completed table to
                    // the removed table on the next render.
                    await Model.LoadPayments(true);

                    ResetRemoveTransaction();

                    await DisplaySaved();
                }
                else
                {
                    ShowErrorMessage();
                }
            }
        }


        #endregion

        #region Protected

        /// <summary>
        /// Builds the component markup by hand. Sequence numbers are fixed per code position, and
        /// Blazor's diffing relies on them being the same on every render, so rows inside loops
        /// reuse the same numbers and new frames need numbers of their own. The main wrapper holds
        /// the three tables; the modals follow it as siblings.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "paymentsWrapper baseGrid");
            // Display hides the wrapper with CSS instead of leaving it out of the tree, so the
            // tables keep their state while hidden.
            builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
            builder.AddMarkupContent(4, "<h1>Payments</h1>\r\n    <hr>");

            // The notes are added with AddContent, so they are HTML-encoded rather than inserted
            // as markup.
            if (Model.Booking.ApplySpecialRates)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "style", "display: flex;");
                builder.AddMarkupContent(8, "<span class=\"fas fa-exclamation-circle\" style=\"color: deeppink;\">&nbsp;&nbsp;</span>\r\n            ");
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "handlerAlertTwo");
                builder.AddContent(12, "Special rates apply to this customer:  " + Model.Booking.SpecialRatesAppliedNotes);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "baseFlex");
            builder.AddMarkupContent(16, "<span class=\"fas fa-exclamation-circle\" style=\"color: deeppink\">&nbsp;&nbsp</span>");
            // Only two states are shown: exempt, or "Not set" for every non-exempt customer.
            if (Model.Booking.Customer.Vatexempt)
                builder.AddMarkupContent(17, "<span class=\"handlerAlertTwo\">VAT Status: Client is VAT excempt</span>");
            else
                builder.AddMarkupContent(18, "<span class=\"handlerAlertTwo\">VAT Status: Not set</span>");
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n\r\n    ");

            builder.AddMarkupContent(20, "<h2 class=\"sectionHeader\"><b>Outsanding Payments</b></h2>");
            // The header is always written; the table appears only when there is at least one
            // outstanding payment, otherwise a plain label.
            if (Model.OutstandingPayments.Any())
            {
                builder.OpenElement(21, "table");
                builder.AddAttribute(22, "class", "table");
                builder.AddMarkupContent(24, "<caption></caption>\r\n            ");
                builder.AddMarkupContent(25, "<thead><tr><th scope=\"col\">For</th>\r\n                    <th scope=\"col\">Booking Info..</th>\r\n                    <th scope=\"col\">Total</th>\r\n                    <th scope=\"col\">Total exc. VAT</th>\r\n                    <th scope=\"col\">VAT</th>\r\n                    <th scope=\"col\"></th></tr></thead>\r\n            ");
                builder.OpenElement(26, "tbody");

                foreach (var model in Model.OutstandingPayments)
                {
                    builder.OpenElement(28, "tr");
                    builder.AddAttribute(29, "tabindex", "0");
                    // Each lambda captures its own foreach variable, so each row's handler gets
                    // that row's hire id and type.
                    builder.AddAttribute(30, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => LogOutstandingPaymentKeyboardInput(e, model.VehicleBooking.Id, (int)model.TransactionFor)));

                    // Only HireCharges and FullDeposit rows produce data cells; a row of any other
                    // type has only the action cell.
                    switch (model.TransactionFor)
                    {
                        case TransactionFor.HireCharges:
                            builder.AddMarkupContent(32, "<td>Hire Charges</td>\r\n                                ");
                            builder.OpenElement(33, "td");
                            // Requires the hire's EndDate to have a value; a null EndDate throws
                            // while rendering.
                            builder.AddContent(35, $"{model.VehicleBooking.Vehicle.Vrn} - {Ext.ToDateTimeString(model.VehicleBooking.StartDate)} to {Ext.ToDateTimeString(model.VehicleBooking.EndDate.Value)}");
                            builder.CloseElement();
                            builder.AddMarkupContent(36, "\r\n                                ");
                            builder.OpenElement(37, "td");
                            builder.AddContent(39, $"£{model.Total}");
                            builder.CloseElement();
                            builder.AddMarkupContent(40, "\r\n                                ");
                            builder.OpenElement(41, "td");
                            builder.AddContent(43, $"£{model.TotalExcVAT}");
                            builder.CloseElement();
                            builder.AddMarkupContent(44, "\r\n                                ");
                            builder.OpenElement(45, "td");
                            builder.AddContent(47, $"£{model.VAT}");
                            builder.CloseElement();
                            break;
                        case TransactionFor.FullDeposit:
                            builder.AddMarkupContent(48, "<td>Full Deposit</td>\r\n                                ");
                            // Deposits have no booking info, net total or VAT split here, so those
                            // columns show a dash.
                            builder.AddMarkupContent(49, "<td><span class=\"fal fa-minus\"></span></td>\r\n                                ");
                            builder.OpenElement(50, "td");
                            builder.AddContent(52, $"£{model.Total}");
                            builder.CloseElement();
                            builder.AddMarkupContent(53, "\r\n                                ");
                            builder.AddMarkupContent(54, "<td><span class=\"fal fa-minus\"></span></td>\r\n                                ");
                            builder.AddMarkupContent(55, "<td><span class=\"fal fa-minus\"></span></td>");
                            break;
                    }

                    builder.OpenElement(56, "td");
                    builder.OpenElement(58, "span");
                    builder.AddAttribute(59, "class", "fal fa-credit-card faLink paymentCard");
                    builder.AddAttribute(60, "title", "Log Transaction");
                    // The card icon gives mouse users the same action as the row's Enter/Space
                    // handler.
                    builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LogOutstandingPayment(model.VehicleBooking.Id, (int)model.TransactionFor)));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(63, "<label>There are no outstanding payments</label>");
            }

            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "class", "btn btn-outline-success");
            builder.AddAttribute(66, "type", "button");
            builder.AddAttribute(67, "role", "button");
            builder.AddAttribute(68, "aria-label", "Select to log a new transaction");
            // Opens a free-form entry with no hire or type preset.
            builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayLogPaymentModal));
            builder.AddAttribute(70, "style", "width: max-content;");
            builder.AddAttribute(71, "tabindex", "0");
            builder.AddMarkupContent(73, "\r\n        Log Transaction\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(74, "\r\n    <hr>\r\n    ");

            builder.AddMarkupContent(75, "<h2 class=\"sectionHeader\"><b>Completed Transactions</b></h2>");
            // Completed lists only entries not marked Removed; the removed ones go to the third
            // table.
            if (Model.MoneyTransactions.Any(x => !x.Removed))
            {
                builder.OpenElement(76, "table");
                builder.AddAttribute(77, "class", "table");
                builder.AddMarkupContent(79, "<caption></caption>\r\n            ");
                builder.AddMarkupContent(80, "<thead><tr><th scope=\"col\">Type</th>\r\n                    <th scope=\"col\">Amount</th>\r\n                    <th scope=\"col\">Sage ID</th>\r\n                    <th scope=\"col\">Sage Desc.</th>\r\n                    <th scope=\"col\">Taken By</th>\r\n                    <th scope=\"col\">Taken On</th>\r\n                    <th scope=\"col\">VAT Inc.</th>\r\n                    <th scope=\"col\">Reduced</th>\r\n                    <th scope=\"col\">Invoice Sent</th>\r\n                    <th scope=\"col\"></th></tr></thead>\r\n            ");
                builder.OpenElement(81, "tbody");

                foreach (var m in Model.MoneyTransactions.Where(x => !x.Removed))
                {
                    builder.OpenElement(83, "tr");
                    builder.AddAttribute(84, "tabindex", "0");
                    // Keyboard activation views the invoice once one has been requested and
                    // requests one otherwise, matching the icon shown in the invoice column; a
                    // full-deposit row, which shows no invoice action, does neither.
                    builder.AddAttribute(85, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => m.TransactionsForId == (int)TransactionFor.FullDeposit ? Task.CompletedTask : m.InvoiceRequested ? ViewInvoiceKeyboardInput(e, m.Id) : RequestInvoiceKeyboardInput(e, m.Id)));

                    builder.OpenElement(87, "td");
                    // Entries tied to a hire show the hire's VRN and dates, and rely on the
                    // VehicleBooking navigation and its EndDate being loaded; others show only the
                    // type's display value.
                    if (m.VehicleBookingId.HasValue)
                        builder.AddContent(89, $"{m.TransactionsFor.DisplayValue} - {m.VehicleBooking.Vehicle.Vrn} {m.VehicleBooking.StartDate.ToShortDateString()} to {m.VehicleBooking.EndDate.Value.ToShortDateString()}");
                    else
                        builder.AddContent(90, m.TransactionsFor.DisplayValue);
                    builder.CloseElement();
                    builder.AddMarkupContent(91, "\r\n                        ");

                    builder.OpenElement(92, "td");
                    builder.AddContent(94, $"£{m.Amount}");
                    builder.CloseElement();
                    builder.AddMarkupContent(95, "\r\n                        ");

                    builder.OpenElement(96, "td");
                    builder.AddContent(98, m.TransactionId);
                    builder.CloseElement();
                    builder.AddMarkupContent(99, "\r\n                        ");

                    builder.OpenElement(100, "td");
                    builder.AddContent(102, m.TransactionDescription);
                    builder.CloseElement();

                    // TakenBy may be null, which shows a dash instead of the initials circle.
                    if (m.TakenBy != null)
                    {
                        builder.OpenElement(103, "td");
                        builder.OpenComponent<ZENBENORInitialCircle>(105);
                        builder.AddAttribute(106, "FullText", m.TakenBy.DisplayName);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(107, "<td><span class=\"fal fa-minus\"></span></td>");
                    }

                    builder.OpenElement(108, "td");
                    builder.AddContent(110, m.TakenStamp.ToShortDateString() + " " + m.TakenStamp.ToShortTimeString());
                    builder.CloseElement();
                    builder.AddMarkupContent(111, "\r\n                        ");

                    builder.OpenElement(112, "td");
                    if (m.Vatincluded)
                        builder.AddMarkupContent(114, "<span class=\"fal fa-check faGreen positiveNegativeIcons\"></span>");
                    else
                        builder.AddMarkupContent(115, "<span class=\"fal fa-times faRed positiveNegativeIcons\"></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(116, "\r\n                        ");

                    builder.OpenElement(117, "td");
                    // A reduced amount shows its reason text in place of a tick.
                    if (m.IsReduced)
                        builder.AddContent(119, m.ReducedNotes);
                    else
                        builder.AddMarkupContent(120, "<span class=\"fal fa-times faRed positiveNegativeIcons\"></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(121, "\r\n                        ");

                    builder.OpenElement(122, "td");
                    // Three cases: full deposits get no invoice action; a requested invoice shows
                    // a tick that opens the viewer; otherwise an icon requests one.
                    if (m.TransactionsForId == (int)TransactionFor.FullDeposit)
                    {
                        builder.AddMarkupContent(124, "<span class=\"fal fa-minus\"></span>");
                    }
                    else if (m.InvoiceRequested)
                    {
                        builder.OpenElement(125, "span");
                        builder.AddAttribute(126, "class", "fal fa-check faGreen positiveNegativeIcons faLink");
                        // Assumes InvoiceRequestedStamp has a value whenever InvoiceRequested is
                        // true; a null stamp throws here.
                        builder.AddAttribute(127, "title", "Sent on " + Ext.ToDateTimeString(m.InvoiceRequestedStamp.Value) + ". Select to view.");
                        builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewInvoice(m.Id)));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(130, "span");
                        builder.AddAttribute(131, "class", "fal fa-file-plus faLink paymentCard");
                        builder.AddAttribute(132, "title", "Request Invoice");
                        builder.AddAttribute(133, "style", "cursor: pointer");
                        builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RequestInvoice(m.Id)));
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(136, "\r\n                        ");

                    builder.OpenElement(137, "td");
                    builder.OpenElement(139, "span");
                    builder.AddAttribute(140, "class", "fal fa-trash-alt faLink faRed removeIcon");
                    builder.AddAttribute(141, "title", "Remove Transaction");
                    // Opens the reason dialog; nothing is removed until RemoveTransaction runs.
                    builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayRemoveTransaction(m.Id)));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(144, "No transactions exist for this booking\r\n");
            }

            builder.AddMarkupContent(145, "<h2 class=\"sectionHeader\"><b>Removed Transactions</b></h2>");
            if (Model.MoneyTransactions.Any(x => x.Removed))
            {
                builder.OpenElement(146, "table");
                builder.AddAttribute(147, "class", "table");
                builder.AddMarkupContent(149, "<thead><tr><th>Type</th>\r\n                    <th>Amount</th>\r\n                    <th>Remove On</th>\r\n                    <th>Removed By</th>\r\n                    <th>Reason</th></tr></thead>\r\n            ");
                builder.OpenElement(150, "tbody");

                // Removed rows rely on RemovedStamp and RemovedBy being set; either being null
                // throws while rendering.
                foreach (var t in Model.MoneyTransactions.Where(x => x.Removed))
                {
                    builder.OpenElement(152, "tr");

                    builder.OpenElement(154, "td");
                    if (t.VehicleBookingId.HasValue)
                        builder.AddContent(156, $"{t.TransactionsFor.DisplayValue} - {t.VehicleBooking.Vehicle.Vrn} {t.VehicleBooking.StartDate.ToShortDateString()} to {t.VehicleBooking.EndDate.Value.ToShortDateString()}");
                    else
                        builder.AddContent(157, t.TransactionsFor.DisplayValue);
                    builder.CloseElement();
                    builder.AddMarkupContent(158, "\r\n                        ");

                    builder.OpenElement(159, "td");
                    builder.AddContent(161, $"£{t.Amount}");
                    builder.CloseElement();
                    builder.AddMarkupContent(162, "\r\n                        ");

                    builder.OpenElement(163, "td");
                    builder.AddContent(165, t.RemovedStamp.Value.ToShortDateString() + " " + t.RemovedStamp.Value.ToShortTimeString());
                    builder.CloseElement();
                    builder.AddMarkupContent(166, "\r\n                        ");

                    builder.OpenElement(167, "td");
                    builder.OpenComponent<ZENBENORInitialCircle>(169);
                    builder.AddAttribute(170, "FullText", t.RemovedBy.DisplayName);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(171, "\r\n                        ");

                    builder.OpenElement(172, "td");
                    builder.AddContent(174, t.RemovedComments);
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(175, "No remove transactions exist for this booking\r\n");
            }

            // Closes the main wrapper, so the modals after it are not hidden by the wrapper's
            // display style.
            builder.CloseElement();
            builder.AddMarkupContent(176, "\r\n\r\n");

            // New transaction
            builder.OpenComponent<ZENBENORModal>(177);
            builder.AddAttribute(178, "ShowCloseButton", false);
            builder.AddAttribute(179, "HeaderText", "New Transaction");
            builder.AddAttribute(180, "ShowModal", ShowLogPaymentModal);
            // Two-way binding, so a modal that closes itself writes false back into
            // ShowLogPaymentModal.
            builder.AddAttribute(181, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowLogPaymentModal = value));
            builder.AddAttribute(182, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(183, "div");
                content.AddAttribute(184, "class", "baseGrid logTransaction");
                content.OpenElement(186, "div");
                content.AddAttribute(187, "class", "baseGrid addTransactionWrapper");
                content.AddMarkupContent(189, "<label>What is this transaction for?</label>\r\n                ");
                content.OpenComponent<ZENBENORDropdown>(190);
                content.AddAttribute(191, "Options", Model.TransactionFors);
                content.AddAttribute(192, "AriaLabel", "List of transaction types");
                // Recalculates on every type change. CalcHireCharges reads
                // Payment.TransactionsForId, so this relies on the dropdown raising
                // NonNullableValueChanged before SelectionChanged; with no hire chosen yet the
                // call returns at once.
                content.AddAttribute(193, "SelectionChanged", EventCallback.Factory.Create(this, CalcHireCharges));
                content.AddAttribute(194, "NonNullableValue", Payment.TransactionsForId);
                content.AddAttribute(195, "NonNullableValueChanged", EventCallback.Factory.Create<int>(this, value => Payment.TransactionsForId = value));
                content.CloseComponent();

                if (Payment.TransactionsForId != (int)TransactionFor.HoldingDeposit || Payment.TransactionsForId != (int)TransactionFor.RefundHoldingDeposit)
                {
                    // Hire selector with the same recalculation callback, followed by the
                    // duplicate warning and the charge figures, which appear only after a
                    // successful calculation.
                    content.AddMarkupContent(196, "<label>Which hire is this transaction for?</label>\r\n                    ");
                    content.OpenComponent<ZENBENORDropdown>(197);
                    content.AddAttribute(198, "Options", Model.TransactionBookings);
                    content.AddAttribute(199, "AriaLabel", "List of hires for the transaction");
                    content.AddAttribute(200, "SelectionChanged", EventCallback.Factory.Create(this, CalcHireCharges));
                    content.AddAttribute(201, "Value", Payment.VehicleBookingId);
                    content.AddAttribute(202, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Payment.VehicleBookingId = value));
                    content.CloseComponent();

                    if (ShowTransactionAlreadyTaken)
                    {
                        content.AddMarkupContent(203, "<hr style=\"grid-column: span 2;\">\r\n                        ");
                        content.AddMarkupContent(204, "<div class=\"baseFlex transactionAlreadyTaken\"><span class=\"far fa-exclamation-triangle\" style=\"margin-right: 1vw;\"></span>\r\n                            This transaction has already been taken\r\n                        </div>");
                    }

                    if (ShowCalcCharges)
                    {
                        content.AddMarkupContent(205, "<hr style=\"grid-column: span 2;\">\r\n                        ");
                        content.AddMarkupContent(206, "<label>Calculated Charges</label>\r\n                        ");
                        content.OpenElement(207, "label");
                        content.AddContent(209, "Hires Days: ");
                        content.AddContent(210, Charges.HireDays);
                        content.CloseElement();

                        // Hire and refund-of-hire types show hire figures; every other type takes
                        // the else branch and shows the full deposit figures.
                        if (Payment.TransactionsForId == (int)TransactionFor.HireCharges || Payment.TransactionsForId == (int)TransactionFor.RefundHireCharges)
                        {
                            content.OpenElement(211, "label");
                            content.AddMarkupContent(213, "Hire Charges: £");
                            content.AddContent(214, Charges.HireCharges);
                            content.CloseElement();
                            content.AddMarkupContent(215, "\r\n                            ");
                            content.OpenElement(216, "label");
                            content.AddMarkupContent(218, "Hire Charges (exc. VAT): £");
                            content.AddContent(219, Charges.HireChargesExcVAT);
                            content.CloseElement();
                        }
                        else
                        {
                            content.OpenElement(220, "label");
                            content.AddMarkupContent(222, "Deposit: £");
                            content.AddContent(223, Charges.FullDeposit);
                            content.CloseElement();
                            content.AddMarkupContent(224, "\r\n                            ");
                            content.OpenElement(225, "label");
                            content.AddMarkupContent(227, "Deposit (exc. VAT): £");
                            content.AddContent(228, Charges.FullDepositExcVAT);
                            content.CloseElement();
                        }
                    }

                    content.AddMarkupContent(229, "<hr style=\"grid-column: span 2;\">");
                }

                // Example: HireCharges or FullDeposit gives "Amount Charging"; any other value,
                // including 0 before a type is chosen, gives "Amount Refunding".
                if (Payment.TransactionsForId == (int)TransactionFor.HireCharges || Payment.TransactionsForId == (int)TransactionFor.FullDeposit)
                    content.AddMarkupContent(230, "<label>Amount Charging</label>");
                else
                    content.AddMarkupContent(231, "<label>Amount Refunding</label>");

                content.OpenElement(232, "div");
                content.AddAttribute(233, "class", "input-group mb-3");
                content.AddMarkupContent(235, "<span class=\"input-group-text\"><span class=\"fal fa-pound-sign\"></span></span>\r\n                    ");
                content.OpenComponent<ZENBENORTextInput>(236);
                content.AddAttribute(237, "InputType", ZENBENORTextInput.InputStyle.Double);
                content.AddAttribute(238, "AriaLabel", "Amount to log");
                content.AddAttribute(239, "DoubleValue", Payment.Amount);
                // Typed double binding that writes straight into Payment.Amount, which
                // CalcHireCharges may overwrite on the next recalculation.
                content.AddAttribute(240, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, value => Payment.Amount = value));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(241, "\r\n\r\n                ");

                content.AddMarkupContent(242, "<label>Sage Transaction ID</label>\r\n                ");
                content.OpenComponent<ZENBENORTextInput>(243);
                content.AddAttribute(244, "AriaLabel", "Sage pay transaction ID");
                content.AddAttribute(245, "Value", Payment.TransactionId);
                content.AddAttribute(246, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Payment.TransactionId = value));
                content.CloseComponent();
                content.AddMarkupContent(247, "\r\n\r\n                ");

                content.AddMarkupContent(248, "<label>Sage payment description</label>\r\n                ");
                content.OpenComponent<ZENBENORTextInput>(249);
                content.AddAttribute(250, "AriaLabel", "Sage pay payment description");
                content.AddAttribute(251, "Value", Payment.TransactionDescription);
                content.AddAttribute(252, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Payment.TransactionDescription = value));
                content.CloseComponent();

                // The VAT and amended-rate questions appear only for the two charging types; for
                // other types Vatincluded and IsReduced keep whatever values Payment already holds
                // and are sent with them.
                if (Payment.TransactionsForId == (int)TransactionFor.HireCharges || Payment.TransactionsForId == (int)TransactionFor.FullDeposit)
                {
                    content.AddMarkupContent(253, "<label>VAT Included?</label>\r\n                    ");
                    content.OpenComponent<ZENBENORYesNoRadio>(254);
                    content.AddAttribute(255, "AriaLabel", "VAT included in this Transaction?");
                    content.AddAttribute(256, "NonNullableValue", Payment.Vatincluded);
                    content.AddAttribute(257, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Payment.Vatincluded = value));
                    content.CloseComponent();

                    content.AddMarkupContent(258, "<label>Is this an amended rate?</label>\r\n                    ");
                    content.OpenComponent<ZENBENORYesNoRadio>(259);
                    content.AddAttribute(260, "AriaLabel", "Is this an amended rate?");
                    content.AddAttribute(261, "NonNullableValue", Payment.IsReduced);
                    content.AddAttribute(262, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Payment.IsReduced = value));
                    content.CloseComponent();

                    // The reason box appears only for an amended rate, matching the rule in
                    // LogTransaction that needs ReducedNotes whenever IsReduced is true.
                    if (Payment.IsReduced)
                    {
                        content.AddMarkupContent(263, "<label style=\"grid-column: span 2;\">Reason why this is an amended rate:</label>\r\n                        ");
                        content.OpenElement(264, "div");
                        content.AddAttribute(265, "style", "grid-column: span 2;");
                        content.OpenComponent<ZENBENORTextInput>(267);
                        content.AddAttribute(268, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                        content.AddAttribute(269, "AriaLabel", "Reason why this is an amended rate:");
                        content.AddAttribute(270, "Lines", 4);
                        content.AddAttribute(271, "Value", Payment.ReducedNotes);
                        content.AddAttribute(272, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Payment.ReducedNotes = value));
                        content.CloseComponent();
                        content.CloseElement();
                    }
                }

                content.CloseElement();
                content.CloseElement();
            }));
            builder.AddAttribute(273, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(274, "div");
                footer.AddAttribute(275, "class", "baseGrid footerButtons");
                footer.OpenElement(277, "button");
                footer.AddAttribute(278, "class", "btn btn-outline-secondary");
                footer.AddAttribute(279, "type", "button");
                footer.AddAttribute(280, "role", "button");
                footer.AddAttribute(281, "aria-label", "Select to cancel log new transaction");
                footer.AddAttribute(282, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseLogPaymentModal));
                footer.AddMarkupContent(284, "\r\n                Cancel\r\n            ");
                footer.CloseElement();
                footer.AddMarkupContent(285, "\r\n\r\n            ");
                footer.OpenElement(286, "button");
                footer.AddAttribute(287, "class", "btn btn-success ZENBENORCtaButton");
                footer.AddAttribute(288, "type", "button");
                footer.AddAttribute(289, "role", "button");
                footer.AddAttribute(290, "aria-label", "Select to save new transaction log");
                // Save runs validation first; failing it leaves the modal open with the error
                // list.
                footer.AddAttribute(291, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LogTransaction));
                footer.AddMarkupContent(293, "\r\n                Save\r\n            ");
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(294, "\r\n\r\n");

            // Invoice viewer
            builder.OpenComponent<ZENBENORModal>(295);
            builder.AddAttribute(296, "HeaderText", "Invoice Request");
            builder.AddAttribute(297, "ShowModal", ShowFileViewer);
            builder.AddAttribute(298, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowFileViewer = value));
            builder.AddAttribute(299, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(300, "div");
                content.AddAttribute(301, "class", "invoiceViewWrapper");
                content.OpenComponent<ZENBENORFileViewer>(303);
                // Stores the rendered viewer instance in _fileViewer so ViewInvoice can call
                // LoadFile on it.
                content.AddComponentReferenceCapture(304, value => _fileViewer = (ZENBENORFileViewer)value);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(305, "\r\n\r\n");

            // Remove transaction
            builder.OpenComponent<ZENBENORModal>(306);
            builder.AddAttribute(307, "HeaderText", "Remove Transaction");
            builder.AddAttribute(308, "ShowCloseButton", false);
            builder.AddAttribute(309, "ShowModal", ShowRemoveTransaction);
            builder.AddAttribute(310, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowRemoveTransaction = value));
            builder.AddAttribute(311, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(312, "div");
                content.AddAttribute(313, "class", "baseGrid");
                content.AddMarkupContent(315, "<label>Please provide the reason why the transaction is being removed</label>\r\n            ");
                content.OpenComponent<ZENBENORTextInput>(316);
                content.AddAttribute(317, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                // The reason is bound to RemoveTransactionNotes and read by RemoveTransaction when
                // the danger button is pressed.
                content.AddAttribute(318, "AriaLabel", "Reason why the transaction is being remove");
                content.AddAttribute(319, "Value", RemoveTransactionNotes);
                content.AddAttribute(320, "ValueChanged", EventCallback.Factory.Create<string>(this, value => RemoveTransactionNotes = value));
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.AddAttribute(321, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(322, "div");
                footer.AddAttribute(323, "class", "baseGrid footerButtons");
                footer.OpenElement(325, "button");
                footer.AddAttribute(326, "class", "btn btn-outline-secondary");
                footer.AddAttribute(327, "aria-label", "Select to close remove transaction modal");
                // Close hides the dialog and clears both the reason and the selected id.
                footer.AddAttribute(328, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRemoveTransaction));
                footer.AddContent(330, "Close");
                footer.CloseElement();
                footer.AddMarkupContent(331, "\r\n            ");
                footer.OpenElement(332, "button");
                footer.AddAttribute(333, "class", "btn btn-danger");
                footer.AddAttribute(334, "aria-label", "Select to remove transaction");
                footer.AddAttribute(335, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveTransaction));
                footer.AddContent(337, "Remove Transaction");
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(338, "\r\n\r\n");

            // Rental terms and conditions
            builder.OpenComponent<ZENBENORModal>(339);
            builder.AddAttribute(340, "ShowCloseButton", false);
            builder.AddAttribute(341, "HeaderText", "Rental Terms and Conditions");
            builder.AddAttribute(342, "ShowModal", ShowTermsAndConditionsModal);
            builder.AddAttribute(343, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowTermsAndConditionsModal = value));
            builder.AddAttribute(344, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(345, "div");
                content.AddAttribute(346, "style", "overflow: none;");
                // The terms text is concatenated into raw markup without encoding, which is fine
                // only while it stays the fixed static string.
                content.AddMarkupContent(348, "<div style=\"width:50vw; text-align:left;\"><p>" + TermsAndConditionsText + "\r\n                </p></div>\r\n\r\n            ");
                content.OpenComponent<ZENBENORCheckbox>(349);
                content.AddAttribute(350, "Value", TermsAndConditions);
                content.AddAttribute(351, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => TermsAndConditions = value));
                content.CloseComponent();
                content.AddMarkupContent(352, "\r\n            ");
                content.AddMarkupContent(353, "<label>Does the customer verbally consent to these terms and conditions</label>");
                content.CloseElement();
            }));
            builder.AddAttribute(354, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(355, "div");
                footer.AddAttribute(356, "class", "baseGrid footerButtons");
                footer.OpenElement(358, "button");
                footer.AddAttribute(359, "class", "btn btn-outline-success");
                footer.AddAttribute(360, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelTermsAndConditions));
                footer.AddContent(362, "Cancel");
                footer.CloseElement();
                footer.AddMarkupContent(363, "\r\n            ");
                footer.OpenElement(364, "button");
                footer.AddAttribute(365, "class", "btn btn-success");
                footer.AddAttribute(366, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTermsAndConditions));
                // Save stays disabled until the consent box is ticked, as a second guard besides
                // the check in SaveTermsAndConditions.
                footer.AddAttribute(367, "disabled", !TermsAndConditions);
                footer.AddContent(369, "Save");
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        #endregion

        #endregion

    }
}
