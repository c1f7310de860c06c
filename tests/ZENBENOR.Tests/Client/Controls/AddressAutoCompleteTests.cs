/*
 * Renders the address lookup in the client layout against the running server and checks both ways
 * of reaching a picked address. A postcode followed by Enter lists its full addresses to choose
 * from. A typed suggestion, once clicked, is fetched in full. Either way the AddressPicked
 * callback stores the result in _picked for the assertions.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Xunit;
using ZENBENOR.Client.Controls;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared;
using static ZENBENOR.Shared.ModelAutoCompleteSelection;

namespace ZENBENOR.Tests.Client.Controls
{
    public class AddressAutoCompleteTests : ControlTest
    {
        private ModelAutoCompleteSelection _picked;

        private IRenderedComponent<ClientLayout> RenderLookup() => RenderInLayout(b =>
        {
            b.OpenComponent<ZENBENORAddressAutoComplete>(0);
            // UseAdminPortalStyling is set to true, and AddressPicked is bound to this test
            // instance so the pick lands in _picked.
            b.AddAttribute(1, "UseAdminPortalStyling", true);
            b.AddAttribute(2, "AddressPicked", EventCallback.Factory.Create<ModelAutoCompleteSelection>(this, a => _picked = a));
            b.CloseComponent();
        });

        [Fact]
        public async Task AnAddressFoundByItsPostcodeIsPicked()
        {
            var cut = RenderLookup();
            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "zz1 1aa" });
            // The postcode first gives three suggestions.
            cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("li").Count));
            await cut.Find("input").KeyDownAsync(new KeyboardEventArgs { Code = "Enter" });
            // The postcode's addresses, in full with their county, take the suggestions' place.
            cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("li").Count(x => x.TextContent.Contains("Exampleshire"))));
            // The click runs through InvokeAsync on the renderer's dispatcher, and the address
            // starting "Flat 3" is picked.
            await cut.InvokeAsync(() => cut.FindAll("li").Single(x => x.TextContent.StartsWith("Flat 3")).Click());

            // The picked address splits into four lines, "Flat 3", "4 Example Court", "Harbour
            // Road" and town with county, plus the postcode.
            Assert.Equal(new[] { "Flat 3", "4 Example Court", "Harbour Road", "Sampleton, Exampleshire", "ZZ1 1AA" },
                new[] { AddressPart.Line1, AddressPart.Line2, AddressPart.Line3, AddressPart.Line4, AddressPart.Postcode }.Select(_picked.GetAddressPart));
            // The list is emptied once an address is picked.
            Assert.Empty(cut.FindAll("li"));
        }

        [Fact]
        public async Task ASuggestionIsFetchedInFullWhenPicked()
        {
            var cut = RenderLookup();
            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "old mill" });
            cut.WaitForAssertion(() => Assert.Equal("The Old Mill, Mill Lane, Mockford, ZZ2 3BB", cut.Find("li").TextContent));
            await cut.InvokeAsync(() => cut.Find("li").Click());

            // "Little Testing" is not in the suggestion's text and appears only as the third line
            // of the full address, which proves the fetch.
            cut.WaitForAssertion(() => Assert.Equal("Little Testing", _picked?.AddressLine3));
            Assert.Equal("ZZ2 3BB", _picked.Postcode);
        }
    }
}
