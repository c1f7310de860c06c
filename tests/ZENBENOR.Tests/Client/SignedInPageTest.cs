using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client
{
    /// <summary>
    /// Pages and panels inside MainLayout, signed in as the seeded staff login, with the real API
    /// over a server of their own on Kestrel, so that the booking hub is reached as well.
    /// </summary>
    public abstract class SignedInPageTest : BunitContext
    {
        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        protected readonly WebApplicationFactory<Program> App;

        /// <summary>The browser's address: the server's.</summary>
        private class ServerAddress : NavigationManager
        {
            public ServerAddress(Uri uri) => Initialize(uri.ToString(), uri.ToString());
            protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
        }

        protected SignedInPageTest(int bookings)
        {
            App = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:ORADB", "Data Source=" + _db).UseSetting("Urls", "http://127.0.0.1:0"));
            App.UseKestrel();
            App.StartServer();
            var http = App.CreateClient();
            Use(db =>
            {
                Server.HireTests.AddBookings(db, bookings);
                var admin = db.Logins.Single(x => x.Username == "admin");
                (admin.SessionId, admin.SessionExpiry) = ("test-session", DateTime.Now.AddHours(1));
                db.SaveChanges();
            });
            JSInterop.Mode = JSRuntimeMode.Loose;
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult("test-session");
            Services.AddSingleton(http);
            Services.AddSingleton<global::ZENBENOR.Client.API.API>();
            Services.AddSingleton<AuthStateProvider>();
            Services.AddSingleton(new global::ZENBENOR.Client.Functions.ZENBENOR());
            Services.AddSingleton<NavigationManager>(new ServerAddress(http.BaseAddress));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            App.Dispose();
            System.IO.File.Delete(_db);
        }

        /// <summary>Works on the server's database.</summary>
        protected void Use(Action<ORADB> work)
        {
            using var scope = App.Services.CreateScope();
            work(scope.ServiceProvider.GetRequiredService<ORADB>());
        }

        protected IRenderedComponent<MainLayout> RenderInLayout(RenderFragment body) => Render<MainLayout>(p => p.Add(x => x.Body, body));

        protected IRenderedComponent<MainLayout> RenderInLayout<TPage>() where TPage : IComponent => RenderInLayout(b => { b.OpenComponent<TPage>(0); b.CloseComponent(); });

        /// <summary>Clicks the button reading the text once there is one, or the second of two (a modal's) when last.</summary>
        protected static void Click(IRenderedComponent<MainLayout> cut, string text, bool last = false)
        {
            IEnumerable<AngleSharp.Dom.IElement> Buttons() => cut.FindAll("button").Where(x => x.TextContent.Trim() == text);
            cut.WaitForAssertion(() => Assert.Equal(last ? 2 : 1, Buttons().Count()), Wait);
            Act(cut, () => Buttons().Last().Click());
        }

        /// <summary>Clicks the element once there is one.</summary>
        protected static void ClickOn(IRenderedComponent<MainLayout> cut, string selector)
        {
            cut.WaitForElement(selector, Wait);
            Act(cut, () => cut.Find(selector).Click());
        }

        /// <summary>Finds and acts in one go on the renderer, so that no render comes between.</summary>
        protected static void Act(IRenderedComponent<MainLayout> cut, Action act) => cut.InvokeAsync(act).GetAwaiter().GetResult();
    }
}
