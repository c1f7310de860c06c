/*
 * Renders each small input control on its own and checks the contract it keeps with its bound
 * value. That covers when the new value is stored relative to the event that follows it, what an
 * empty or unmatched value becomes, and which markup marks its state. The dropdowns, date inputs,
 * checkbox, lock, icon toggle and mailing list are driven by Change or Click and read back through
 * their Bind or Add callbacks. The accordion, initials circle and date-range picker are checked
 * from their markup and attributes alone.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Xunit;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Controls
{
    public class InputControlTests : BunitContext
    {
        /// <summary>
        /// A fresh list on each call, so no test sees options another test has changed. The tests
        /// pick an option by these ids, as in Change("96").
        /// </summary>
        private static List<OptionValue> Directions() => new()
        {
            new OptionValue { Id = 95, DisplayValue = "Inbound" },
            new OptionValue { Id = 96, DisplayValue = "Outbound" }
        };

        [Fact]
        public void DropdownStoresThePickBeforeSelectionChanged()
        {
            // seenBySelectionChanged copies directionId at the moment SelectionChanged runs, so it
            // reads 96 only if NonNullableValueChanged has already stored the pick.
            int directionId = 95, seenBySelectionChanged = 0;
            var cut = Render<ZENBENORDropdown>(p => p
                .Add(x => x.Options, Directions())
                .Add(x => x.NonNullableValue, directionId)
                .Add(x => x.NonNullableValueChanged, (int value) => directionId = value)
                .Add(x => x.SelectionChanged, () => seenBySelectionChanged = directionId));

            cut.Find("select").Change("96");

            Assert.Equal(96, seenBySelectionChanged);
        }

        [Fact]
        public void DropdownOffersABlankOptionOnlyWhenAskedAndItPicksNull()
        {
            var unpicked = Render<ZENBENORDropdown>(p => p.Add(x => x.Options, Directions()));
            // Nothing is picked, so the empty option is shown, and it cannot be picked.
            Assert.True(unpicked.Find("option[value='']").HasAttribute("disabled"));
            // With nothing picked, the select's value is empty instead of falling to the first
            // option's id.
            Assert.Equal("", unpicked.Find("select").GetAttribute("value"));
            // A bound 0 that no option holds is nothing picked too.
            int taskTypeId = 0;
            var unheld = Render<ZENBENORDropdown>(p => p
                .Add(x => x.Options, Directions())
                .Bind(x => x.NonNullableValue, taskTypeId, value => taskTypeId = value));
            Assert.Equal("", unheld.Find("select").GetAttribute("value"));

            int? branch = 96;
            var cut = Render<ZENBENORDropdown>(p => p
                .Add(x => x.Options, Directions())
                .Add(x => x.AddBlankOption, true)
                .Bind(x => x.Value, branch, value => branch = value));
            // Changing to "" maps the blank option to null on the nullable Value.
            cut.Find("select").Change("");

            // With AddBlankOption set, exactly one empty option is rendered, not a second one
            // beside the placeholder.
            Assert.Single(cut.FindAll("option[value='']"));
            Assert.Null(branch);
        }

        [Fact]
        public void DateTimePickerReturnsWhatIsTypedAndNullWhenCleared()
        {
            DateTime? endDate = null;
            // The same input element is kept and changed twice, once with a value and once
            // cleared.
            var input = Render<ZENBENORDateTimePicker>(p => p.Bind(x => x.NullableDateTime, endDate, value => endDate = value)).Find("input");

            // The typed datetime-local text is parsed with its hours and minutes, and the seconds
            // come out as zero.
            input.Change("2026-03-01T09:30");
            Assert.Equal(new DateTime(2026, 3, 1, 9, 30, 0), endDate);
            input.Change("");
            Assert.Null(endDate);
        }

        [Fact]
        public void DateInputReturnsWhatIsTypedAndNullWhenCleared()
        {
            DateTime? dob = null;
            var input = Render<ZENBENORDateInput>(p => p.Bind(x => x.NullableDateTime, dob, value => dob = value)).Find("input");

            // A date-only input yields midnight of the typed day.
            input.Change("1990-07-14");
            Assert.Equal(new DateTime(1990, 7, 14), dob);
            input.Change("");
            Assert.Null(dob);
        }

        [Fact]
        public void CheckboxTicksANullableValueToTrue()
        {
            bool? wantsAgreement = null;
            var cut = Render<ZENBENORCheckbox>(p => p.Bind(x => x.NullableValue, wantsAgreement, value => wantsAgreement = value));

            // A null value renders the box unchecked, and a single change to true sets the
            // nullable bool to true, not left null.
            Assert.False(cut.Find("input").HasAttribute("checked"));
            cut.Find("input").Change(true);
            Assert.True(wantsAgreement);
        }

        [Fact]
        public void LockTogglesLocked()
        {
            // Starting locked, one click must both report false through the bound callback and
            // switch the icon to fa-lock-open.
            bool locked = true;
            var cut = Render<ZENBENORLockUnlock>(p => p.Bind(x => x.Locked, locked, value => locked = value));

            cut.Find("button").Click();

            Assert.False(locked);
            Assert.NotNull(cut.Find("span.fa-lock-open"));
        }

        [Fact]
        public void AccordianShowsItsHeaderAndKeepsTheContentClosed()
        {
            var cut = Render<ZENBENORAccordian>(p => p
                .Add(x => x.Header, "This is a returning customer")
                .Add(x => x.AccordianContent, "Booking 12"));

            Assert.Equal("This is a returning customer", cut.Find("summary").TextContent);
            Assert.Contains("Booking 12", cut.Find("details").TextContent);
            // Without the open attribute the details element shows only its summary until it is
            // opened, even though the content is already in the markup.
            Assert.False(cut.Find("details").HasAttribute("open"));
        }

        [Fact]
        public void InitialCircleShowsTheInitialsOfAFullName()
        {
            // A two-word name gives the first letter of each word, in order.
            Assert.Equal("SE", Render<ZENBENORInitialCircle>(p => p.Add(x => x.FullText, "Sam Example")).Find("span").TextContent);
        }

        [Fact]
        public void IconToggleRaisesHandleInputAfterTheValueIsStored()
        {
            // HandleInput copies consent, so true there proves the toggle stored the flipped value
            // before it raised HandleInput.
            bool consent = false, seenByHandleInput = false;
            var cut = Render<ZENBENORIconToggle>(p => p
                .Add(x => x.Class, "fas fa-mail-bulk consentIcon")
                .Bind(x => x.Value, consent, value => consent = value)
                .Add(x => x.HandleInput, () => seenByHandleInput = consent));

            cut.Find("button").Click();

            Assert.True(seenByHandleInput);
        }

        [Fact]
        public void DateRangePickerLetsTabLeaveAtItsEndsAndShowsAgainAfterEscape()
        {
            var cut = Render<ZENBENORDateRangePicker>();
            // The days are the picker's buttons in order, so index 0 is the first day and ^1 the
            // last.
            var days = cut.FindAll("button");
            // The browser moves on from Shift+Tab on the first day and Tab on the last.
            Assert.False(days[0].HasAttribute("blazor:onkeydown:preventdefault"));
            Assert.True(days[1].HasAttribute("blazor:onkeydown:preventdefault"));
            Assert.False(days[^1].HasAttribute("blazor:onkeydown:preventdefault"));

            // Escape on a day in the middle hides the grid through its style. Focusing the Start
            // Date input switches it back to display: grid.
            days[10].KeyDown(Key.Escape);
            Assert.Contains("display: none", cut.Find("#zenbenorDatePicker").GetAttribute("style"));
            cut.Find("input[aria-label='Start Date']").FocusIn();
            Assert.Contains("display: grid", cut.Find("#zenbenorDatePicker").GetAttribute("style"));
        }

        [Fact]
        public void MailingListAddsAndRemovesAnAddress()
        {
            var list = new List<string> { "ops@example.com" };
            // Bind writes the component's new list back to list, so the assertions read the list
            // the component handed out.
            var cut = Render<ZENBENORMailingListInput>(p => p.Bind(x => x.MailingList, list, value => list = value));

            cut.Find("input").Change("hire@example.com");
            cut.Find("button").Click();
            Assert.Equal(new[] { "ops@example.com", "hire@example.com" }, list);

            // Each address has a remove span labelled with it. Removing the first one keeps the
            // remaining address in place.
            cut.Find("span[aria-label='Remove ops@example.com']").Click();
            Assert.Equal(new[] { "hire@example.com" }, list);
        }
    }
}
