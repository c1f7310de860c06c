/*
 * Renders the booking requirements form by building the render tree by hand. The form has a
 * vehicle section, wheelchair dimensions, seating layout, access options with free notes, and a
 * grid of adaption checkboxes. Every control is given its current value from Model and a callback
 * that writes edits straight back into Model.Booking or Model.Requirements, so the form keeps no
 * copy of the data. Static labels go in as raw markup strings. The inputs come from small helper
 * methods, and each helper wraps its frames in a region so that one call site is one top-level
 * sequence number. The whole form is always built, and Display only switches its CSS display
 * between grid and none.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    /// <summary>
    /// Requires an authorized user. The inherited Base supplies both Model and Display, which are
    /// read on every render.
    /// </summary>
    [Authorize]
    public class Requirements : Base
    {
        /// <summary>
        /// Scoped-style attribute, added with no value to every element opened through the builder.
        /// It is also typed literally into each markup string below. Those strings are raw HTML the
        /// builder does not touch, so changing this constant means changing every copy inside them
        /// too, or the scoped CSS stops matching.
        /// </summary>
        private const string ScopeId = "b-3swzbwxzfn";

        /// <summary>
        /// The sequence numbers are fixed literals that rise through the method, and the diff uses
        /// them to match frames between renders. A new control needs an unused number that keeps
        /// the order rising, or a helper call, which only takes one number because of its region.
        /// Each nested OpenElement must be paired with a CloseElement, and the section closes are
        /// counted to match.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "reqMainWrapper");
            // Hiding uses display: none and does not skip the build. Child components therefore
            // stay alive and keep their state while the form is hidden.
            builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
            // The two-argument overload adds a boolean true attribute, which renders as the bare
            // scope attribute.
            builder.AddAttribute(3, ScopeId);
            // Raw markup is emitted as is, with no encoding or scope handling. That is why every
            // tag inside carries the scope attribute explicitly.
            builder.AddMarkupContent(4, "<h1 b-3swzbwxzfn>Requirements</h1>\n<hr b-3swzbwxzfn>\n");

            // Vehicle size and transmission
            builder.OpenElement(5, "div");
            // Both section headings come in one markup block, and the two dropdown cells follow,
            // so the grid pairs each heading with a dropdown by position.
            builder.AddAttribute(6, "class", "baseGrid vehicleReqsWrapper");
            builder.AddAttribute(7, ScopeId);
            builder.AddMarkupContent(8,
                "<div class=\"vehicleWrapper baseGrid requirementsHeaders sectionHeader\" b-3swzbwxzfn><b b-3swzbwxzfn>WAV Size</b></div>\n" +
                "<div class=\"vehicleWrapper baseGrid requirementsHeaders sectionHeader\" b-3swzbwxzfn><b b-3swzbwxzfn>Transmission</b></div>\n");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "answer");
            builder.AddAttribute(11, ScopeId);
            // The vehicle choice is a required int on Model.Booking, not on Requirements. So this
            // dropdown uses the NonNullableValue pair instead of the nullable Value pair used for
            // transmission.
            builder.OpenComponent<ZENBENORDropdown>(12);
            builder.AddAttribute(13, "Options", Model.Vehicles);
            builder.AddAttribute(14, "TabIndex", 0);
            builder.AddAttribute(15, "AriaLabel", "Select to choose a WAV Size");
            builder.AddAttribute(16, "NonNullableValue", Model.Booking.VehicleId);
            // With this as receiver, the callback runs through this component's event handling.
            // When that handling is ComponentBase's, the form re-renders after the model is
            // updated.
            builder.AddAttribute(17, "NonNullableValueChanged", EventCallback.Factory.Create<int>(this, value => Model.Booking.VehicleId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "answer");
            builder.AddAttribute(20, ScopeId);
            builder.OpenComponent<ZENBENORDropdown>(21);
            builder.AddAttribute(22, "Options", Model.Transmissions);
            builder.AddAttribute(23, "TabIndex", 0);
            builder.AddAttribute(24, "AriaLabel", "Select to choose the Transmission type");
            // TransmissionId is int?, so the nullable Value/ValueChanged pair binds it. The lambda
            // stores whatever the dropdown reports, null included.
            builder.AddAttribute(25, "Value", Model.Requirements.TransmissionId);
            builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => Model.Requirements.TransmissionId = value));
            builder.CloseComponent();
            builder.CloseElement();
            // Closes the vehicle wrapper opened at sequence 5. The inner div at 9 and the one at
            // 18 were closed just before.
            builder.CloseElement();

            builder.AddMarkupContent(27, "\n<hr b-3swzbwxzfn>\n");

            // Wheelchair requirements / dimensions
            builder.OpenElement(28, "div");
            // The heading spans four cells, and each label row that follows has four cells. The
            // inputs after each row fill the cells beneath those labels in the same order.
            builder.AddAttribute(29, "class", "wheelchairDimensionsWrapper baseGrid sectionHeader");
            builder.AddAttribute(30, ScopeId);
            builder.AddMarkupContent(31,
                "<div style=\"grid-column: span 4;\" class=\"requirementsHeaders\" tabindex=\"0\" aria-label=\"Wheelchair Requirements / dimensions in Inches\" b-3swzbwxzfn><b b-3swzbwxzfn>Wheelchair Requirements / dimensions (Inches)</b></div>\n" +
                "<div b-3swzbwxzfn>Minimum Entry Height</div>\n" +
                "<div b-3swzbwxzfn>Internal Height</div>\n" +
                "<div b-3swzbwxzfn>Minimum Entry Width</div>\n" +
                "<div b-3swzbwxzfn>Minimum Entry Length</div>\n");
            // For example, sequence 32 opens a region whose component frames are numbered 0 to 5
            // inside it. Because a label is passed, TabIndex and AriaLabel are both emitted. All
            // four dimension fields go through the same helper with the NullableDecimal style.
            AddDecimalInput(builder, 32, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.MinEntryHeight, value => Model.Requirements.MinEntryHeight = value, "Minimum Height");
            AddDecimalInput(builder, 33, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.InternalHeight, value => Model.Requirements.InternalHeight = value, "Internal Height");
            AddDecimalInput(builder, 34, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.MinEntryWidth, value => Model.Requirements.MinEntryWidth = value, "Minimum Entry Width");
            AddDecimalInput(builder, 35, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.MinEntryLength, value => Model.Requirements.MinEntryLength = value, "Minimum Entry Lenght");

            builder.AddMarkupContent(36,
                "<div b-3swzbwxzfn>Floor Width</div>\n" +
                "<div b-3swzbwxzfn>Floor Length</div>\n" +
                "<div b-3swzbwxzfn>No. of Wheelchairs</div>\n" +
                "<div b-3swzbwxzfn>Heavy Duty Restraint</div>\n");
            // The third and fourth cells of this row are an int input and a checkbox, not
            // decimals. The types follow the labels Floor Width, Floor Length, No. of Wheelchairs
            // and Heavy Duty Restraint.
            AddDecimalInput(builder, 37, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.FloorWidth, value => Model.Requirements.FloorWidth = value, "Floor Width");
            AddDecimalInput(builder, 38, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.FloorLength, value => Model.Requirements.FloorLength = value, "Floor Length");
            AddIntInput(builder, 39, Model.Requirements.NoOfWheelchairs, value => Model.Requirements.NoOfWheelchairs = value, "Number of Wheel chairs");
            // HeavyDutyRestraint is bound again in the Adaptions section at sequence 89. Both
            // checkboxes show and set the same property, so ticking one changes the other on the
            // next render.
            AddCheckbox(builder, 40, Model.Requirements.HeavyDutyRestraint, value => Model.Requirements.HeavyDutyRestraint = value, "Does the WAV need to be Heavy Duty Restraint?");

            // The empty fourth div keeps this label row at four cells, like the rows before it.
            // Only three inputs follow it.
            builder.AddMarkupContent(41,
                "<div b-3swzbwxzfn>Wheelchair Make</div>\n" +
                "<div b-3swzbwxzfn>Wheelchair Model</div>\n" +
                "<div b-3swzbwxzfn>Wheelchair Weight (kg)</div>\n" +
                "<div b-3swzbwxzfn></div>\n");
            AddTextInput(builder, 42, Model.Requirements.WheelchairMake, value => Model.Requirements.WheelchairMake = value, "Wheel chair Make");
            AddTextInput(builder, 43, Model.Requirements.WheelchairModel, value => Model.Requirements.WheelchairModel = value, "Wheel chair Model");
            // WheelchairWeight goes through the plain text helper, which takes a string. The
            // weight is kept as typed text, with no numeric parsing here.
            AddTextInput(builder, 44, Model.Requirements.WheelchairWeight, value => Model.Requirements.WheelchairWeight = value, "Wheel chair Weight in Kilograms");
            // Closes the wheelchair wrapper opened at sequence 28.
            builder.CloseElement();

            builder.AddMarkupContent(45, "\n<hr b-3swzbwxzfn>\n");

            // Seating layout
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "seatingWrapper baseGrid sectionHeader");
            builder.AddAttribute(48, ScopeId);
            // This heading and its four labels carry no tabindex or aria-label, unlike the
            // wheelchair heading.
            builder.AddMarkupContent(49,
                "<div style=\"grid-column: span 4;\" class=\"requirementsHeaders\" b-3swzbwxzfn><b b-3swzbwxzfn>Seating Layout (inches)</b></div>\n" +
                "<div b-3swzbwxzfn>Width Between Seats</div>\n" +
                "<div b-3swzbwxzfn>No. of Passengers</div>\n" +
                "<div b-3swzbwxzfn>Length Behind Rear Seats</div>\n" +
                "<div b-3swzbwxzfn>Width Behind Rear Seats</div>\n");
            // None of the seating inputs gets an ariaLabel. The helpers therefore emit them
            // without TabIndex or AriaLabel attributes.
            AddDecimalInput(builder, 50, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.WidthBetweenSeats, value => Model.Requirements.WidthBetweenSeats = value);
            AddIntInput(builder, 51, Model.Requirements.NoOfPassengers, value => Model.Requirements.NoOfPassengers = value);
            AddDecimalInput(builder, 52, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.LengthBehindRearSeats, value => Model.Requirements.LengthBehindRearSeats = value);
            AddDecimalInput(builder, 53, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.WidthBehindRearSeats, value => Model.Requirements.WidthBehindRearSeats = value);
            builder.CloseElement();

            builder.AddMarkupContent(54, "\n<hr b-3swzbwxzfn>\n");

            // Access
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "accessWrapper baseGrid sectionHeader");
            builder.AddAttribute(57, ScopeId);
            // This section is five cells wide. The Ramp Width label spans two cells, so three
            // checkbox cells and one ramp-width input fill the row beneath it.
            builder.AddMarkupContent(58,
                "<div style=\"grid-column: span 5; text-align: left;\" class=\"requirementsHeaders\" tabindex=\"0\" aria-label=\"Access to WAV\" b-3swzbwxzfn><b b-3swzbwxzfn>Access</b></div>\n" +
                "<div b-3swzbwxzfn>Winch</div>\n" +
                "<div b-3swzbwxzfn>Lift</div>\n" +
                "<div b-3swzbwxzfn>Ramp</div>\n" +
                "<div style=\"text-align: left; grid-column: span 2\" b-3swzbwxzfn>Ramp Width (inches)</div>\n");
            // These three checkboxes get no aria label, so AddCheckbox leaves out TabIndex and
            // AriaLabel.
            AddCheckbox(builder, 59, Model.Requirements.Winch, value => Model.Requirements.Winch = value);
            AddCheckbox(builder, 60, Model.Requirements.Lift, value => Model.Requirements.Lift = value);
            AddCheckbox(builder, 61, Model.Requirements.Ramp, value => Model.Requirements.Ramp = value);
            AddDecimalInput(builder, 62, ZENBENORTextInput.InputStyle.NullableDecimal, Model.Requirements.RampWidth, value => Model.Requirements.RampWidth = value);

            // This row holds three labels, with Side Step spanning three cells to fill the
            // five-cell width. The three checkboxes that follow sit beneath them.
            builder.AddMarkupContent(63,
                "\n<br b-3swzbwxzfn>\n" +
                "<div b-3swzbwxzfn>Rear Access</div>\n" +
                "<div b-3swzbwxzfn>Side Access</div>\n" +
                "<div style=\"grid-column: span 3\" b-3swzbwxzfn>Side Step</div>\n");
            AddCheckbox(builder, 64, Model.Requirements.RearAccess, value => Model.Requirements.RearAccess = value);
            AddCheckbox(builder, 65, Model.Requirements.SideAccess, value => Model.Requirements.SideAccess = value);
            AddCheckbox(builder, 66, Model.Requirements.SideStep, value => Model.Requirements.SideStep = value);

            builder.AddMarkupContent(67,
                "\n<br b-3swzbwxzfn>\n" +
                "<div style=\"grid-column: span 5; text-align: left;\" b-3swzbwxzfn>Additional Requirements:</div>\n");
            builder.OpenElement(68, "div");
            // The notes cell spans the full five-cell row but is held to 42% width.
            builder.AddAttribute(69, "style", "grid-column: span 5; width: 42%;");
            builder.AddAttribute(70, ScopeId);
            builder.OpenComponent<ZENBENORTextInput>(71);
            // The notes box uses the Textarea style with six lines and binds through the string
            // Value/ValueChanged pair, the same pair the text helper uses.
            builder.AddAttribute(72, "InputType", ZENBENORTextInput.InputStyle.Textarea);
            builder.AddAttribute(73, "Lines", 6);
            builder.AddAttribute(74, "Value", Model.Requirements.Notes);
            builder.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Requirements.Notes = value));
            builder.CloseComponent();
            builder.CloseElement();
            // Closes the access wrapper opened at sequence 55. The inner div at 68 was closed on
            // the line before.
            builder.CloseElement();

            builder.AddMarkupContent(76, "\n<hr b-3swzbwxzfn>\n");

            // Adaptions
            builder.OpenElement(77, "div");
            // Each adaption is its own wrapped checkbox-and-label cell, filling this five-cell
            // grid row by row in the order of the calls below.
            builder.AddAttribute(78, "class", "adaptionsWrapper baseGrid sectionHeader");
            builder.AddAttribute(79, ScopeId);
            builder.AddMarkupContent(80, "<div style=\"grid-column: span 5;\" class=\"requirementsHeaders\" tabindex=\"0\" aria-label=\"Adaptions\" b-3swzbwxzfn><b b-3swzbwxzfn>Adaptions</b></div>\n");
            // The third argument is the visible text and the last is the aria label. They are
            // passed separately and need not match.
            AddAdaption(builder, 81, "Auto Closing Boot", Model.Requirements.AutoClosingBoot, value => Model.Requirements.AutoClosingBoot = value, "Auto Closing Boot");
            AddAdaption(builder, 82, "Boot Closing Strap", Model.Requirements.BootClosingStrap, value => Model.Requirements.BootClosingStrap = value, "Booking Closing Strap");
            AddAdaption(builder, 83, "Easy Door Close Strap", Model.Requirements.EasyDoorCloseStrap, value => Model.Requirements.EasyDoorCloseStrap = value, "Easy Door Close Strap");
            AddAdaption(builder, 84, "Easy Gear Release", Model.Requirements.EasyGearRelease, value => Model.Requirements.EasyGearRelease = value, "Easy Gear Release");
            AddAdaption(builder, 85, "Easy Release Handbrake", Model.Requirements.EasyReleaseHandbrake, value => Model.Requirements.EasyReleaseHandbrake = value, "Easy Release Handbrake");
            AddAdaption(builder, 86, "ELAP", Model.Requirements.Elap, value => Model.Requirements.Elap = value, "Elap");
            AddAdaption(builder, 87, "Electric Handbrake", Model.Requirements.ElectricHandbrake, value => Model.Requirements.ElectricHandbrake = value, "Electric Handbrake");
            AddAdaption(builder, 88, "Extended Seat Belt", Model.Requirements.ExtendedSeatBelt, value => Model.Requirements.ExtendedSeatBelt = value, "Exended Seat Belt");
            // Same property as the checkbox at sequence 40 in the wheelchair section.
            AddAdaption(builder, 89, "Heavy Duty Restraint", Model.Requirements.HeavyDutyRestraint, value => Model.Requirements.HeavyDutyRestraint = value, "Heavy Duty Restraint");
            AddAdaption(builder, 90, "Indicator Crossover Bar", Model.Requirements.IndicatorCrossoverBar, value => Model.Requirements.IndicatorCrossoverBar = value, "Indicator Crossover Bar");
            AddAdaption(builder, 91, "Indicator Toggle", Model.Requirements.IndicatorToggle, value => Model.Requirements.IndicatorToggle = value, "Indicator Toggle");
            AddAdaption(builder, 92, "Infra-Red Steering Ball", Model.Requirements.InfraRedSteeringBall, value => Model.Requirements.InfraRedSteeringBall = value, "InfraRed Steering Ball");
            AddAdaption(builder, 93, "ISO Fix", Model.Requirements.Isofix, value => Model.Requirements.Isofix = value, "Iso Fixed");
            AddAdaption(builder, 94, "Keyless Ignition", Model.Requirements.KeylessIgnition, value => Model.Requirements.KeylessIgnition = value, "Keyless Ignition");
            AddAdaption(builder, 95, "Left Foot Accelerator", Model.Requirements.LeftFootAccelerator, value => Model.Requirements.LeftFootAccelerator = value, "Left Foot Accelerator");
            AddAdaption(builder, 96, "Left Foot Plate Accelerator", Model.Requirements.LeftFootPlateAccelerator, value => Model.Requirements.LeftFootPlateAccelerator = value, "Left Food Plate Accelerator");
            AddAdaption(builder, 97, "Lightened Steering", Model.Requirements.LightenedSteering, value => Model.Requirements.LightenedSteering = value, "Lightened Steering");
            AddAdaption(builder, 98, "Lollipop Grip", Model.Requirements.LollipopGrip, value => Model.Requirements.LollipopGrip = value, "Lollipop Grid");
            AddAdaption(builder, 99, "Over Ring", Model.Requirements.OverRing, value => Model.Requirements.OverRing = value, "Over Ring");
            AddAdaption(builder, 100, "Panoramic Mirrors", Model.Requirements.PanoramicMirrors, value => Model.Requirements.PanoramicMirrors = value, "Panoramic Mirrors");
            AddAdaption(builder, 101, "Parking Camera", Model.Requirements.ParkingCamera, value => Model.Requirements.ParkingCamera = value, "Parking Camera");
            AddAdaption(builder, 102, "Parking Sensors", Model.Requirements.ParkingSensors, value => Model.Requirements.ParkingSensors = value, "Parking Sensors");
            AddAdaption(builder, 103, "Pedal Guard", Model.Requirements.PedalGuard, value => Model.Requirements.PedalGuard = value, "Pedal Guard");
            AddAdaption(builder, 104, "PIN Steering Aid", Model.Requirements.PinsteeringAid, value => Model.Requirements.PinsteeringAid = value, "Pinsteering Aid");
            AddAdaption(builder, 105, "Push Pull Hand Controls LH", Model.Requirements.PushPullHandControlsLh, value => Model.Requirements.PushPullHandControlsLh = value, "Push Pull Hand Controls Left Hand");
            AddAdaption(builder, 106, "Push Pull Hand Controls RH", Model.Requirements.PushPullHandControlsRh, value => Model.Requirements.PushPullHandControlsRh = value, "Pish Pull Hand Controls Right Hand");
            AddAdaption(builder, 107, "Rear Aircon", Model.Requirements.RearAircon, value => Model.Requirements.RearAircon = value, "Rear Aircon");
            AddAdaption(builder, 108, "Rear Heater", Model.Requirements.RearHeater, value => Model.Requirements.RearHeater = value, "Rear Heater");
            AddAdaption(builder, 109, "Rear Seat Next to Wheelchair", Model.Requirements.RearSeatNexttoWheelchair, value => Model.Requirements.RearSeatNexttoWheelchair = value, "Rear Seat Next To Wheel Chair");
            AddAdaption(builder, 110, "Side Strap", Model.Requirements.SideStrap, value => Model.Requirements.SideStrap = value, "Side Strap");
            AddAdaption(builder, 111, "Steering Wheel Aid/Ball", Model.Requirements.SteeringWheelAidBall, value => Model.Requirements.SteeringWheelAidBall = value, "Steering Wheel Aid Ball");
            AddAdaption(builder, 112, "Swivel Seat", Model.Requirements.SwiveSeat, value => Model.Requirements.SwiveSeat = value, "Swive Seat");
            // No aria label is passed for these two, so their checkboxes are built without
            // TabIndex or AriaLabel.
            AddAdaption(builder, 113, "Tie Downs", Model.Requirements.TieDowns, value => Model.Requirements.TieDowns = value);
            AddAdaption(builder, 114, "Under Ring", Model.Requirements.UnderRing, value => Model.Requirements.UnderRing = value);
            AddAdaption(builder, 115, "Wedge Cushion", Model.Requirements.WedgeCushion, value => Model.Requirements.WedgeCushion = value, "Wedge Cushion");
            builder.CloseElement();

            // Closes the outer reqMainWrapper opened at sequence 0.
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one ZENBENORTextInput bound to a decimal?. The region gives the inner frames their own
        /// sequence numbers from 0, so this helper can be called from many places without clashing.
        /// When ariaLabel is null, both TabIndex and AriaLabel are left out. The skipped numbers do
        /// no harm because the order still rises.
        /// </summary>
        private void AddDecimalInput(RenderTreeBuilder builder, int sequence, ZENBENORTextInput.InputStyle style, decimal? value, Action<decimal?> setValue, string ariaLabel = null)
        {
            // The region keeps the inner frame numbers local. The caller's sequence number alone
            // decides where this input sits in the parent's order.
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORTextInput>(0);
            builder.AddAttribute(1, "InputType", style);
            // The label and the tab stop travel together. Without a label, the component's own
            // defaults apply to both.
            if (ariaLabel != null)
            {
                builder.AddAttribute(2, "TabIndex", 0);
                builder.AddAttribute(3, "AriaLabel", ariaLabel);
            }
            // The value goes through the NullableDecimal pair, which the input binds only when
            // style is NullableDecimal.
            builder.AddAttribute(4, "NullableDecimal", value);
            // setValue writes directly into the model property chosen by the caller's lambda. This
            // helper keeps no value of its own.
            builder.AddAttribute(5, "NullableDecimalChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits one ZENBENORTextInput bound to an int?. The style is always NullableNumeric, and
        /// the value goes through the NullableInt/NullableIntChanged pair. Like the decimal helper,
        /// it leaves out TabIndex and AriaLabel when no label is given.
        /// </summary>
        private void AddIntInput(RenderTreeBuilder builder, int sequence, int? value, Action<int?> setValue, string ariaLabel = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORTextInput>(0);
            builder.AddAttribute(1, "InputType", ZENBENORTextInput.InputStyle.NullableNumeric);
            if (ariaLabel != null)
            {
                builder.AddAttribute(2, "TabIndex", 0);
                builder.AddAttribute(3, "AriaLabel", ariaLabel);
            }
            // Inner sequence 4 and 5 are used even when 2 and 3 were skipped, so the attribute
            // order stays the same in both branches.
            builder.AddAttribute(4, "NullableInt", value);
            builder.AddAttribute(5, "NullableIntChanged", EventCallback.Factory.Create<int?>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Text inputs always get TabIndex and an aria label. No InputType is set, so
        /// ZENBENORTextInput's default style applies.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, string ariaLabel)
        {
            // Unlike the other helpers, ariaLabel has no default here and is never checked for
            // null. Every text input is built with a tab stop.
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORTextInput>(0);
            builder.AddAttribute(1, "TabIndex", 0);
            builder.AddAttribute(2, "AriaLabel", ariaLabel);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits one ZENBENORCheckbox bound to a bool through Value/ValueChanged. As in the input
        /// helpers, TabIndex and AriaLabel are both emitted only when ariaLabel is not null.
        /// </summary>
        private void AddCheckbox(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setValue, string ariaLabel = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORCheckbox>(0);
            if (ariaLabel != null)
            {
                builder.AddAttribute(1, "TabIndex", 0);
                builder.AddAttribute(2, "AriaLabel", ariaLabel);
            }
            // Value is a plain bool, so the checkbox has only two states here. Nothing can be left
            // unset.
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one adaption cell. It wraps a checkbox and its visible label in a scoped div with
        /// the adaptionCheckWrapper class, so each adaption is a single grid item.
        /// </summary>
        private void AddAdaption(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setValue, string ariaLabel = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "adaptionCheckWrapper");
            // The scope attribute is added by hand here too, because this div is opened from a
            // helper and not written in a markup string.
            builder.AddAttribute(2, ScopeId);
            // AddCheckbox opens its own region at inner sequence 3, so a region nests inside this
            // one. The checkbox frames restart from 0 again, and the label at 4 still follows in
            // order.
            AddCheckbox(builder, 3, value, setValue, ariaLabel);
            // AddContent puts the label in as an encoded text node after the checkbox. Characters
            // such as & or < show as text, unlike in the raw markup blocks above.
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
