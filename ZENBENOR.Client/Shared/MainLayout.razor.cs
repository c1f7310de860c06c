/*
 * Provides the authorised page shell that other client code drives through this layout's public
 * methods: a loading spinner, a saved checkmark, a message box, an awaitable yes/no question,
 * error and access-denied pages, and the action bar. OnInitialized subscribes to the ZENBENOR
 * service's OnChange and registers this instance with it through SetBase. Dispose removes that
 * subscription. Each Show, Set or Toggle method changes a flag and requests a render.
 * BuildRenderTree then reads those flags to decide which overlays, dialogs and content to draw.
 * Init prepares the auth token, API and ZENBENOR service once per instance, with the loading
 * overlay visible while it runs.
 */
namespace ZENBENOR.Client.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading;
    using System.Threading.Tasks;
    using global::ZENBENOR.Client.API;
    using global::ZENBENOR.Client.Controls.ActionBar;
    using global::ZENBENOR.Client.Controls.Selrora;
    using global::ZENBENOR.Client.Functions;
    using global::ZENBENOR.Shared.Functions;
    using global::ZENBENOR.Shared.Models;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.SignalR.Client;
    using Microsoft.JSInterop;
    using static ZENBENOR.Shared.Functions.Enums;
    using static global::ZENBENOR.Client.Shared.ILayout;

    [Authorize]
    public class MainLayout : LayoutComponentBase, ILayout
    {
        #region Fields

        /// <summary>
        /// Attached as a valueless attribute to the elements and markup strings this layout writes
        /// itself, so style rules scoped to that attribute apply to them; the ZENBENORModal,
        /// ActionBar and Selrora components get no such attribute from here.
        /// </summary>
        private const string CssScope = "b-oetm62d61c";

        /// <summary>
        /// Full-page white overlay at 0.9 opacity. It is drawn whenever ShowFade is true, and again
        /// as part of the IsLoading dialog.
        /// </summary>
        private static readonly string BackdropMarkup =
            $"<div class=\"modal-backdrop Show\" style=\"background-color: #ffffff !important; opacity: 0.9 !important;\" {CssScope}></div>";

        /// <summary>
        /// Centred dialog holding the loading image. It is shared by the IsLoading overlay and by
        /// the spinner shown through DisplayLoadingSpinner.
        /// </summary>
        private static readonly string LoadingDialogMarkup =
            $"<div class=\"modal-dialog modal-dialog-centered text-center\" role=\"document\" {CssScope}>" +
            $"<div class=\"card-body align-self-center\" style=\"text-align: -webkit-center;\" {CssScope}>" +
            $"<div class=\"zenbenorLoading\" {CssScope}><img src=\"/images/zenbenor.png\" style=\"width: 225px;\" {CssScope}></div>" +
            "</div></div>";

        /// <summary>
        /// Centred checkmark drawing, used only by DisplaySaved through AddFadeDialog.
        /// </summary>
        private static readonly string SavedDialogMarkup =
            $"<div class=\"modal-dialog modal-dialog-centered text-center\" role=\"document\" {CssScope}>" +
            $"<svg class=\"checkmark\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 52 52\" {CssScope}>" +
            $"<circle class=\"checkmark__circle\" cx=\"26\" cy=\"26\" r=\"25\" fill=\"none\" {CssScope}></circle>" +
            $"<path class=\"checkmark__check\" fill=\"none\" d=\"M14.1 27.2l7.1 7.2 16.7-16.8\" {CssScope}></path>" +
            "</svg></div>";

        /// <summary>
        /// Horizontal rule placed after entries in the hamburger menu.
        /// </summary>
        private static readonly string DividerMarkup = $"\n<hr {CssScope}>";

        /// <summary>
        /// Set at the end of Init even when Init fails, so Init does its work at most once per
        /// layout instance.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Source for the question currently awaited in ShowYesNoModal. YesNoModalPicked and the
        /// modal's close handler cancel it to end that wait. A new one is created for each
        /// question.
        /// </summary>
        private CancellationTokenSource _yesNoModalCancellation;
        private ActionBar _actionBar;
        private Selrora _selrora;
        /// <summary>
        /// Backing fields for the properties below whose setters request a render only on a real
        /// change.
        /// </summary>
        private bool _showFade;
        private bool _isLoading = false;
        private bool _accessDenied = false;
        private bool _isError = false;

        #endregion Fields

        #region Properties

        [Inject] private ZENBENOR ZENBENOR { get; set; }

        [Inject] private HttpClient Client { get; set; }

        [Inject] private NavigationManager Nav { get; set; }

        [Inject] private AuthStateProvider Auth { get; set; }

        [Inject] private API API { get; set; }

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>
        /// Chooses the icon drawn by BuildMessageBoxContent.
        /// </summary>
        private MessageBoxType MessageBoxDisplayType { get; set; } = MessageBoxType.None;

        private string MessageBoxHeader { get; set; } = "ZENBENOR";

        private string YesNoModalHeader { get; set; } = "ZENBENOR";

        /// <summary>
        /// Controls the full-page backdrop. The setter renders only when the value actually
        /// changes, so assigning the same value again costs nothing.
        /// </summary>
        private bool ShowFade
        {
            get => _showFade;

            set
            {
                if (_showFade == value) return;
                _showFade = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// When true, BuildRenderTree draws the modal loading dialog with its own backdrop in front
        /// of the page. Like ShowFade, it renders only on change.
        /// </summary>
        private bool IsLoading
        {
            get => _isLoading;

            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// The plain auto properties from here on do not render by themselves; the methods that set
        /// them call StateHasChanged explicitly.
        /// </summary>
        private bool ShowLoadingSpinner { get; set; }

        /// <summary>
        /// Shows the access-denied page instead of the content, unless IsError is also set.
        /// </summary>
        private bool AccessDenied
        {
            get => _accessDenied;

            set
            {
                if (_accessDenied == value) return;
                _accessDenied = value;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Shows the error page instead of everything else in the content area.
        /// </summary>
        private bool IsError
        {
            get => _isError;

            set
            {
                if (_isError == value) return;
                _isError = value;
                StateHasChanged();
            }
        }

        private bool ShowSaved { get; set; }

        private string MessageBoxText { get; set; }

        private bool DisplayMessageBox { get; set; }

        private string YesNoModalText { get; set; }

        private bool DisplayYesNoModal { get; set; }

        /// <summary>
        /// Value handed back by ShowYesNoModal: true or false from the buttons, or null when the
        /// modal is closed through its own close control.
        /// </summary>
        private bool? YesNoModalAnswer { get; set; }

        /// <summary>
        /// Only swaps the hamburger menu's fade-in and fade-out classes; the menu itself is always
        /// in the tree.
        /// </summary>
        private bool ShowHamMenu { get; set; }

        private bool ShowActionBar { get; set; }

        private bool ShowSelrora { get; set; }

        public ActionBar ActionBar => _actionBar;

        public Selrora Selrora => _selrora;

        #endregion Properties

        #region Methods

        public void Dispose()
        {
            // Removes the handler added in OnInitialized, so the ZENBENOR service no longer holds a
            // reference to this layout.
            ZENBENOR.OnChange -= StateHasChanged;
        }

        /// <summary>
        /// Pairs with Dispose. While subscribed, any OnChange raised by the service re-renders this
        /// layout.
        /// </summary>
        protected override void OnInitialized()
        {
            ZENBENOR.OnChange += StateHasChanged;

            // Registers this layout with the ZENBENOR service.
            ZENBENOR.SetBase(this);
        }

        /// <summary>
        /// Fetches the token, initialises API and ZENBENOR, and shows the loading overlay
        /// meanwhile; later calls return at once. A failure is logged and rethrown wrapped as
        /// "Failed to load". The finally block still marks the layout initialised and clears
        /// IsLoading, so calling Init again after a failure does nothing.
        /// </summary>
        public async Task Init()
        {
            if (_initialized)
            {
                return;
            }

            IsLoading = true;

            try
            {
                // Steps run in this order: the token is fetched first, then API is initialised
                // with Auth, and only then is the initialised API handed to ZENBENOR.Init.
                await Auth.GetTokenAsync();
                await API.Init(Client, Nav, Auth);
                ZENBENOR.Init(Nav, API, JS);
            }
            catch (Exception ex)
            {
                ex.Log();
                throw new Exception("Failed to load", ex);
            }
            finally
            {
                // Renders the new state first. Setting IsLoading to false then triggers a second
                // render through its setter, because it was set to true above.
                StateHasChanged();
                _initialized = true;
                IsLoading = false;
            }
        }

        /// <summary>
        /// Shows the loading image in a fade dialog over the backdrop until CloseLoadingSpinner
        /// runs. The explicit render is needed because ShowLoadingSpinner is a plain property.
        /// </summary>
        public void DisplayLoadingSpinner()
        {
            ShowLoadingSpinner = true;
            ShowFade = true;
            StateHasChanged();
        }

        public void CloseLoadingSpinner()
        {
            ShowLoadingSpinner = false;
            ShowFade = false;
            StateHasChanged();
        }

        /// <summary>
        /// Shows the checkmark over the backdrop for two seconds, then hides both. The returned
        /// task completes only after they are hidden.
        /// </summary>
        public async Task DisplaySaved()
        {
            ShowSaved = true;
            ShowFade = true;
            StateHasChanged();

            await Task.Delay(TimeSpan.FromSeconds(2));

            ShowSaved = false;
            ShowFade = false;
            StateHasChanged();
        }

        /// <summary>
        /// Switches the full loading dialog and the backdrop together. Both setters render on
        /// change, so no explicit render is needed here.
        /// </summary>
        public void SetIsLoading(bool loading)
        {
            IsLoading = loading;
            ShowFade = loading;
        }

        /// <summary>
        /// While set, BuildRenderTree skips the page body and every dialog and shows only the error
        /// page, plus the backdrop if ShowFade is on.
        /// </summary>
        public void SetIsError(bool error)
        {
            IsError = error;
        }

        /// <summary>
        /// Takes effect only while IsError is false; it then replaces the body and dialogs with the
        /// access-denied page.
        /// </summary>
        public void SetAccessDenied(bool denied)
        {
            AccessDenied = denied;
        }

        /// <summary>
        /// The text is later rendered as a MarkupString, so any HTML in message is interpreted as
        /// markup, not shown as text.
        /// </summary>
        public void ShowMessageBox(string message, MessageBoxType type)
        {
            MessageBoxDisplayType = type;
            MessageBoxText = message;
            DisplayMessageBox = true;

            StateHasChanged();
        }

        /// <summary>
        /// Information is the default type. The ShowErrorMessage overloads use Error with the given
        /// text or with a generic text.
        /// </summary>
        public void ShowMessageBox(string message) => ShowMessageBox(message, MessageBoxType.Information);

        public void ShowErrorMessage(string message) => ShowMessageBox(message, MessageBoxType.Error);

        public void ShowErrorMessage() => ShowErrorMessage("Oops, something went wrong!");

        public async Task<bool?> ShowYesNoModal(string questionText) => await ShowYesNoModal(questionText, "ZENBENOR");

        /// <summary>
        /// Shows the question and suspends the caller until it is answered. A null or empty header
        /// falls back to "ZENBENOR". Example: clicking No calls YesNoModalPicked(false), which
        /// stores false and cancels the token; the delay throws, the catch absorbs it, and false is
        /// returned. Closing the modal instead returns null.
        /// </summary>
        public async Task<bool?> ShowYesNoModal(string questionText, string? header)
        {
            YesNoModalHeader = string.IsNullOrEmpty(header) ? "ZENBENOR" : header;
            YesNoModalText = questionText;
            ShowFade = true;
            DisplayYesNoModal = true;

            StateHasChanged();

            try
            {
                using (_yesNoModalCancellation = new CancellationTokenSource())
                {
                    // Waits with no timeout until YesNoModalPicked, or the modal's close control,
                    // cancels this token. The resulting TaskCanceledException is the normal way
                    // out of the wait, so it is swallowed below.
                    await Task.Delay(-1, _yesNoModalCancellation.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // silently ignore
            }

            // Read only after the wait ends, so it holds the value set by whichever handler
            // cancelled the token.
            return YesNoModalAnswer;
        }

        /// <summary>
        /// Called by the Yes and No buttons built in AddAnswerButton. The answer is stored before
        /// the cancellation, so ShowYesNoModal reads it when it resumes.
        /// </summary>
        public void YesNoModalPicked(bool answer)
        {
            YesNoModalAnswer = answer;
            ShowFade = false;
            DisplayYesNoModal = false;

            if (_yesNoModalCancellation.Token.CanBeCanceled)
            {
                _yesNoModalCancellation.Cancel();
            }

            StateHasChanged();
        }

        /// <summary>
        /// Wired to the hamburger icon in BuildLoggedInContent.
        /// </summary>
        private void ToggleHamMenu()
        {
            ShowHamMenu = !ShowHamMenu;
            StateHasChanged();
        }

        /// <summary>
        /// Fetches customers from the booking API and writes them as CSV with five columns. The
        /// bytes go as Base64 to the JavaScript function downloadFile, and the file name holds the
        /// current local date and time.
        /// </summary>
        private async Task GenerateConsentReport()
        {
            IEnumerable<Customer> customers = await ZENBENOR.API.BookingManagement.GetCustomersForMailChimp();

            var csvBytes = new CSVBuilder()
                .AddHeaders(new[] { "Email", "FirstName", "LastName", "Birthday", "Consent" })
                .AddRows(global::ZENBENOR.Shared.Ext.ToMailChimpCSVRow(customers))
                .Build();

            await JS.InvokeVoidAsync("downloadFile", $"report {DateTime.Now}.csv", Convert.ToBase64String(csvBytes));
        }

        /// <summary>
        /// Clears the stored token, then calls API.Auth.logoutAsync, then forces a full page load
        /// of /admin, which restarts the client app and its in-memory state.
        /// </summary>
        private async Task Logout()
        {
            await Auth.SetTokenAsync(null);
            await API.Auth.logoutAsync();
            Nav.NavigateTo("/admin", true);
        }

        /// <summary>
        /// Shortcut that never opens the task manager.
        /// </summary>
        public void ToggleActionBar(bool show)
        {
            ToggleActionBar(show, false);
        }

        /// <summary>
        /// showTaskManager is only passed on when show is true; hiding the bar makes no call on the
        /// action bar.
        /// </summary>
        public void ToggleActionBar(bool show, bool showTaskManager)
        {
            ShowActionBar = show;
            // Selrora is shown and hidden together with the action bar.
            ShowSelrora = show;

            if (show)
            {
                _actionBar.ShowTaskManagerModal(showTaskManager);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Forwards the booking id to whichever of the two components has been captured. Before the
        /// first logged-in render, both are null and the call does nothing.
        /// </summary>
        public void SetActionBarBookingID(int id)
        {
            if (_actionBar is not null)
                _actionBar.SetBookingID(id);
            if (_selrora is not null)
                _selrora.SetBookingID(id);
        }

        #endregion Methods

        #region Rendering

        /// <summary>
        /// Sequence numbers are fixed per call site, as Blazor's render-tree diffing expects, and
        /// each branch uses its own numbers. The output is an optional backdrop, then the error
        /// page, the access-denied page, or the normal overlays, dialogs and main content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, CssScope);

            // Drawn regardless of the error and access-denied branches below.
            if (ShowFade)
            {
                builder.AddMarkupContent(3, BackdropMarkup);
            }

            // IsError wins over AccessDenied. Either one replaces all dialogs and the page body.
            if (IsError)
            {
                builder.AddMarkupContent(4, StatusPageMarkup("fa-times-circle", "Oops, something went wrong!"));
            }
            else if (AccessDenied)
            {
                builder.AddMarkupContent(5, StatusPageMarkup("fa-hand-paper", "You do not have access to this area"));
            }
            else
            {
                // The loading dialog is drawn in front of the page, not in place of it; the modals
                // and Body below still render.
                if (IsLoading)
                {
                    builder.AddMarkupContent(6,
                        $"<div class=\"modal show\" tabindex=\"-1\" role=\"dialog\" style=\"display: block; z-index: 1000000000000;\" {CssScope}>" +
                        LoadingDialogMarkup + "</div>\n" + BackdropMarkup);
                }

                // Always emitted; ShowLoadingSpinner only decides its class and display style.
                AddFadeDialog(builder, 7, ShowLoadingSpinner, LoadingDialogMarkup);

                builder.OpenComponent<global::ZENBENOR.Client.Controls.ZENBENORModal>(8);
                builder.AddAttribute(9, "HeaderText", MessageBoxHeader);
                builder.AddAttribute(10, "AlwaysDisplayOnTop", true);
                builder.AddAttribute(11, "ShowModal", DisplayMessageBox);
                // Lets the message box hide itself and write that state back here.
                builder.AddAttribute(12, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => { DisplayMessageBox = value; }));
                builder.AddAttribute(13, "ModalContent", (RenderFragment)BuildMessageBoxContent);
                builder.CloseComponent();

                AddFadeDialog(builder, 14, ShowSaved, SavedDialogMarkup);

                builder.OpenComponent<global::ZENBENOR.Client.Controls.ZENBENORModal>(15);
                builder.AddAttribute(16, "AlwaysDisplayOnTop", true);
                builder.AddAttribute(17, "HeaderText", YesNoModalHeader);
                builder.AddAttribute(18, "HeaderTextChanged", EventCallback.Factory.Create<string>(this, value => { YesNoModalHeader = value; }));
                builder.AddAttribute(19, "ShowModal", DisplayYesNoModal);
                // Closed by its own close control, the question is answered with null.
                builder.AddAttribute(20, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => { DisplayYesNoModal = value; if (!value) { YesNoModalAnswer = null; ShowFade = false; _yesNoModalCancellation.Cancel(); } }));
                // The question text is rendered as raw markup.
                builder.AddAttribute(21, "ModalContent", (RenderFragment)(content => content.AddContent(0, (MarkupString)YesNoModalText)));
                builder.AddAttribute(22, "FooterContent", (RenderFragment)BuildYesNoFooter);
                builder.CloseComponent();

                builder.OpenElement(23, "main");
                builder.AddAttribute(24, CssScope);

                // Logged-out visitors get only Body inside an article, with no top bar, menu,
                // action bar or Selrora.
                if (ZENBENOR.IsLoggedIn)
                {
                    BuildLoggedInContent(builder);
                }
                else
                {
                    builder.OpenElement(25, "article");
                    builder.AddAttribute(26, CssScope);
                    builder.AddContent(27, Body);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Region 28 restarts sequence numbering at 0 inside, so the numbers here do not clash with
        /// those of BuildRenderTree.
        /// </summary>
        private void BuildLoggedInContent(RenderTreeBuilder builder)
        {
            builder.OpenRegion(28);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mainWrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "topNav");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, $"<img src=\"images/logo.png\" alt=\"ZENBENOR logo\" class=\"logoImage\" {CssScope}>");

            // Shows a test-data warning on the development environment. Otherwise an empty div
            // takes its place in the top bar.
            if (ZENBENOR.IsOnDev)
            {
                builder.AddMarkupContent(7, $"<span style=\"font-weight: 700; color: yellow; font-size: 14pt; margin-top:1vh; \" {CssScope}>Test Version &nbsp;&nbsp;&nbsp;***PLEASE DO NOT INPUT REAL DATA***</span>");
            }
            else
            {
                builder.AddMarkupContent(8, $"<div {CssScope}></div>");
            }

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "welcomeMessageWrapper");
            builder.AddAttribute(11, "style", "white-space: pre-line;");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, CssScope);
            builder.AddContent(15, "Welcome back, \u00A0 ");
            // Name of the signed-in user, read from the API's login data on each render.
            builder.AddContent(16, ZENBENOR.API.Login.DisplayName);
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n");
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "dateTimeMessage");
            builder.AddAttribute(20, CssScope);
            // Local long date at the time of rendering.
            builder.AddContent(21, DateTime.Now.ToLongDateString());
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(22, "\n");
            builder.OpenElement(23, "div");
            // Clicking the icon toggles the hamburger menu.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleHamMenu));
            builder.AddAttribute(25, CssScope);
            builder.AddMarkupContent(26, $"<span class=\"fal fa-bars hamburger\" {CssScope}></span>");
            builder.CloseElement();
            builder.AddMarkupContent(27, $"\n<div {CssScope}></div>");
            builder.CloseElement();

            builder.AddMarkupContent(28, "\n");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "bodyWrapper");
            builder.AddAttribute(31, CssScope);
            builder.AddContent(32, Body);
            builder.CloseElement();
            builder.AddMarkupContent(33, $"\n<div class=\"footerWrapper\" {CssScope}></div>");
            builder.CloseElement();

            builder.OpenElement(34, "div");
            // The menu stays in the tree; only its class switches between hamMenuFadeIn and
            // hamMenuFadeOut.
            builder.AddAttribute(35, "class", "hamMenu " + (ShowHamMenu ? "hamMenuFadeIn" : "hamMenuFadeOut"));
            builder.AddAttribute(36, CssScope);

            // Each role check adds one entry. Users and Access Control are labels with no click
            // handler, Consent Report and Vehicles are clickable, and Logout is always present.
            if (ZENBENOR.HasRole(Role.UserManagement))
            {
                builder.AddMarkupContent(37, MenuLabelMarkup("Users"));
            }

            if (ZENBENOR.HasRole(Role.AccessControl))
            {
                builder.AddMarkupContent(38, MenuLabelMarkup("Access Control"));
            }

            if (ZENBENOR.HasRole(Role.ConsentReport))
            {
                AddMenuItem(builder, 39, "Generate Consent Report", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateConsentReport));
                builder.AddMarkupContent(40, DividerMarkup);
            }

            if (ZENBENOR.HasRole(Role.Vehicles))
            {
                // forceLoad false keeps the running app, and replace false adds a browser history
                // entry.
                AddMenuItem(builder, 41, "Vehicles", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("oraadmin/vehicles", false, false)));
                builder.AddMarkupContent(42, DividerMarkup);
            }

            AddMenuItem(builder, 43, "Logout", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
            builder.CloseElement();

            // Two-way binding: the action bar can hide itself through ShowActionBarChanged.
            builder.OpenComponent<ActionBar>(44);
            builder.AddAttribute(45, "ShowActionBar", ShowActionBar);
            builder.AddAttribute(46, "ShowActionBarChanged", EventCallback.Factory.Create<bool>(this, value => { ShowActionBar = value; }));
            // _actionBar and _selrora stay null until the logged-in content has rendered once.
            // SetActionBarBookingID checks for that.
            builder.AddComponentReferenceCapture(47, value => { _actionBar = (ActionBar)value; });
            builder.CloseComponent();

            builder.AddMarkupContent(48, "\n");
            builder.OpenComponent<Selrora>(49);
            builder.AddAttribute(50, "ShowSelrora", ShowSelrora);
            builder.AddAttribute(51, "ShowSelroraChanged", EventCallback.Factory.Create<bool>(this, value => { ShowSelrora = value; }));
            builder.AddComponentReferenceCapture(52, value => { _selrora = (Selrora)value; });
            builder.CloseComponent();

            builder.CloseRegion();
        }

        /// <summary>
        /// Only Information and Error add an icon. Any other type, such as None, shows just the
        /// line breaks and the text.
        /// </summary>
        private void BuildMessageBoxContent(RenderTreeBuilder builder)
        {
            switch (MessageBoxDisplayType)
            {
                case MessageBoxType.Information:
                    builder.AddMarkupContent(0, $"<span class=\"fal fa-info-circle\" style=\"font-size: xx-large;\" {CssScope}></span>");
                    break;

                case MessageBoxType.Error:
                    builder.AddMarkupContent(1, $"<span class=\"fal fa-exclamation-circle faRed\" style=\"font-size: xx-large;\" {CssScope}></span>");
                    break;
            }

            builder.AddMarkupContent(2, $"<br {CssScope}><br {CssScope}>\n");
            builder.AddContent(3, (MarkupString)MessageBoxText);
        }

        /// <summary>
        /// Places No in grid column 1 and Yes in column 2.
        /// </summary>
        private void BuildYesNoFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid");
            builder.AddAttribute(2, CssScope);
            AddAnswerButton(builder, 3, 1, "btn btn-outline-secondary", "No", false);
            builder.AddMarkupContent(4, "\n");
            AddAnswerButton(builder, 5, 2, "btn btn-success", "Yes", true);
            builder.CloseElement();
        }

        /// <summary>
        /// Each button sits in its own region, so both calls can reuse inner numbers 0 to 9. The
        /// click lambda captures answer, so each button passes its own false or true to
        /// YesNoModalPicked.
        /// </summary>
        private void AddAnswerButton(RenderTreeBuilder builder, int sequence, int column, string cssClass, string text, bool answer)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", $"grid-column: {column};");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", cssClass);
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "role", "button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => YesNoModalPicked(answer)));
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, text);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits the dialog whether or not it is visible. Example: visible true gives class "modal
        /// fade show" and display block; false gives "modal fade " and display none, so the element
        /// stays in the DOM but hidden.
        /// </summary>
        private static void AddFadeDialog(RenderTreeBuilder builder, int sequence, bool visible, string innerMarkup)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade " + (visible ? "show" : ""));
            builder.AddAttribute(2, "tabindex", "-1");
            builder.AddAttribute(3, "role", "dialog");
            builder.AddAttribute(4, "style", "display: " + (visible ? "block" : "none") + "; z-index: 1000000000000;");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, innerMarkup);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Clickable menu entry in its own region, so callers pass only one outer sequence number.
        /// </summary>
        private static void AddMenuItem(RenderTreeBuilder builder, int sequence, string text, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "hamMenuItem");
            builder.AddAttribute(2, "onclick", onClick);
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Label followed by a divider, used for role entries that have no action.
        /// </summary>
        private static string MenuLabelMarkup(string text) =>
            $"<span class=\"hamMenuItem\" {CssScope}>{text}</span>" + DividerMarkup;

        /// <summary>
        /// Full-page card with a Font Awesome icon and a heading, used for the error and
        /// access-denied states. icon and message are inserted into the markup as given, without
        /// escaping.
        /// </summary>
        private static string StatusPageMarkup(string icon, string message) =>
            $"<div class=\"container\" style=\"height: 100vh !important;\" {CssScope}>" +
            $"<div class=\"row h-75 justify-content-center align-items-center\" {CssScope}>" +
            $"<div class=\"card col-md-4\" style=\"border: none;\" {CssScope}>" +
            $"<div class=\"card-body align-self-center\" {CssScope}>" +
            $"<div style=\"text-align: center; margin-top: 25px;\" {CssScope}><span class=\"fa {icon}\" style=\"color: #d06079; font-size: 100px;\" {CssScope}></span></div>\n" +
            $"<br {CssScope}><br {CssScope}><br {CssScope}>\n" +
            $"<h3 style=\"text-align: center;\" {CssScope}>{message}</h3><p {CssScope}></p>" +
            "</div></div></div></div>";

        #endregion Rendering
    }
}
