/*
 * Runs the booking admin landing page. It loads option lists and the booking list for the selected
 * overview tab, locks bookings on the server before opening them as tabs, and switches between
 * those tabs and the landing list. Each open booking is a ModelBooking in Models, and Model is the
 * one on screen; the GoTo methods clear every section flag, set one, and load that section into
 * Model. After init, two 30-second timers recalculate task due lapses and poll landing alerts, a
 * 60-second timer autosaves the shown booking, and a SignalR hub turns new enquiries into browser
 * notifications. Dispose stops the timers, detaches the hub close handler and disposes every open
 * model.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;
using System.Threading;

namespace ZENBENOR.Client.Pages.Bookings;

[Authorize]
[Route("/oraadmin")]
public partial class BookingsLanding : IDisposable
{
    /// <summary>
    /// Injected application service that the page uses for navigation, access checks, API calls and
    /// the shared base UI (spinner, modals, action bar, messages).
    /// </summary>
    [Inject] global::ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }
    /// <summary>
    /// Used here only to focus the new booking modal; other script calls go through ZENBENOR.JS.
    /// </summary>
    [Inject] IJSRuntime JS { get; set; }

    //subscriptions
    private System.Timers.Timer _taskDueTimer;
    /// <summary>
    /// Stopped while an alerts poll is in flight and restarted in its finally block, so polls never
    /// overlap. Dispose sets it to null so a poll that finishes after disposal does not restart it.
    /// </summary>
    private System.Timers.Timer _alertsTimer;
    /// <summary>
    /// Follows the same stop, work, restart pattern as the alerts timer, and is also nulled in
    /// Dispose.
    /// </summary>
    private System.Timers.Timer _autoSave;
    private System.Timers.Timer _removal;
    /// <summary>
    /// True only while an autosave is running; StateHasChanged is called on both sides so the
    /// markup can show it.
    /// </summary>
    private bool AutoSaveRunning { get; set; }
    /// <summary>
    /// Built and started at the end of OnInitializedAsync; if building throws, it stays null and
    /// Dispose skips it.
    /// </summary>
    private HubConnection _hub;
    private bool _loadingStarted = false;

    /// Current Tab state
    TabType CurrentTab { get; set; } = TabType.Landing;
    /// <summary>
    /// The booking shown when CurrentTab is Booking. ChangeTab picks it from Models, and
    /// SaveAndExit and CloseTab set it back to null after removing it.
    /// </summary>
    ModelBooking Model { get; set; }

    //booking overview pages
    private bool ShowOverviewPage { get; set; } = false;
    /// <summary>
    /// These flags and ShowOverviewPage are all cleared by CloseAllPages before a GoTo method sets
    /// one, so one section of the shown booking is displayed at a time.
    /// </summary>
    private bool ShowRequirementsPage { get; set; } = false;
    private bool ShowHireDetails { get; set; } = false;
    private bool ShowPayments { get; set; } = false;
    private bool ShowDrivers { get; set; } = false;
    private bool ShowAdditionalInfo { get; set; } = false;
    private bool ShowSubs { get; set; } = false;
    private bool ShowStories { get; set; } = false;

    //new booking modal
    private bool ShowNewBookingModal { get; set; } = false;

    /// <summary>
    /// Cleared by Cancel and after a successful Save, together with the other new booking modal
    /// fields.
    /// </summary>
    private string CustomerSearchTerm { get; set; } = "";
    private bool ShowCustomerDetails { get; set; } = false;
    public bool ShowCreateNewCustomerButton { get; set; } = false;
    /// <summary>
    /// Reset to false by Cancel.
    /// </summary>
    private bool NewBookingFromEnquiry { get; set; } = false;

    private bool AddressDetailsCompleted { get; set; } = false;

    /// Search
    private string SearchTerm { get; set; } = "";

    /// Filter bookings by user
    private int? SelectedUser { get; set; } = null;


    /// Closure Request Modal
    private bool ShowClosureRequestModal { get; set; } = false;
    private int? SelectedClosureReason { get; set; } = null;
    private string ClosureRequestNotes { get; set; } = "";

    /// Reverse closure
    private bool ShowReverseClosureModal { get; set; } = false;
    private string ReverseClosureNotes { get; set; } = "";

    /// <summary>
    /// True when at least one of the five alert flags below is set; those flags change only on a
    /// successful alerts poll.
    /// </summary>
    private bool AnyAlerts
    {
        get
        {
            if (OutstandingInitialContacts) { return true; }
            if (OutstandingReArrangements) { return true; }
            if (OutstandingHandlerReviewFeedbacks) { return true; }
            if (CollectionIssues) { return true; }
            if (LicenceDataReceived) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Overwritten only when the alerts poll returns OK; a failed or throwing poll leaves the
    /// previous values in place.
    /// </summary>
    private bool OutstandingInitialContacts { get; set; } = false;
    private bool OutstandingReArrangements { get; set; } = false;
    private bool OutstandingHandlerReviewFeedbacks { get; set; } = false;
    private bool CollectionIssues { get; set; } = false;
    private bool LicenceDataReceived { get; set; } = false;

    /// HandlerReview
    private bool ShowHandlerReviewRequest { get; set; } = false;
    private string HandlerReviewNotes { get; set; } = "";

    /// Filters
    private bool BookingsExpanded { get; set; } = true;
    private bool StatusExpanded { get; set; } = true;
    private bool ReviewExpanded { get; set; } = true;
    private bool TasksExpanded { get; set; } = true;
    private bool LeadCategoryExpanded { get; set; } = true;

    //sort
    private SortByEnum currentSortSelection { get; set; } = SortByEnum.InitialDateDesc;

    private bool ShowEnquiryModal { get; set; } = false;
    /// <summary>
    /// Filled by OpenBooking when the clicked row is an enquiry, and shown in the enquiry modal
    /// instead of opening a tab.
    /// </summary>
    private Enquiry? Enquiry { get; set; }


    LeadCategory? NewEnqLeadCategory { get; set; }

    /// <summary>
    /// Runs in three stages: access checks, option lists, bookings and tab counts; then, only if
    /// option lists loaded, the offer to reopen bookings left open last session; then timers and
    /// the hub. A return inside the first try skips all later stages, timers included. An exception
    /// there only skips the reopen offer.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ZENBENOR.Base.Init();
        await ZENBENOR.JS.InvokeVoidAsync("startAOS");

        /// Load up some stuff
        ZENBENOR.Base.SetIsLoading(true);
        // Set only after the option lists load and Other has been moved, so any failure before
        // that also skips the reopen step.
        bool loaded = false;
        try
        {
            /// If the user is a handler,redirect to /callview
            if (ZENBENOR.HasAccessGroup(AccessGroups.Handler))
            {
                // Handlers are redirected with a forced reload before the login and role checks
                // run.
                ZENBENOR.Nav.NavigateTo("/oraadmin/calview", true);
                return;
            }
            if (!ZENBENOR.IsLoggedIn) { ZENBENOR.Nav.NavigateTo("/"); return; }
            // Users without the booking management role stay on the page with the access denied
            // state set, and no data is loaded.
            if (!ZENBENOR.HasRole(Role.BookingManagement)) { ZENBENOR.Base.SetAccessDenied(true); return; }

            /// Get option values
            await ZENBENOR.API.OptionValues.GetOptionValuesAsync(new[]{
                "Referral From",
                "InquiryPath",
                "Occupation",
                "FileType",
                "BorI",
                "Sector",
                "RelationshipToWheelchairUser",
                "ReasonForHire"
            });

            // Each list is read one at a time after the batch request; Sectors is fetched with the
            // plural call and kept in that form.
            InquiryPathAnswers = await ZENBENOR.API.OptionValues.GetOptionValueAsync("InquiryPath");
            MethodOfReferralAnswers = await ZENBENOR.API.OptionValues.GetOptionValueAsync("Referral From");
            Occupations = await ZENBENOR.API.OptionValues.GetOptionValueAsync("Occupation");
            FileTypes = await ZENBENOR.API.OptionValues.GetOptionValueAsync("FileType");
            BusOrInd = await ZENBENOR.API.OptionValues.GetOptionValueAsync("BorI");
            Sectors = await ZENBENOR.API.OptionValues.GetOptionValuesAsync(new[] { "Sector" });
            RelationshipToWheelchairUsers = await ZENBENOR.API.OptionValues.GetOptionValueAsync("RelationshipToWheelchairUser");
            ReasonsForHire = await ZENBENOR.API.OptionValues.GetOptionValueAsync("ReasonForHire");
            CreatedByUsers = await ZENBENOR.API.OptionValues.GetAllUsernamesAsOptionValues();

            /// We want to push "other" to the bottom of the methods of referal
            /// Since it needs to show other user screens options such as sales rep chosen
            var OtherAnswerOption = MethodOfReferralAnswers.First(x => x.DisplayValue == "Other");
            // Removing and re-adding moves Other to the end: [Other, Email, Phone] becomes [Email,
            // Phone, Other]. First throws if no option shows "Other", and the catch below marks
            // the page as in error.
            MethodOfReferralAnswers.Remove(OtherAnswerOption);
            MethodOfReferralAnswers.Add(OtherAnswerOption);

            loaded = true;

            // Customer detail edits are copied onto the open booking through ClientDetailsUpdated.
            ZENBENOR.Base.Selrora.CustomerDetails.ClientDetailsUpdated = EventCallback.Factory.Create<Customer>(this, ClientDetailsUpdated);

            // The landing list starts with whatever CurrentBookingOverviewTab holds; tab counts
            // are loaded separately for the tab headers.
            Bookings = await ZENBENOR.API.BookingManagement.GetBookingsByFilter(CurrentBookingOverviewTab);
            TabCounts = await ZENBENOR.API.BookingManagement.GetTabCountsAsync();
        }
        catch (Exception ex) { Ext.Log(ex); ZENBENOR.Base.SetIsError(true); }
        finally { ZENBENOR.Base.SetIsLoading(false); StateHasChanged(); }

        if (loaded)
        {
            /// The following tries to find ore-opens tabs for the user and preserve them.
            /// If not, it will block other users from using the booking.
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                var openBookings = await ZENBENOR.API.BookingManagement.CheckForOpenBookingsAsync();
                if (openBookings.Any())
                {
                    // The result is nullable: only an explicit No removes the locks, while Yes or
                    // a dismissed modal (null) reopens every listed booking.
                    bool? reopen = await ZENBENOR.Base.ShowYesNoModal($"WARNING - {openBookings.Count} booking tab/s are open from your previous session. Re-opening will block other user's access. Choose 'No' to reset or choose 'Yes' to re-open.");
                    if (reopen == false)
                    {
                        // Releases all of this user's locks at once, so none of the previous tabs
                        // are restored.
                        await ZENBENOR.API.BookingManagement.RemoveLocksAsync();
                    }
                    else
                    {
                        /// Now we are loading the bookings to the page
                        foreach (var bookingID in openBookings)
                        {
                            /// Create the model, and lock the booking
                            var model = new ModelBooking(bookingID, ZENBENOR);

                            /// Load up the booking basics
                            await model.LoadOverview();

                            /// Add it to the page
                            Models.Add(model);
                        }
                    }
                }
            }
            catch (Exception ex) { Ext.Log(ex); }
            finally { ZENBENOR.Base.CloseLoadingSpinner(); StateHasChanged(); }
        }

        /// Init time tracking stuff
        _taskDueTimer = new System.Timers.Timer();
        // Every 30 seconds, recalculates the due lapse on each landing row.
        _taskDueTimer.Interval = TimeSpan.FromSeconds(30).TotalMilliseconds;
        _taskDueTimer.Elapsed += _taskDueTimer_Elapsed;
        _taskDueTimer.Start();
        _alertsTimer = new System.Timers.Timer();
        // Every 30 seconds, polls the landing alerts.
        _alertsTimer.Interval = TimeSpan.FromSeconds(30).TotalMilliseconds;
        _alertsTimer.Elapsed += _alertsTimer_Elapsed;
        _alertsTimer.Start();
        _autoSave = new System.Timers.Timer();
        // Every 60 seconds, autosaves the shown booking; ticks on the landing page do nothing.
        _autoSave.Interval = TimeSpan.FromSeconds(60).TotalMilliseconds;
        _autoSave.Elapsed += _autoSave_Elapsed;
        _autoSave.Start();


        try
        {
            /// Build the signal socket
            _hub = new HubConnectionBuilder().WithUrl(ZENBENOR.Nav.ToAbsoluteUri("/bookingHub")).Build();

            /// Subscribe to events
            /// - New Booking notification
            _hub.On("NewEnquiry", async () =>
            {
                // A desktop notification is sent with a fixed title and an empty body; the page
                // data is not refreshed here.
                await ZENBENOR.JS.InvokeVoidAsync("sendNotification", "ZENBENOR - New Enquiry Submitted", ""); return;
            });

            /// connection lost stuff...
            _hub.Reconnecting += _hub_Reconnecting;
            // Reconnecting shows the spinner and Reconnected hides it; Closed tries a restart.
            _hub.Reconnected += _hub_Reconnected;
            _hub.Closed += _hub_Closed;

            // A failed start is only logged, and initialisation still completes without live
            // notifications.
            await _hub.StartAsync();

        }
        catch (Exception ex)
        {
            Ext.Log(ex);
        }



    }





    /// <summary>
    /// Stops and unhooks each timer before disposing it, so no Elapsed handler is attached once the
    /// component is gone.
    /// </summary>
    public void Dispose()
    {
        if (_taskDueTimer != null)
        {
            _taskDueTimer.Stop();
            _taskDueTimer.Elapsed -= _taskDueTimer_Elapsed;
            _taskDueTimer.Dispose();
        }
        if (_alertsTimer != null)
        {
            _alertsTimer.Stop();
            _alertsTimer.Elapsed -= _alertsTimer_Elapsed;
            _alertsTimer.Dispose();
            // Nulling lets an alerts poll that is still awaiting see that the page is gone and
            // skip its restart.
            _alertsTimer = null;
        }
        if (_autoSave != null)
        {
            _autoSave.Stop();
            _autoSave.Elapsed -= _autoSave_Elapsed;
            _autoSave.Dispose();
            _autoSave = null;
        }
        if (_hub != null)
        {
            // The close that disposing causes is not restarted.
            _hub.Closed -= _hub_Closed;
            // Disposal also disposes the connection, which is why the Closed handler was taken off
            // first.
            _hub.DisposeAsync();
        }
        // Every open booking model is disposed, not only the one on screen.
        Models.ForEach(x => x.Dispose());
    }

    /// <summary>
    /// Shows the spinner while the hub reconnects; _hub_Reconnected hides it again.
    /// </summary>
    private Task _hub_Reconnecting(Exception? arg)
    {
        ZENBENOR.DisplayLoadingSpinner();
        return Task.CompletedTask;
    }

    private Task _hub_Reconnected(string? arg)
    {
        ZENBENOR.CloseLoadingSpinner();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Makes one restart attempt each time the connection closes. Any start error is logged, and
    /// the user is asked to refresh only if the hub is still not connected afterwards.
    /// </summary>
    private async Task _hub_Closed(Exception? arg)
    {
        try
        {
            await _hub.StartAsync();
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
        }
        if (_hub.State != HubConnectionState.Connected)
        {
            ZENBENOR.Base.ShowErrorMessage("Connection lost, please refresh");
        }
        return;
    }

    /// <summary>
    /// Registered on the task manager by ChangeTab. Events for any booking other than the one shown
    /// are ignored.
    /// </summary>
    private async Task TaskCompleted(TaskCompletedEventData data)
    {
        if (data.BookingID != Model.Booking.Id) { return; }

        switch (data.TaskType)
        {
            case TaskType.AddCar:
                // Adding a car or extra drivers changes hire details, so they are reloaded with
                // true; other task types cause no reload.
                await Model.LoadHireDetails(true);
                break;
            case TaskType.AddAdditionalDrivers:
                await Model.LoadHireDetails(true);
                break;
        }
    }

    /// <summary>
    ///  We need to track timeouts, for this we are using a timer
    /// </summary>
    private void _taskDueTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            // Runs on the timer's thread. StateHasChanged sits in finally so the list re-renders
            // even when a recalculation throws.
            Bookings.ForEach(x => x.CalcTaskDueLapse());
        }
        catch (Exception ex) { Ext.Log(ex); }
        finally { StateHasChanged(); }
    }

    /// <summary>
    /// An async void handler, so errors must be caught here; the timer is stopped first so the next
    /// 30-second wait begins only after this poll ends.
    /// </summary>
    private async void _alertsTimer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        if (_alertsTimer != null)
        {
            _alertsTimer.Stop();
        }
        try
        {
            APIRespGetLandingAlerts? alerts = await ZENBENOR.API.BookingManagement.GetLandingAlertsAsync();
            // Flags are copied only when the outcome is OK.
            if (alerts.Outcome == APIResponse.OK)
            {
                OutstandingInitialContacts = alerts.OutstandingInitialContacts;
                OutstandingReArrangements = alerts.OutstandingReArrangements;
                OutstandingHandlerReviewFeedbacks = alerts.OutstandingHandlerReviewFeedbacks;
                CollectionIssues = alerts.CollectionIssues;
                LicenceDataReceived = alerts.LicenceDataReceived;
            }
            // Returning inside try still runs the finally block, so the timer restarts on every
            // path.
            return;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
        }
        finally
        {
            if (_alertsTimer != null)
            {
                _alertsTimer.Start();
            }
        }
    }

    /// <summary>
    /// Saves the shown booking in the background every 60 seconds while a booking tab is open.
    /// </summary>
    private async void _autoSave_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        /// dont do anything if no tab is open
        if (CurrentTab == TabType.Landing) { return; }

        if (_autoSave != null) { _autoSave.Stop(); }
        AutoSaveRunning = true;
        StateHasChanged();

        try
        {
            // Autosave passes true and ignores the result, unlike SaveAndExit, which passes false
            // and stops on failure.
            await Model.Save(true);
        }
        catch (Exception ex) { Ext.Log(ex); }
        finally
        {
            if (_autoSave != null) { _autoSave.Start(); }
            AutoSaveRunning = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Wired in OnInitializedAsync; copies edited customer details onto the booking on screen and
    /// does nothing when no booking is open.
    /// </summary>
    private void ClientDetailsUpdated(Customer customer)
    {
        if (Model?.Booking != null)
        {
            Model.Booking.Customer = customer;
        }
    }

    /// <summary>
    /// Can be used to open a booking, or jump to the booking if its already open in a tab
    /// </summary>
    /// <param name="bookingID"></param>
    /// <returns></returns>
    private async Task OpenBooking(int bookingID, int enquiryID)
    {
        ZENBENOR.Base.DisplayLoadingSpinner();

        bool changeTab = false;
        try
        {
            /// We need to open the enquiry
            if (GetBookingsList().Any(x => x.EnquiryID == enquiryID && x.IsEnquiry))
            {
                // Whether a row is an enquiry comes from the list currently on screen, which is
                // FilteredBookings on the Search tab. Save passes 0 as enquiryID, so a new booking
                // lands here only if a listed enquiry row has EnquiryID 0.
                Enquiry = await ZENBENOR.API.BookingManagement.GetEnquiryAsync(enquiryID);
                // The outcome is read from the API service after the call, not from the returned
                // enquiry.
                if (ZENBENOR.API.BookingManagement.Outcome != APIResponse.OK)
                {
                    ZENBENOR.Base.ShowErrorMessage(); return;
                }
                ShowEnquiryModal = true;
                // Returning inside try still runs finally, but changeTab is false, so only the
                // spinner is closed.
                return;
            }

            /// Go to tab if already open
            if (Models.Any(x => x.Booking.Id == bookingID))
            {
                /// Jump to tab
                ChangeTab(bookingID);
                // ChangeTab is called directly, and changeTab stays false so finally does not
                // switch again.
                return;
            }

            /// Lock the booking
            APIRespLockBooking lockOutcome = await ZENBENOR.API.BookingManagement.LockBookingAsync(bookingID);


            // Only Error and AlreadyLocked are handled. Any other outcome falls through and opens
            // the booking; an AlreadyLocked prompt opens it only when answered yes.
            switch (lockOutcome.LockOutcome)
            {
                /// Error, something went wrong locking the booking
                case LockBookingOutcome.Error:
                    // The booking is not opened, and no model is created when locking fails.
                    ZENBENOR.Base.ShowErrorMessage();
                    return;

                /// Already open, either as the same user who may have accidently closed the tab, or as another user
                case LockBookingOutcome.AlreadyLocked:
                    // LockedBy names the current holder; that holder may be this same user from
                    // another tab or session.
                    bool? outcome = await ZENBENOR.Base.ShowYesNoModal("The booking is locked by " + lockOutcome.LockedBy.DisplayName + " Do you want to kick them out?");
                    if (outcome == true)
                    {
                        // Kick other user out
                        await ZENBENOR.API.BookingManagement.RemoveLockOnBookingAsync(bookingID);
                        await ZENBENOR.API.BookingManagement.LockBookingAsync(bookingID);
                        ZENBENOR.Base.ShowMessageBox(lockOutcome.LockedBy.DisplayName + " will be kicked out!");
                    }
                    else
                    {
                        /// Take no action
                        return;
                    }
                    // Breaking out falls through to loading and opening the booking, as for any
                    // outcome not listed.
                    break;

            }


            /// Create the model, and lock the booking
            var model = new ModelBooking(bookingID, ZENBENOR);

            /// Load up the booking basics
            if (await model.LoadOverview())
            {
                /// Parse result
                Models.Add(model);
                // The tab is switched in finally only when the overview loaded and the model was
                // added to Models.
                changeTab = true;
            }
            else
            {
                // A failed overview load shows an error, and the model is not added to Models.
                ZENBENOR.Base.ShowErrorMessage();
            }
        }
        catch (Exception ex) { Ext.Log(ex); ZENBENOR.Base.ShowErrorMessage(); return; }
        finally
        {
            // Runs on every path, including the early returns for enquiries and open tabs.
            ZENBENOR.Base.CloseLoadingSpinner();

            // The action bar shows the task manager when the booking was opened from a task-style
            // list: ad hoc, pre delivery, collection, initial contact or handler tasks. Opening
            // from Collection tasks, for example, sets it to true.
            bool showTaskManager = false;
            if (CurrentBookingOverviewTab == BookingOverviewTab.AdHocTasks)
            {
                showTaskManager = true;
            }
            if (CurrentBookingOverviewTab == BookingOverviewTab.PreDeliveryTasks)
            {
                showTaskManager = true;
            }
            if (CurrentBookingOverviewTab == BookingOverviewTab.CollectionTasks)
            {
                showTaskManager = true;
            }
            if (CurrentBookingOverviewTab == BookingOverviewTab.InitalContact)
            {
                showTaskManager = true;
            }

            if (CurrentBookingOverviewTab == BookingOverviewTab.HandlerTasks)
            {
                showTaskManager = true;
            }


            // ChangeTab is what sets Model, so it must follow Models.Add.
            if (changeTab)
            {
                ChangeTab(bookingID, showTaskManager);
            }
        }


    }

    /// <summary>
    /// Only the Enter and Space codes open the row; other keys are ignored. The other keyboard
    /// handlers below use the same test.
    /// </summary>
    private async Task OpenBookingKeyboardInput(KeyboardEventArgs e, int bookingID, int enquiryID)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await OpenBooking(bookingID, enquiryID);
        }
    }

    /// <summary>
    /// Lets an open booking model ask the page to switch tabs; hooked up in ChangeTab.
    /// </summary>
    private void ChangeTabEvent(object sender, ChangeTabEventArgs e)
    {

        ChangeTab(e.BookingID, e.ShowTaskManager);
    }

    /// <summary>
    /// A booking ID selects its open model and shows its overview; null goes back to the landing
    /// list. Callers cannot await it because it returns void.
    /// </summary>
    private async void ChangeTab(int? bookingID, bool showTaskManager = false)
    {
        ZENBENOR.Base.DisplayLoadingSpinner();

        try
        {
            if (bookingID != null)
            {
                // First throws if the booking is not in Models; the catch logs it and shows an
                // error.
                Model = Models.First(x => x.Booking.Id == bookingID);
                CurrentTab = TabType.Booking;
                // Always opens on the overview section, which is reloaded from the model.
                GoToOverview();
                ZENBENOR.Base.SetActionBarBookingID((int)bookingID);
                // Each switch replaces the action bar's booking ID and task manager state.
                ZENBENOR.Base.ToggleActionBar(true, showTaskManager);
                // Taken off first, so a booking shown again is not handled twice.
                Model.ChangeTabEvent -= ChangeTabEvent;
                Model.CloseTabEvent -= CloseTab;
                Model.ChangeTabEvent += ChangeTabEvent;
                Model.CloseTabEvent += CloseTab;
                // Only the switch-to-landing branch stops this timer, and only for the model still
                // held in Model.
                Model.StartCheckTimer();
                // The callback is replaced on every switch and always points at this page's
                // TaskCompleted.
                ZENBENOR.Base.ActionBar.TaskManager.TaskCompletedEvent = EventCallback.Factory.Create<TaskCompletedEventData>(this, TaskCompleted);
            }
            else
            {
                if (Model != null)
                {
                    // Model is still set at this point, which is why callers null it only after
                    // ChangeTab(null).
                    Model.StopCheckTimer();
                }
                CurrentTab = TabType.Landing;
                ZENBENOR.Base.SetActionBarBookingID(0);
                ZENBENOR.Base.ToggleActionBar(false);

                // The landing list is refreshed on return so changes made in the tab show up.
                await FilterBookingsBySelectedTab(CurrentBookingOverviewTab, true);
            }
        }
        catch (Exception ex) { Ext.Log(ex); ZENBENOR.Base.ShowErrorMessage(); return; }
        finally { ZENBENOR.Base.CloseLoadingSpinner(); StateHasChanged(); }

    }

    private void ChangeTabKeyboardInput(KeyboardEventArgs e, int? bookingID, bool showTaskManager = false)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            ChangeTab(bookingID, showTaskManager);
        }
    }

    /// <summary>
    /// Saves first, and stops with the tab still open if the save reports false. It then closes the
    /// booking on the server, returns to landing, and removes and disposes the model.
    /// </summary>
    private async Task SaveAndExit()
    {
        try
        {
            if (await Model.Save(false) == false)
            {
                ZENBENOR.Base.ShowErrorMessage();
                return;
            }

            ZENBENOR.Base.DisplayLoadingSpinner();
            // Called after a successful save and before the model is removed.
            await ZENBENOR.API.BookingManagement.CloseBookingAsync(Model.Booking.Id);
            ChangeTab(null);
            StateHasChanged();
            /// Remove the booking from Models

            Models.Remove(Model);
            // The model is disposed only after it has left Models, and Model is cleared last.
            Model.Dispose();
            Model = null;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// Called when the shown model raises CloseTabEvent.
    /// </summary>
    private void CloseTab()
    {
        // The booking kicked out is the one another login took, which may not be the one shown.
        var kicked = Models.First(x => !String.IsNullOrEmpty(x.BookingAccessRemovedBy));
        // When the displaced booking is a background tab, it is removed and disposed without
        // leaving the current view.
        if (kicked != Model)
        {
            Models.Remove(kicked);
            kicked.Dispose();
            StateHasChanged();
            return;
        }
        // When the displaced booking is the one on screen, the same steps as SaveAndExit follow,
        // without saving or closing on the server.
        ChangeTab(null);
        StateHasChanged();
        /// Remove the booking from Models

        Models.Remove(Model);
        Model.Dispose();
        Model = null;
    }

    /// <summary>
    /// Clears all eight section flags and awaits nothing; the Task return only lets the GoTo
    /// methods await it.
    /// </summary>
    private async Task CloseAllPages()
    {
        ShowOverviewPage = false;
        ShowRequirementsPage = false;
        ShowHireDetails = false;
        ShowDrivers = false;
        ShowPayments = false;
        ShowAdditionalInfo = false;
        ShowSubs = false;
        ShowStories = false;
    }

    /// <summary>
    /// Each GoTo method clears the sections, sets its own flag, then loads that section into Model;
    /// this one also runs on every ChangeTab to a booking.
    /// </summary>
    private async Task GoToOverview()
    {
        await CloseAllPages();
        ShowOverviewPage = true;
        await Model.LoadOverview();
    }

    private async Task GoToOverviewKeyboardInput(KeyboardEventArgs e)
    {

        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToOverview();
        }
    }



    /// <summary>
    /// Shows and loads the requirements section.
    /// </summary>
    private async Task GoToRequirements()
    {
        await CloseAllPages();
        ShowRequirementsPage = true;
        await Model.LoadRequirements();
    }

    private async Task GoToRequirementsKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToRequirements();
        }
    }



    /// <summary>
    /// On the Search tab the filtered results are in use; every other tab uses Bookings.
    /// OpenBooking relies on this to find enquiry rows.
    /// </summary>
    private List<ModelLandingPage> GetBookingsList()
    {
        if (CurrentBookingOverviewTab == BookingOverviewTab.Search)
        {
            return FilteredBookings;
        }

        return Bookings;
    }

    /// <summary>
    /// Passes false, while TaskCompleted reloads hire details with true after car or driver tasks.
    /// </summary>
    private async Task GoToHireDetails()
    {
        await CloseAllPages();
        ShowHireDetails = true;
        await Model.LoadHireDetails(false);
    }

    private async Task GoToHireDetailsKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToHireDetails();
        }
    }

    /// <summary>
    /// Shows and loads the payments section, passing false.
    /// </summary>
    private async Task GoToPayments()
    {
        await CloseAllPages();
        ShowPayments = true;
        await Model.LoadPayments(false);
    }

    private async Task GoToPaymentsKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToPayments();
        }
    }

    private async Task GoToSubsKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToSubs();
        }
    }

    /// <summary>
    /// Shows and loads the drivers section, passing false.
    /// </summary>
    private async Task GoToDrivers()
    {
        await CloseAllPages();
        ShowDrivers = true;
        await Model.LoadDrivers(false);
    }

    private async Task GoToDriversKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToDrivers();
        }
    }

    /// <summary>
    /// Shows and loads the additional info section.
    /// </summary>
    private async Task GoToAdditionalInfo()
    {
        await CloseAllPages();
        ShowAdditionalInfo = true;
        await Model.LoadAdditionalInfo();
    }


    private async Task GoToAdditionalInfoKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToAdditionalInfo();
        }
    }

    /// <summary>
    /// Shows and loads the subscriptions section, passing false.
    /// </summary>
    private async Task GoToSubs()
    {
        await CloseAllPages();
        ShowSubs = true;
        await Model.LoadSubscriptions(false);
    }

    /// <summary>
    /// Shows and loads the stories section.
    /// </summary>
    private async Task GoToStories()
    {
        await CloseAllPages();
        ShowStories = true;
        await Model.LoadStories();
    }

    private async Task GoToStoriesKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await GoToStories();
        }
    }

    /// <summary>
    /// Returns the table caption for the current overview tab. Tabs without a case, such as Search
    /// or HandlerTasks, get an empty caption.
    /// </summary>
    private string GetBookingTableCaption()
    {
        switch (CurrentBookingOverviewTab)
        {
            case BookingOverviewTab.InitalContact: return "Inital Contact";
            case BookingOverviewTab.Rearrangement: return "Rearrangement";
            case BookingOverviewTab.HandlerRequest: return "Handler Request";
            case BookingOverviewTab.Portal: return "Booking Portal";
            case BookingOverviewTab.Admin: return "Booking Admin";
            case BookingOverviewTab.InUse: return "Booking In Use";
            case BookingOverviewTab.OutstandingPayments: return "Status Outstanding Payments";
            case BookingOverviewTab.Arranged: return "Status Arranged";
            case BookingOverviewTab.InHire: return "Status In Hire";
            case BookingOverviewTab.HireEnded: return "Status Hire Ended";
            case BookingOverviewTab.OnHold: return "Status On Hold";
            case BookingOverviewTab.Closed: return "Status Closed";
            case BookingOverviewTab.PGLead: return "Status PG Lead";
            case BookingOverviewTab.HandlerRequestReview: return "Review Handler Request";
            case BookingOverviewTab.ReviewForClosure: return "Review Review For Closure";
            case BookingOverviewTab.AdHocTasks: return "Tasks Ad Hoc";
            case BookingOverviewTab.PreDeliveryTasks: return "Tasks Pre Delivery";
            case BookingOverviewTab.CollectionTasks: return "Tasks Collection";

            default: return "";
        }
    }

    /// <summary>
    /// Sets defaults on the shared Booking before showing the modal. The create-case flag is off on
    /// dev, and the file type is set to 1192, the value for which Save requires an end date.
    /// </summary>
    private async Task OpenNewBookingModal()
    {
        Booking.CreateProclaimCase = !ZENBENOR.IsOnDev;
        Booking.FileTypeId = 1192;

        ShowNewBookingModal = true;

        // Focuses the element whose id is createBookingModal.
        await JS.InvokeVoidAsync("setFocus", "createBookingModal");

    }

    private async Task OpenNewBookingModalKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await OpenNewBookingModal();
        }
    }

    /// <summary>
    /// Resets every new booking field and closes the modal. It also sets the start date to now and
    /// empties both customer search result lists.
    /// </summary>
    private void Cancel()
    {
        Customer = new Customer();
        Booking = new Booking();
        Booking.StartDate = DateTime.Now;
        CustomerSearchTerm = "";
        ShowCreateNewCustomerButton = false;
        ShowCustomerDetails = false;
        ShowNewBookingModal = false;
        NewBookingFromEnquiry = false;
        Customers.Clear();
        MotabilityCustomers.Clear();
        AddressDetailsCompleted = false;
    }

    /// <summary>
    /// Checks the end date, creates the customer and booking, refreshes the landing list, resets
    /// the modal, and then opens the new booking.
    /// </summary>
    private async Task Save()
    {
        // For example, file type 1192 with no end date shows the message and sends nothing; other
        // file types may leave the end date empty.
        if (Booking.EndDate == null && Booking.FileTypeId == 1192)
        {
            ZENBENOR.Base.ShowErrorMessage("Please provide the end date");
            return;
        }

        bool success = false;
        Booking dbBooking = new Booking();
        ZENBENOR.Base.DisplayLoadingSpinner();

        try
        {
            dbBooking = await ZENBENOR.API.BookingManagement.CreateBookingAsync(Customer, Booking);
            // A null result counts as failure, as does an exception.
            success = dbBooking != null;
            if (success)
            {
                // Refreshed before the modal closes, so the new booking is already in the list.
                await FilterBookingsBySelectedTab(CurrentBookingOverviewTab, true);
            }
        }
        catch (Exception ex) { Ext.Log(ex); success = false; }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            if (success)
            {
                ShowNewBookingModal = false;
                Customer = new Customer();
                Booking = new Booking();
                CustomerSearchTerm = "";
                ShowCreateNewCustomerButton = false;
                ShowCustomerDetails = false;
                // The saved confirmation is awaited inside finally, so the booking opens only
                // after it completes.
                await ZENBENOR.Base.DisplaySaved();
            }
            else
            {
                ZENBENOR.Base.ShowErrorMessage();
            }
        }

        // Opening happens after the spinner is closed, because OpenBooking shows its own; passing
        // 0 as enquiryID keeps this out of the enquiry branch unless a listed enquiry has ID 0.
        if (success)
        {
            await OpenBooking(dbBooking.Id, 0);
        }

    }

}
