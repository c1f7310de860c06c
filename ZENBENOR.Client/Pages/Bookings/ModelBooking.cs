/*
 * Holds the client-side state for one booking screen, filled section by section through async
 * loaders that call the booking-management API. Each section has a "Loaded" property built from
 * whether its lists and objects are filled; the loaders use these to skip refetching, and Save
 * uses them to decide which sections to write back. Some loaders chain: hire details first ensure
 * the overview and requirements, payments ensure hire details, and subscriptions force a
 * hire-details reload. A 30-second timer polls for a case reference, newly started hires and lock
 * changes, and raises CloseTabEvent when another user takes the booking.
 */
using Microsoft.JSInterop;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Pages.Bookings
{
    public class ModelBooking : IDisposable
    {
        /// <summary>
        /// Used for fetches that can run before Booking is filled (overview, drivers, additional
        /// info); the other loaders read Booking.Id instead.
        /// </summary>
        private readonly int _bookingID;
        private readonly ZENBENOR.Client.Functions.ZENBENOR _zenbenor;
        /// <summary>
        /// Created lazily by StartCheckTimer and torn down by Dispose; it is null until the first
        /// start and again after disposal.
        /// </summary>
        private System.Timers.Timer _checkTimer;
        public delegate void ChangeTab(object sender, ChangeTabEventArgs e);
        public delegate void CloseTab();

        public bool ShowCreateProclaimCase { get; set; } = false;

        public List<OptionValue> Vehicles { get; set; } = new List<OptionValue>();
        public event ChangeTab ChangeTabEvent;
        public event CloseTab CloseTabEvent;
        public ChargesCalculator ChargesCalc { get; set; }

        public Booking? Booking { get; set; }

        public VehicleRate Rate { get; set; }

        public List<int> PreviousBookings { get; set; }

        #region overview

        public List<OptionValue> BookingStatuses { get; set; } = new List<OptionValue>();

        public List<OptionValue> ClosureReasons { get; set; } = new List<OptionValue>();

        public List<OptionValue> OnHoldReasons { get; set; } = new List<OptionValue>();

        public List<OptionValue> FileTypes { get; set; } = new List<OptionValue>();

        /// <summary>
        /// True only when a booking with a nonzero id, at least one vehicle, at least one status
        /// and a rate are all present. LoadOverview returns early when this holds, and Save writes
        /// the overview only when it does.
        /// </summary>
        public bool OverviewLoaded
        {
            get
            {
                if (Booking == null) { return false; }
                if (Booking.Id == 0) { return false; }
                if (!Vehicles.Any()) { return false; }
                if (!BookingStatuses.Any()) { return false; }
                if (Rate == null) { return false; }

                return true;
            }
        }

        #endregion

        #region requirements and hire details

        public BookingVehicleRequirement Requirements { get; set; } = new BookingVehicleRequirement();

        public List<OptionValue> Transmissions { get; set; } = new List<OptionValue>();
        public VehicleBooking ActiveVehicleBooking { get; set; }

        public Hire ActiveHire { get; set; }

        /// <summary>
        /// Only checks the requirements' BookingId, so a requirements object returned with
        /// BookingId 0 makes LoadRequirements fetch again on its next call.
        /// </summary>
        public bool RequirementsLoaded
        {
            get
            {
                if (Requirements.BookingId == 0) { return false; }
                if (!Vehicles.Any()) { return false; }
                if (!Transmissions.Any()) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Combines the overview and requirements checks only; whether hire data itself arrived is
        /// tracked separately by _hireDataLoaded.
        /// </summary>
        public bool HireDetailsLoaded
        {
            get
            {
                if (OverviewLoaded == false) { return false; }
                if (RequirementsLoaded == false) { return false; }
                return true;
            }
        }

        public bool StoriesLoaded { private set; get; }

        #endregion

        #region payments

        public List<VehicleBooking> VehicleBookings { get; set; } = new List<VehicleBooking>();

        public List<Hire> Hires { get; set; } = new List<Hire>();

        public List<int> PreDeliveriesDone { get; set; } = new List<int>();

        public List<MoneyTransaction> MoneyTransactions { get; set; } = new List<MoneyTransaction>();

        public List<OptionValue> TransactionFors { get; set; } = new List<OptionValue>();

        public List<OptionValue> TransactionBookings { get; set; } = new List<OptionValue>();

        public List<ModelOutstandingPayment> OutstandingPayments { get; set; } = new List<ModelOutstandingPayment>();

        /// <summary>
        /// Needs all four lists non-empty, so for a booking with no money transactions this stays
        /// false and LoadPayments fetches the payment data again on every call.
        /// </summary>
        public bool PaymentsLoaded
        {
            get
            {
                if (MoneyTransactions.Any() == false) { return false; }
                if (Hires.Any() == false) { return false; }
                if (TransactionFors.Any() == false) { return false; }
                if (TransactionBookings.Any() == false) { return false; }
                return true;
            }
        }

        #endregion

        #region drivers

        public List<Driver> Drivers { get; set; } = new List<Driver>();

        public List<OptionValue> Occupations { get; set; } = new List<OptionValue>();

        public List<OptionValue> Relationships { get; set; } = new List<OptionValue>();

        public Driver ClientDriverData { get; set; } = new Driver();

        /// <summary>
        /// Also gates the driver-confirmation step in Save, so those booking flags are only sent
        /// once drivers and both option lists have loaded.
        /// </summary>
        public bool DriversLoaded
        {
            get
            {
                if (Booking == null) { return false; }
                if (Booking.Id == 0) { return false; }
                if (Drivers.Any() == false) { return false; }
                if (Occupations.Any() == false) { return false; }
                if (Relationships.Any() == false) { return false; }
                return true;
            }
        }

        #endregion

        #region subscription

        /// <summary>
        /// Starts as an empty object, so the null check in SubscriptionsLoaded only fails if
        /// something assigns null; the list of payments is what usually keeps it false.
        /// </summary>
        public Subscription? Subscription { get; set; } = new Subscription();

        public MoneyTransaction? SubscriptionDeposit { get; set; }

        public List<SubscriptionPayment> SubscriptionPayments { get; set; } = new List<SubscriptionPayment>();

        public bool SubscriptionsLoaded
        {
            get
            {
                if (OverviewLoaded == false) { return false; }
                if (HireDetailsLoaded == false) { return false; }
                if (Subscription == null) { return false; }
                if (SubscriptionPayments.Any() == false) { return false; }
                return true;
            }
        }

        #endregion

        #region additional info

        public APIRespGetAddtionalInfo? AdditionalInfo { get; set; }

        /// <summary>
        /// Only checks that a booking with a nonzero id is present, not whether AdditionalInfo was
        /// fetched, so Save includes the additional-info step as soon as the booking is loaded.
        /// </summary>
        public bool AdditionalInfoLoaded
        {
            get
            {
                if (Booking == null) { return false; }
                if (Booking.Id == 0) { return false; }
                return true;
            }
        }

        #endregion

        #region story

        public List<Booking> StoryData { get; set; } = new List<Booking>();

        #endregion

        /// <summary>
        /// Filled by the timer from the lock lookup; a non-empty value means another user took the
        /// booking and the tab is closed.
        /// </summary>
        public string BookingAccessRemovedBy { get; set; }
        public int AmountOfBookingsForCustomer { get; set; }

        public ModelBooking(int bookingID, ZENBENOR.Client.Functions.ZENBENOR zenbenor)
        {
            _bookingID = bookingID;
            _zenbenor = zenbenor;
        }

        /// <summary>
        /// Unhooks the handler before disposing so an Elapsed callback queued on the pool cannot
        /// reach this object; nulling the field also lets a later StartCheckTimer build a fresh
        /// timer.
        /// </summary>
        public void Dispose()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Stop();
                _checkTimer.Elapsed -= _checkTimer_Elapsed;
                _checkTimer.Dispose();
                _checkTimer = null;
            }
        }

        /// <summary>
        /// Runs on a timer thread as async void, so every exception is caught and logged here. The
        /// timer is stopped first so a slow API round trip cannot overlap with the next 30-second
        /// tick.
        /// </summary>
        private async void _checkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_checkTimer != null) { _checkTimer.Stop(); }
            bool restartTimer = true;
            try
            {
                APIReqGetBookingUpdates request = new APIReqGetBookingUpdates();
                // Assumes Booking is loaded; the timer is only started after LoadOverview or
                // CreateProclaimCase, both of which work on a loaded booking.
                request.BookingID = Booking.Id;

                //check if for proclaim ref
                if (String.IsNullOrEmpty(Booking.ProclaimRef))
                {
                    request.CheckForRef = true;
                }

                // When several vehicle bookings lack a hire, the last one wins. Example: bookings
                // 5 and 7 with a hire only for 5 send 7 as the hire-start id.
                foreach (var vb in VehicleBookings)
                {
                    if (!Hires.Any(x => x.VehicleBookingId == vb.Id))
                    {
                        request.VehicleBookingHireStartID = vb.Id;
                    }
                }

                var resp = await _zenbenor.API.BookingManagement.GetBookingUpdatesAsync(request);

                if (request.CheckForRef && !string.IsNullOrEmpty(resp.ProclaimRef))
                {
                    Booking.ProclaimRef = resp.ProclaimRef;
                }

                // The hire is appended only when one was asked for and the response carries a real
                // id, so an empty reply leaves Hires unchanged.
                if (request.VehicleBookingHireStartID.HasValue && resp.Hire != null && resp.Hire.Id > 0)
                {
                    Hires.Add(resp.Hire);
                }

                BookingAccessRemovedBy = await _zenbenor.API.BookingManagement.GetBookingLockInformation(Booking.Id);
                // Being kicked out suppresses the restart in finally, so no further polling
                // happens for this tab.
                if (!String.IsNullOrEmpty(BookingAccessRemovedBy))
                {
                    CloseTabEvent?.Invoke();
                    restartTimer = false;
                    _zenbenor.Base.ShowErrorMessage("You were kicked out of the booking by " + BookingAccessRemovedBy);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // The restart check runs even after an exception, so a failed poll is retried on
                // the next interval unless the lock was lost.
                if (restartTimer == true)
                {
                    if (CheckTimerNeeded() == true)
                    {
                        _checkTimer?.Start();
                    }
                }
            }

        }

        /// <summary>
        /// Returns true while the booking has no case reference, while the first vehicle booking
        /// has no matching hire, or while no lock owner has been recorded. Because the last
        /// condition holds until a kick-out, polling continues until BookingAccessRemovedBy is set.
        /// </summary>
        private bool CheckTimerNeeded()
        {
            if (String.IsNullOrEmpty(Booking.ProclaimRef))
            {
                return true;
            }

            foreach (var vb in VehicleBookings)
            {
                if (!Hires.Any(x => x.VehicleBookingId == vb.Id))
                {
                    return true;
                }
                break;
            }

            if (String.IsNullOrEmpty(BookingAccessRemovedBy))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reuses an existing timer if there is one, so repeated calls do not stack extra Elapsed
        /// handlers.
        /// </summary>
        public void StartCheckTimer()
        {
            if (CheckTimerNeeded() == true)
            {
                if (_checkTimer == null)
                {
                    _checkTimer = new System.Timers.Timer();
                    // The interval is in milliseconds: 30 seconds gives 30000.
                    _checkTimer.Interval = TimeSpan.FromSeconds(30).TotalMilliseconds;
                    _checkTimer.Elapsed += _checkTimer_Elapsed;
                    _checkTimer.Start();
                }
                else
                {
                    _checkTimer.Start();
                }
            }
        }

        public void StopCheckTimer()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Stop();
            }
        }

        #region load data

        public async Task<bool> LoadOverview()
        {
            // Closure reasons are fetched before the early return, so a manager gets them even
            // when the overview was already loaded; they are fetched once while the list stays
            // empty.
            if (!ClosureReasons.Any() == true && _zenbenor.HasRole(Role.Manager))
            {
                ClosureReasons = await _zenbenor.API.OptionValues.GetOptionValueAsync("Closure Reason");
            }

            // Later calls return here without contacting the API once the overview fields are
            // filled.
            if (OverviewLoaded == true) { return true; }
            try
            {
                var response = await _zenbenor.API.BookingManagement.GetOverviewDataAsync(_bookingID);

                this.Booking = response.Booking;
                this.Vehicles = response.Vehicles.ToOVs();
                this.BookingStatuses = response.BookingStatuses;
                this.Rate = response.Rate;
                this.PreviousBookings = response.PreviousBookings;
                this.ShowCreateProclaimCase = response.ShowCreateProclaimCase;
                AmountOfBookingsForCustomer = response.BookingCountForCustomer;

                // A batch request for both lists is made before each one is read by name.
                await _zenbenor.API.OptionValues.GetOptionValuesAsync(new string[] { "OnHoldReason", "FileType" });
                OnHoldReasons = await _zenbenor.API.OptionValues.GetOptionValueAsync("OnHoldReason");
                FileTypes = await _zenbenor.API.OptionValues.GetOptionValueAsync("FileType");

                ChargesCalc = new ChargesCalculator();
                // With no end date the charges are worked out for a one-day span from the start
                // date, so a booking starting on a given morning is costed as if it ended the next
                // morning.
                if (this.Booking.EndDate.HasValue)
                {
                    ChargesCalc.CalcCharges(this.Booking.StartDate, this.Booking.EndDate.Value, this.Rate);
                }
                else
                {
                    ChargesCalc.CalcCharges(this.Booking.StartDate, this.Booking.StartDate.AddDays(1), this.Rate);
                }

                // Polling starts only when a case is requested but has no reference yet; the timer
                // then keeps checking until the reference appears.
                if (String.IsNullOrEmpty(this.Booking.ProclaimRef) && this.Booking.CreateProclaimCase == true)
                {
                    StartCheckTimer();
                }

                // The subscription data is loaded alongside the overview only for bookings whose
                // file type id is 1193. LoadSubscriptions calls LoadHireDetails, which calls
                // LoadOverview again; that inner call returns early because the overview fields
                // are already set by this point.
                if (Booking.FileTypeId == 1193 && !SubscriptionsLoaded)
                {
                    await LoadSubscriptions(false);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            // Returns the computed flag rather than true, so callers learn whether the fetch
            // actually filled every required part.
            return OverviewLoaded;
        }

        public async Task LoadRequirements()
        {
            // Runs after LoadOverview when called from LoadHireDetails, because it reads
            // Booking.Id rather than _bookingID.
            if (RequirementsLoaded == true) { return; }

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {
                this.Requirements = await _zenbenor.API.BookingManagement.GetRequirementsAsync(Booking.Id);
                // The outcome is read from the shared API object after the call, so it reflects
                // this request only if nothing else ran on it in between.
                if (_zenbenor.API.BookingManagement.Outcome != APIResponse.Good)
                {
                    _zenbenor.Base.ShowErrorMessage();
                }

                this.Transmissions = await _zenbenor.API.OptionValues.GetOptionValueAsync("Transmission");
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Set once the hire data has come, since HireDetailsLoaded tells only of the overview and
        /// requirements.
        /// </summary>
        private bool _hireDataLoaded;

        public async Task LoadHireDetails(bool forceReload = false)
        {
            // The overview and requirements loads below return quickly when already done, so a
            // forced reload refreshes only the hire data here.
            if (HireDetailsLoaded == true && _hireDataLoaded && forceReload == false) { return; }

            await LoadOverview();
            await LoadRequirements();

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {

                var response = await _zenbenor.API.BookingManagement.GetHireDataAsync(Booking.Id);

                // An empty response keeps whatever vehicle bookings were already held instead of
                // clearing them.
                if (response.VehicleBookings.Any())
                {
                    this.VehicleBookings = response.VehicleBookings;
                }

                // With no vehicle bookings the anticipated hire window falls back to the booking's
                // own start and end dates.
                if (this.VehicleBookings.Any() == false)
                {
                    Booking.AnticipatedHireStartDate = Booking.StartDate;
                    Booking.AnticipatedHireEndDate = Booking.EndDate;
                }
                else if (this.VehicleBookings.Any(x => x.ReasonId == (int)VehicleBookingReason.Hire))
                {
                    // Hire bookings take priority over reservations; among those of the chosen
                    // kind, the one with the latest end date becomes active.
                    this.ActiveVehicleBooking = this.VehicleBookings.OrderByDescending(x => x.EndDate).Where(x => x.ReasonId == (int)VehicleBookingReason.Hire).First();
                }
                else if (this.VehicleBookings.Any(x => x.ReasonId == (int)VehicleBookingReason.Reservation))
                {
                    this.ActiveVehicleBooking = this.VehicleBookings.OrderByDescending(x => x.EndDate).Where(x => x.ReasonId == (int)VehicleBookingReason.Reservation).First();
                }

                if (response.Hires.Any())
                {
                    // Sorting by start date makes the last entry the hire that started most
                    // recently, which becomes ActiveHire.
                    this.Hires = response.Hires.OrderBy(x => x.StartDate).ToList();
                }

                if (this.Hires.Any())
                {
                    this.ActiveHire = this.Hires.Last();
                }

                PreDeliveriesDone = response.PreDeliveriesDone;
                _hireDataLoaded = true;
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        public async Task LoadPayments(bool forceReload = false)
        {

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {
                // Outstanding charges are refreshed on every call, before the cached-data check
                // below, so they stay current even when the rest is skipped.
                this.OutstandingPayments = await _zenbenor.API.BookingManagement.GetOutstandingChargesAsync(Booking.Id);
                if (_zenbenor.API.BookingManagement.Outcome != APIResponse.Good)
                {
                    _zenbenor.Base.ShowErrorMessage();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }

            // Returns only after the outstanding-charge refresh; forceReload affects just the
            // transaction data fetched below.
            if (PaymentsLoaded == true && forceReload == false) { return; }

            // Vehicle bookings must be loaded first, because the transaction booking options below
            // are built from them.
            await LoadHireDetails(false);

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {

                this.MoneyTransactions = await _zenbenor.API.BookingManagement.GetMoneyTransactionsAsync(Booking.Id);
                this.TransactionFors = await _zenbenor.API.OptionValues.GetOptionValueAsync("TransactionFor");


                // Rebuilt from scratch so reloads don't add duplicates. Only hire and reservation
                // bookings can be chosen, and each one needs an end date for its label.
                this.TransactionBookings.Clear();
                // Assumes every hire or reservation booking has a vehicle and an end date; a
                // missing one throws here, which is caught, logged and shown as an error.
                this.VehicleBookings.ForEach(x =>
                {
                    if (x.ReasonId == (int)VehicleBookingReason.Hire)
                    {
                        this.TransactionBookings.Add(new OptionValue()
                        {
                            Id = x.Id,
                            DisplayValue = $"{x.Vehicle.Vrn} - {x.StartDate.ToDateTimeString()} to {x.EndDate.Value.ToDateTimeString()}"
                        });
                    }

                    if (x.ReasonId == (int)VehicleBookingReason.Reservation)
                    {
                        this.TransactionBookings.Add(new OptionValue()
                        {
                            Id = x.Id,
                            DisplayValue = $"{x.Vehicle.Vrn} - {x.StartDate.ToDateTimeString()} to {x.EndDate.Value.ToDateTimeString()}"
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        public async Task LoadDrivers(bool forceReload = false)
        {
            // Skipped only when the booking, drivers and both option lists are all present, so a
            // booking with no drivers is fetched again on each call.
            if (DriversLoaded == true && forceReload == false) { return; }

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {
                // Lets the drivers tab load before the overview by fetching the booking directly
                // by id.
                if ((Booking == null || Booking.Id == 0))
                {
                    Booking = await _zenbenor.API.BookingManagement.GetBookingAsync(_bookingID);
                }

                Drivers = await _zenbenor.API.BookingManagement.GetDriversAsync(_bookingID);
                await _zenbenor.API.OptionValues.GetOptionValuesAsync(new string[] { "Occupation", "Relationship" });
                var options = await _zenbenor.API.OptionValues.GetOptionValueAsync("Occupation");
                // Both option lists are sorted alphabetically by display text before being shown.
                Occupations = options.OrderBy(x => x.DisplayValue).ToList();
                options = await _zenbenor.API.OptionValues.GetOptionValueAsync("Relationship");
                Relationships = options.OrderBy(x => x.DisplayValue).ToList();

                // Picks the newest driver record, by highest id, that belongs to the booking's
                // customer and has licence data attached; otherwise ClientDriverData stays as an
                // empty driver.
                if (Drivers.Any(x => x.CustomerId == Booking.CustomerId && x.LicDataId != null))
                {
                    ClientDriverData = Drivers
                        .OrderByDescending(x => x.Id)
                        .First(x => x.CustomerId == Booking.CustomerId && x.LicDataId != null);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// No cached-data check, so every call fetches fresh additional info; only an explicit
        /// Error outcome shows a message.
        /// </summary>
        public async Task LoadAdditionalInfo()
        {
            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {
                this.AdditionalInfo = await _zenbenor.API.BookingManagement.GetAdditionalInfoAsync(_bookingID);
                if (this.AdditionalInfo.Outcome == APIResponse.Error)
                {
                    _zenbenor.Base.ShowErrorMessage();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                _zenbenor.Base.ShowErrorMessage();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        public async Task LoadSubscriptions(bool forceReload)
        {
            // Skips only when all subscription parts are present; a subscription with no payments
            // makes this refetch each time.
            if (SubscriptionsLoaded == true && forceReload == false) { return; }

            // Forces a hire-details reload, so each subscription load also refreshes vehicle
            // bookings and hires.
            await LoadHireDetails(true);

            try
            {
                var response = await _zenbenor.API.BookingManagement.GetSubscriptionDataAsync(Booking.Id);
                if (response.Outcome == APIResponse.Good)
                {
                    // Each part is replaced only when the response carries a real value, so an
                    // empty or missing part keeps what was held before.
                    if (response.Subscription != null && response.Subscription.Id > 0)
                    {
                        this.Subscription = response.Subscription;
                    }

                    if (response.SubscriptionPayments != null && response.SubscriptionPayments.Any())
                    {
                        this.SubscriptionPayments = response.SubscriptionPayments;
                    }

                    if (response.DepositPayment != null && response.DepositPayment.Id > 0)
                    {
                        SubscriptionDeposit = response.DepositPayment;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        public async Task LoadStories()
        {
            if (StoriesLoaded == true) { return; }
            // The flag is set before the fetch, so later calls skip it even if this fetch fails.
            StoriesLoaded = true;

            _zenbenor.Base.DisplayLoadingSpinner();
            try
            {
                StoryData = await _zenbenor.API.BookingManagement.GetStoryAsync(Booking.Id);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
            }
        }

        #endregion

        #region save data

        /// <summary>
        /// On success the timer starts so the case reference is picked up once the server assigns
        /// it, and the create option is hidden.
        /// </summary>
        public async Task CreateProclaimCase()
        {
            _zenbenor.Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                success = await _zenbenor.API.BookingManagement.CreateProclaimCaseAsync(Booking.Id);
            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
                if (success)
                {
                    await _zenbenor.Base.DisplaySaved();
                    StartCheckTimer();
                    ShowCreateProclaimCase = false;
                }
                else
                {
                    _zenbenor.Base.ShowErrorMessage();
                }
            }
        }

        /// <summary>
        /// Sections are saved in a fixed order (requirements, overview, drivers, additional info),
        /// each only if its data is loaded. The first failure stops the rest; saves already made
        /// are not undone here. A background save shows neither the spinner nor the result message.
        /// </summary>
        public async Task<bool> Save(bool backgroundSave = false)
        {
            bool results = false;
            if (backgroundSave == false)
            {
                _zenbenor.Base.DisplayLoadingSpinner();
            }
            try
            {
                if (RequirementsLoaded)
                {
                    var savedRequirements = await _zenbenor.API.BookingManagement.SaveRequirementsAsync(Requirements);
                    // Success is judged from the shared API outcome, since the returned object
                    // alone does not say whether the save worked.
                    if (_zenbenor.API.BookingManagement.Outcome != APIResponse.Good)
                    {
                        results = false;
                        // Returning inside try still runs finally, so the spinner closes and the
                        // error message appears for a foreground save.
                        return results;
                    }

                    // The id is copied back so the local requirements match the stored record
                    // after a first save creates it.
                    Requirements.Id = savedRequirements.Id;
                }

                if (OverviewLoaded)
                {
                    if (await _zenbenor.API.BookingManagement.SaveOverviewAsync(Booking) == false)
                    {
                        results = false;
                        return results;
                    }
                }

                if (DriversLoaded)
                {
                    // Only the three confirmation flags are sent here; the driver records
                    // themselves are not part of this save.
                    if (await _zenbenor.API.BookingManagement.SaveDriversAsync(Booking.Id, Booking.IsClientMainDriver,
                       Booking.ClientConfirmedTheirLicence, Booking.ClientAgreeToDvlastatement) == false)
                    {
                        results = false;
                        return results;
                    }
                }

                if (AdditionalInfoLoaded)
                {
                    if (await _zenbenor.API.BookingManagement.SaveAdditionalInfoAsync(Booking.Id, Booking.Customer) == false)
                    {
                        results = false;
                        return results;
                    }
                }

                results = true;
            }
            catch (Exception ex)
            {
                ex.Log();
                results = false;
            }
            finally
            {
                if (backgroundSave == false)
                {
                    _zenbenor.Base.CloseLoadingSpinner();
                    // The saved notice and error message are shown only for foreground saves, from
                    // the same results value the method returns.
                    if (results)
                    {
                        await _zenbenor.Base.DisplaySaved();
                    }
                    else
                    {
                        _zenbenor.Base.ShowErrorMessage();
                    }
                }
            }

            return results;
        }

        #endregion
        /// <summary>
        /// Hands the customer straight to the GDPR component without calling the booking API.
        /// </summary>
        public void UpdateCustomerOnGDPR(Customer c)
        {
            _zenbenor.Base.Selrora.GDPR.UpdateCustomer(c);
        }

        public async Task UpdateLeadCategory(int categoryID)
        {
            _zenbenor.Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                success = await _zenbenor.API.BookingManagement.UpdateCategoryLeadAsync(Booking.Id, categoryID);
            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                _zenbenor.Base.CloseLoadingSpinner();
                if (success)
                {
                    // The local lead category changes only after the server confirms, so a failed
                    // update leaves the displayed category as it was.
                    Booking.LeadCategoryId = categoryID;
                    await _zenbenor.Base.DisplaySaved();
                }
                else
                {
                    _zenbenor.Base.ShowErrorMessage();
                }
            }
        }
    }
}
