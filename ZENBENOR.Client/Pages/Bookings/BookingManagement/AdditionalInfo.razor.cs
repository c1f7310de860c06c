/*
 * Renders a booking's "Additional Info" panel directly through RenderTreeBuilder: mileage and fuel
 * readings at delivery and collection, a marketing-consent toggle, a table of collection issues
 * and a row of lead-category buttons. All data is read from the Model inherited from Base, so
 * Model, Model.AdditionalInfo, Model.Booking and its Customer must be set before a render produces
 * the panel. User actions flow back into that model: the consent toggle writes MarketingConsent
 * and triggers UpdateCustomerOnGDPR, and each lead-category button calls UpdateLeadCategory with
 * its own category id. The Display parameter only shows or hides the panel, which is built either
 * way.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    [Authorize]
    public class AdditionalInfo : Base
    {
        /// <summary>
        /// Scope attribute added to the elements built here so component-scoped CSS selectors keyed
        /// on it match; the literal markup strings below repeat the same attribute inline, so both
        /// must be changed together.
        /// </summary>
        private const string ScopeAttribute = "b-hkyf4fm599";
        /// <summary>
        /// Shown in place of a missing mileage or fuel reading, so a null value renders a minus
        /// icon instead of an empty label.
        /// </summary>
        private const string EmptyValueMarkup = "<span class=\"fal fa-minus\" b-hkyf4fm599></span>";

        /// <summary>
        /// Enum values are cast to int once so they can be compared with Booking.LeadCategoryId in
        /// LeadCategoryClass and passed to UpdateLeadCategory by the click handlers.
        /// </summary>
        private const int LeadCategoryHot = (int)Enums.LeadCategory.Hot;
        private const int LeadCategoryWarm = (int)Enums.LeadCategory.Warm;
        private const int LeadCategoryCold = (int)Enums.LeadCategory.Cold;
        private const int LeadCategoryDead = (int)Enums.LeadCategory.Dead;
        private const int LeadCategoryDisqualified = (int)Enums.LeadCategory.Disqualified;

        /// <summary>
        /// Bound as the toggle's HandleInput callback; hands the booking's customer to the model so
        /// the consent change goes through UpdateCustomerOnGDPR.
        /// </summary>
        private void MarketingConsentChanged() 
        { 
            Model.UpdateCustomerOnGDPR(Model.Booking.Customer); 
        }

        /// <summary>
        /// Appends the selection class to the fixed icon classes with no separator, so callers end
        /// their string with a space. E.g. ("fas fa-battery-half leadCatIcon leadCatButton ", Warm)
        /// with LeadCategoryId equal to Warm yields "... leadCatButton leadCatSelected"; any other
        /// id yields "... leadCatButton leadCatUnSelected".
        /// </summary>
        private string LeadCategoryClass(string iconClasses, int leadCategoryId)
        {
            return iconClasses + (Model.Booking.LeadCategoryId == leadCategoryId ? "leadCatSelected" : "leadCatUnSelected");
        }

        /// <summary>
        /// Each sequence number is a fixed constant per call site so Blazor's diff can match frames
        /// between renders; when frames are added or moved the numbers must stay unique and
        /// unchanged per site. Every OpenElement/OpenComponent needs its matching Close call in
        /// nesting order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered until both the model and its AdditionalInfo exist, so the panel
            // stays blank instead of throwing while data is missing.
            if (Model == null || Model.AdditionalInfo == null) return;

            var info = Model.AdditionalInfo;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "infoWrapper baseGrid");
            // A hidden panel stays in the tree with display none, so toggling Display keeps its
            // DOM and state.
            builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
            builder.AddAttribute(3, ScopeAttribute);
            builder.AddMarkupContent(4, "<h1 b-hkyf4fm599>Additional Info</h1>\r\n        <hr b-hkyf4fm599>\r\n        ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "fuelAndMileageWrapper baseGrid");
            builder.AddAttribute(7, ScopeAttribute);

            // Mileage
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "baseGrid dataWrapper");
            builder.AddAttribute(10, ScopeAttribute);
            builder.AddMarkupContent(11, "<b b-hkyf4fm599>Mileage</b>\r\n                <span class=\"fal fa-tachometer infoIcon\" b-hkyf4fm599></span>\r\n                ");
            builder.AddMarkupContent(12, "<label b-hkyf4fm599>On Delivery:</label>");
            // Each reading is nullable: a value renders inside a label, null renders
            // EmptyValueMarkup.
            if (info.MileageOnDelivery.HasValue)
            {
                builder.OpenElement(13, "label");
                builder.AddAttribute(14, ScopeAttribute);
                builder.AddContent(15, info.MileageOnDelivery.Value);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(16, EmptyValueMarkup);
            }
            builder.AddMarkupContent(17, "<label b-hkyf4fm599>On Collection:</label>");
            if (info.MileageOnCollection.HasValue)
            {
                builder.OpenElement(18, "label");
                builder.AddAttribute(19, ScopeAttribute);
                builder.AddContent(20, info.MileageOnCollection.Value);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(21, EmptyValueMarkup);
            }
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n            ");

            // Fuel
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "baseGrid dataWrapper");
            builder.AddAttribute(25, ScopeAttribute);
            builder.AddMarkupContent(26, "<b b-hkyf4fm599>Fuel</b>\r\n                <span class=\"fal fa-gas-pump infoIcon\" b-hkyf4fm599></span>\r\n                ");
            builder.AddMarkupContent(27, "<label b-hkyf4fm599>On Delivery:</label>");
            if (info.FuelOnDelivery.HasValue)
            {
                builder.OpenElement(28, "label");
                builder.AddAttribute(29, ScopeAttribute);
                // Fuel values are shown as percentages, e.g. 75 renders "75%".
                builder.AddContent(30, $"{info.FuelOnDelivery.Value}%");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(31, EmptyValueMarkup);
            }
            builder.AddMarkupContent(32, "<label b-hkyf4fm599>On Collection:</label>");
            if (info.FuelOnCollection.HasValue)
            {
                builder.OpenElement(33, "label");
                builder.AddAttribute(34, ScopeAttribute);
                builder.AddContent(35, $"{info.FuelOnCollection.Value}%");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(36, EmptyValueMarkup);
            }
            // Closes the fuel block, then the fuel-and-mileage wrapper opened at sequence 5.
            builder.CloseElement();
            builder.CloseElement();

            // Consent
            builder.AddMarkupContent(37, "\r\n\r\n        <hr b-hkyf4fm599>\r\n\r\n        ");
            builder.AddMarkupContent(38, "<h2 class=\"sectionHeader\" b-hkyf4fm599><b b-hkyf4fm599>Consent</b></h2>\r\n        ");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "baseGrid consentWrapper");
            builder.AddAttribute(41, ScopeAttribute);
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "buttonBase");
            builder.AddAttribute(44, "title", "Marketing on/off");
            builder.AddAttribute(45, ScopeAttribute);
            builder.OpenElement(46, "span");
            builder.AddAttribute(47, "class", "consentButton");
            builder.AddAttribute(48, ScopeAttribute);
            // Value and ValueChanged form a two-way binding: the toggle reports the new bool
            // through ValueChanged, which writes it onto the customer, while HandleInput
            // separately runs MarketingConsentChanged.
            builder.OpenComponent<ZENBENORIconToggle>(49);
            builder.AddAttribute(50, "class", "fas fa-mail-bulk consentIcon");
            builder.AddAttribute(51, "HandleInput", EventCallback.Factory.Create(this, MarketingConsentChanged));
            builder.AddAttribute(52, "Value", Model.Booking.Customer.MarketingConsent);
            builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
            {
                Model.Booking.Customer.MarketingConsent = value;
            }));
            // Closes, in order, the toggle component, the consentButton span, the buttonBase div
            // and the consentWrapper div.
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Collection issues
            builder.AddMarkupContent(54, "\r\n\r\n        <hr b-hkyf4fm599>\r\n\r\n        ");
            builder.AddMarkupContent(55, "<h2 class=\"sectionHeader\" b-hkyf4fm599><b b-hkyf4fm599>Collection Issues</b></h2>\r\n        ");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "baseGrid");
            builder.AddAttribute(58, ScopeAttribute);
            // An empty issue list renders a sentence instead of an empty table.
            if (!info.CollectionIssues.Any())
            {
                builder.AddMarkupContent(59, "There are no reported collection issues\r\n");
            }
            else
            {
                builder.OpenElement(60, "table");
                builder.AddAttribute(61, "class", "table");
                builder.AddAttribute(62, ScopeAttribute);
                builder.AddMarkupContent(63, "<thead b-hkyf4fm599><tr b-hkyf4fm599><th b-hkyf4fm599>VRN</th>\r\n                            <th b-hkyf4fm599>Make</th>\r\n                            <th b-hkyf4fm599>Model</th>\r\n                            <th b-hkyf4fm599>Logged On</th>\r\n                            <th b-hkyf4fm599>Info</th></tr></thead>\r\n                    ");
                builder.OpenElement(64, "tbody");
                builder.AddAttribute(65, ScopeAttribute);
                // Sequence numbers 66-86 are reused for every row because each row comes from the
                // same source position; rows carry no key, so the diff matches them by position in
                // the list.
                foreach (CollectionIssue issue in info.CollectionIssues)
                {
                    builder.OpenElement(66, "tr");
                    builder.AddAttribute(67, ScopeAttribute);

                    builder.OpenElement(68, "td");
                    builder.AddAttribute(69, ScopeAttribute);
                    builder.AddContent(70, issue.Vehicle.Vrn);
                    builder.CloseElement();
                    builder.AddMarkupContent(71, "\r\n                                ");

                    builder.OpenElement(72, "td");
                    builder.AddAttribute(73, ScopeAttribute);
                    builder.AddContent(74, issue.Vehicle.VehicleMake);
                    builder.CloseElement();
                    builder.AddMarkupContent(75, "\r\n                                ");

                    builder.OpenElement(76, "td");
                    builder.AddAttribute(77, ScopeAttribute);
                    builder.AddContent(78, issue.Vehicle.VehicleModel);
                    builder.CloseElement();
                    builder.AddMarkupContent(79, "\r\n                                ");

                    builder.OpenElement(80, "td");
                    builder.AddAttribute(81, ScopeAttribute);
                    // The timestamp text is produced by Ext.ToDateTimeString rather than formatted
                    // here.
                    builder.AddContent(82, Ext.ToDateTimeString(issue.Stamp));
                    builder.CloseElement();
                    builder.AddMarkupContent(83, "\r\n                                ");

                    builder.OpenElement(84, "td");
                    builder.AddAttribute(85, ScopeAttribute);
                    builder.AddContent(86, issue.Notes);
                    builder.CloseElement();

                    builder.CloseElement();
                }
                // Closes tbody and table; the CloseElement after the if/else closes the baseGrid
                // div opened at sequence 56 in both branches.
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Lead category
            builder.AddMarkupContent(87, "\r\n\r\n        <hr b-hkyf4fm599>\r\n        ");
            builder.AddMarkupContent(88, "<h2 class=\"sectionHeader\" b-hkyf4fm599><b b-hkyf4fm599>Lead Category</b></h2>\r\n        ");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "baseGrid leadCatWrapper");
            builder.AddAttribute(91, ScopeAttribute);

            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "buttonBase");
            builder.AddAttribute(94, ScopeAttribute);
            builder.OpenElement(95, "span");
            // The class is computed from the current LeadCategoryId at render time, so the
            // highlight moves only when the component re-renders after a click; each click passes
            // this button's own category id to UpdateLeadCategory.
            builder.AddAttribute(96, "class", LeadCategoryClass("fas fa-battery-full leadCatIcon leadCatButton ", LeadCategoryHot));
            builder.AddAttribute(97, "title", "Hot");
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Model.UpdateLeadCategory(LeadCategoryHot)));
            builder.AddAttribute(99, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(100, "\r\n            ");

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "buttonBase");
            builder.AddAttribute(103, ScopeAttribute);
            builder.OpenElement(104, "span");
            builder.AddAttribute(105, "class", LeadCategoryClass("fas fa-battery-half leadCatIcon leadCatButton ", LeadCategoryWarm));
            builder.AddAttribute(106, "title", "Warm");
            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Model.UpdateLeadCategory(LeadCategoryWarm)));
            builder.AddAttribute(108, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(109, "\r\n            ");

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "buttonBase");
            builder.AddAttribute(112, ScopeAttribute);
            builder.OpenElement(113, "span");
            builder.AddAttribute(114, "class", LeadCategoryClass("fas fa-battery-empty leadCatIcon leadCatButton ", LeadCategoryCold));
            builder.AddAttribute(115, "title", "Cold");
            builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Model.UpdateLeadCategory(LeadCategoryCold)));
            builder.AddAttribute(117, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(118, "\r\n            ");

            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "buttonBase");
            builder.AddAttribute(121, ScopeAttribute);
            builder.OpenElement(122, "span");
            builder.AddAttribute(123, "class", LeadCategoryClass("fas fa-battery-slash leadCatIcon leadCatButton ", LeadCategoryDead));
            builder.AddAttribute(124, "title", "Dead");
            builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Model.UpdateLeadCategory(LeadCategoryDead)));
            builder.AddAttribute(126, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(127, "\r\n            ");

            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "class", "buttonBase");
            // Unlike the other four buttons, the disqualified one is centred and its left margin
            // is forced to zero with !important.
            builder.AddAttribute(130, "style", "text-align: center;");
            builder.AddAttribute(131, ScopeAttribute);
            builder.OpenElement(132, "span");
            builder.AddAttribute(133, "class", LeadCategoryClass("fas fa-times-circle leadCatIcon leadCatButton ", LeadCategoryDisqualified));
            builder.AddAttribute(134, "title", "Unable to serve / Disqualified");
            builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Model.UpdateLeadCategory(LeadCategoryDisqualified)));
            builder.AddAttribute(136, "style", "margin-left: 0px !important;");
            builder.AddAttribute(137, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();

            // Closes the leadCatWrapper div, then the outer infoWrapper div opened at sequence 0.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
