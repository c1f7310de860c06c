/*
 * Loads the customer linked to the cascaded BookingID, together with the "Occupation" option list,
 * and shows it read-only until the user switches into edit mode. Load has to run first to fill
 * Customer. Save checks the licence number and sends the customer to the API. Only a save that
 * returns true hides the details through the two-way bound callback, hands the updated customer to
 * the parent and leaves edit mode. AddressUpdated copies an autocomplete address selection into
 * the customer being edited.
 */
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls.Selrora
{
    [Authorize]
    public partial class EditCustomerDetails
    {
        [Inject] private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; } = null!;
        [Parameter] public bool ShowCustomerDetails { get; set; } = false;
        [Parameter] public EventCallback<bool> ShowCustomerDetailsChanged { get; set; }
        [CascadingParameter] public int BookingID { get; set; }
        [Parameter] public EventCallback<Customer> ClientDetailsUpdated { get; set; }
        private bool EditingForm { get; set; } = false;

        private Customer Customer { get; set; } = new Customer();
        private List<OptionValue> Occupations { get; set; } = new List<OptionValue>();

        /// <summary>
        /// Saves The Data and hides it
        /// </summary>
        private async Task Save()
        {
            bool success = false; // Only a successful save closes the form

            ZENBENOR.Base.DisplayLoadingSpinner();

            try
            {
                // A null or empty licence number skips validation. Only a non-empty number that
                // fails Ext.ValidateLicense blocks the save.
                if (!string.IsNullOrEmpty(this.Customer.LicenceNumber) && !Ext.ValidateLicense(this.Customer.LicenceNumber))
                {
                    ZENBENOR.Base.ShowErrorMessage("Invalid License Number. Please check the client's licence number");
                    // The finally block still runs after this return, so the spinner closes.
                    // Because success stays false, the form stays open.
                    return;
                }

                success = await ZENBENOR.API.Selrora.SaveCustomer(this.Customer!, this.BookingID);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Success stays false, so the user stays
                // in edit mode with their changes intact.
                Ext.Log(ex);
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();

                if (success)
                {
                    await ZENBENOR.Base.DisplaySaved();
                    // Hide the fields
                    await ShowCustomerDetailsChanged.InvokeAsync(false);

                    // This callback is optional and is only raised when the parent has bound a
                    // handler.
                    if (ClientDetailsUpdated.HasDelegate)
                        await ClientDetailsUpdated.InvokeAsync(this.Customer);

                    this.EditingForm = false;
                }
            }
        }

        /// <summary>
        /// Load up all our values
        /// </summary>
        public async Task Load()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();

            try
            {
                // This replaces the Customer object, so any edits that were not saved are
                // discarded.
                this.Customer = await ZENBENOR.API.Selrora.GetCustomerDetails(this.BookingID);

                Occupations = await ZENBENOR.API.OptionValues.GetOptionValueAsync("Occupation");

                this.EditingForm = false;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                // Re-render the component
                StateHasChanged();
            }
        }

        private void AddressUpdated(ModelAutoCompleteSelection address)
        {
            // All four lines and the postcode are overwritten with whatever the selection holds,
            // including blank values.
            Customer.AddressLine1 = address.AddressLine1;
            Customer.AddressLine2 = address.AddressLine2;
            Customer.AddressLine3 = address.AddressLine3;
            Customer.AddressLine4 = address.AddressLine4;
            Customer.Postcode = address.Postcode;
        }

        private void EnableEditCustomerDetails()
        {
            // Load and a successful Save set this back to false.
            this.EditingForm = true;
            StateHasChanged();
        }
    }
}
