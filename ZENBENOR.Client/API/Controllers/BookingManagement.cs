/*
 * Wraps the server's booking management endpoints for the client. Each public method builds a
 * request object from its arguments, sends it through the base class's PostAsync or GetAsync, and
 * unpacks one member of the response. The methods cover bookings and locks, hire and reservations,
 * money, documents, customers and drivers, requirements, enquiries, subscriptions and story. No
 * method lets an exception escape: each one catches it, logs it and hands back a default, such as
 * an empty list, false, null, a fresh model or a response marked as an error. Methods that call
 * the non-generic PostAsync judge success by the inherited Outcome property afterwards, so they
 * depend on the base leaving that state set by the call just awaited.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers
{
    /// <summary>
    /// Inherits the HTTP helpers, error logging and the Outcome property from CBase. This class
    /// declares no fields of its own, so all the state its methods rely on lives in the base.
    /// </summary>
    public class BookingManagement : CBase
    {
        #region constructor
        /// <summary>
        /// Hands the base the HTTP client, token, auth state provider and navigation manager,
        /// together with the fixed prefix api/bookingmanagement/. The base gets this prefix
        /// alongside the endpoint name that each method below passes.
        /// </summary>
        public BookingManagement(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/bookingmanagement/", auth, nav)
        {

        }

        #endregion


        #region Booking


        /// <summary>
        /// Posts an empty APIReqGetBookingLanding and returns the response's Bookings list. Any
        /// exception, including one raised while reading a member of the response, is logged, and
        /// the empty list created first is returned.
        /// </summary>
        public async Task<List<Booking>> GetBookingLandingAsync()
        {
            // This starting value is the failure result. It is replaced only once both the call
            // and the member read succeed, a pattern the other methods share.
            List<Booking> results = new List<Booking>();
            try
            {
                var postData = new APIReqGetBookingLanding();
                APIRespGetBookingLanding response = await PostAsync<APIRespGetBookingLanding>(postData, "GetBookingLanding");
                results = response.Bookings;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Searches bookings by term and an optional creator. A null createdBy is sent as null,
        /// with no default applied here.
        /// </summary>
        public async Task<List<ModelLandingPage>> SearchBookingAsync(string searchTerm, int? createdBy)
        {
            List<ModelLandingPage> results = new List<ModelLandingPage>();
            try
            {
                // A null or empty term becomes an empty string, so the request always carries a
                // non-null SearchTerm. For example, both null and an empty input produce the same
                // empty SearchTerm.
                if (string.IsNullOrEmpty(searchTerm))
                {
                    searchTerm = "";
                }
                var postData = new APIReqSearchBooking()
                {
                    SearchTerm = searchTerm,
                    CreatedBy = createdBy
                };
                APIRespSearchBooking response = await PostAsync<APIRespSearchBooking>(postData, "SearchBooking");
                results = response.Bookings;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Unlike the list methods, this method reports failure inside the returned object.
        /// SetError is called on the freshly built response with a fixed message, so callers should
        /// inspect the result rather than expect null.
        /// </summary>
        public async Task<APIRespGetLandingAlerts> GetLandingAlertsAsync()
        {
            APIRespGetLandingAlerts results = new APIRespGetLandingAlerts();

            try
            {
                // GetAsync is used because this call sends no request body, only the endpoint
                // name.
                results = await GetAsync<APIRespGetLandingAlerts>("GetLandingAlerts");
            }
            catch (Exception ex)
            {
                LogError(ex);
                results.SetError("Oops, something went wrong");
            }
            return results;
        }

        /// <summary>
        /// Returns the per-tab counts keyed by BookingOverviewTab. After any failure the dictionary
        /// is empty, so a lookup for a tab must allow for a missing key, since the plain indexer
        /// throws on one.
        /// </summary>
        public async Task<Dictionary<BookingOverviewTab, int>> GetTabCountsAsync()
        {
            var results = new Dictionary<BookingOverviewTab, int>();
            try
            {
                var response = await GetAsync<APIRespGetTabCounts>("GetTabCounts");
                results = response.TabCounts;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Returns the ints in the response's OpenBookings member, or an empty list after a logged
        /// failure. An empty result therefore cannot by itself tell "none open" apart from a failed
        /// call.
        /// </summary>
        public async Task<List<int>> CheckForOpenBookingsAsync()
        {
            List<int> results = new List<int>();
            try
            {
                var response = await GetAsync<APIRespCheckForOpenBookings>("CheckForOpenBookings");

                results = response.OpenBookings;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }

        /// <summary>
        /// Sends a GET with no body and discards any response. Failures are only logged, so the
        /// caller gets no signal either way.
        /// </summary>
        public async Task RemoveLocksAsync()
        {
            try
            {
                await GetAsync("RemoveLocks");

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
        /// <summary>
        /// Requests a lock on one booking and returns the full response, so the caller can read
        /// LockOutcome as well as Outcome.
        /// </summary>
        public async Task<APIRespLockBooking> LockBookingAsync(int bookingID)
        {
            APIRespLockBooking results = new APIRespLockBooking();
            try
            {
                var data = new APIReqLockBooking()
                {
                    BookingID = bookingID
                };
                results = await PostAsync<APIRespLockBooking>(data, "LockBooking");
            }
            catch (Exception ex)
            {
                LogError(ex);
                // Both outcome fields are set on the fresh response, so a caller checking either
                // one sees the error rather than a constructor default.
                results.Outcome = APIResponse.Error;
                results.LockOutcome = LockBookingOutcome.Error;
            }
            return results;
        }
        /// <summary>
        /// Returns the Success flag of the typed response. The result stays false when the call
        /// throws, because the assignment happens only after the await completes.
        /// </summary>
        public async Task<bool> RemoveLockOnBookingAsync(int bookingID)
        {
            bool result = false;
            try
            {
                var data = new APIReqRemoveLockOnBooking()
                {
                    BookingID = bookingID
                };
                result = (await PostAsync<APIRespRemoveLockOnBooking>(data, "RemoveLockOnBooking")).Success;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return result;
        }
        /// <summary>
        /// Returns the HandlerName member of the lock information response. After a failure it
        /// returns an empty string, so an empty result can mean the call failed.
        /// </summary>
        public async Task<string> GetBookingLockInformation(int BookingID)
        {
            string result = "";
            try
            {

                var data = new APIReqGetBookingLockInformation()
                {
                    BookingID = BookingID
                };
                result = (await PostAsync<APIRespGetBookingLockInformation>(data, "GetBookingLockInformation")).HandlerName;

            }
            catch (Exception ex)
            {
                // Logs through the Log extension on the exception rather than the base's LogError.
                // SaveOverviewAsync and AcceptTermsAndConditions do the same.
                ex.Log();
            }
            return result;
        }
        /// <summary>
        /// Fetches the overview payload for one booking. Errors are reported through SetError on a
        /// fresh response, as in GetLandingAlertsAsync.
        /// </summary>
        public async Task<APIRespGetOverviewData> GetOverviewDataAsync(int bookingID)
        {
            APIRespGetOverviewData results = new APIRespGetOverviewData();
            try
            {

                var data = new APIReqGetOverviewData()
                {
                    BookingID = bookingID
                };
                results = await PostAsync<APIRespGetOverviewData>(data, "GetOverviewData");

            }
            catch (Exception ex)
            {
                LogError(ex);
                results.SetError("Oops, something went wrong");
            }
            return results;
        }
        /// <summary>
        /// Sends the id in the request's ID field and returns only the Booking member of the
        /// response.
        /// </summary>
        public async Task<Booking?> GetBookingAsync(int id)
        {
            var results = new APIRespGetBooking();
            try
            {

                var data = new APIReqGetBooking()
                {
                    ID = id
                };
                results = await PostAsync<APIRespGetBooking>(data, "GetBooking");
            }
            catch (Exception ex)
            {
                LogError(ex);
            }

            // The return sits outside the try, so after a failure it reads Booking from the
            // freshly built APIRespGetBooking. The caller receives whatever that constructor
            // leaves there, which the nullable return type allows for.
            return results.Booking;
        }
        /// <summary>
        /// Sends the customer and booking together in one request and returns the Booking from the
        /// response. After a failure the caller gets a newly built Booking instead, so a null check
        /// will not detect the failure.
        /// </summary>
        public async Task<Booking> CreateBookingAsync(Customer customer, Booking booking)
        {
            Booking results = new Booking();
            try
            {
                var data = new APIReqCreateBooking()
                {
                    Customer = customer,
                    Booking = booking
                };
                results = (await PostAsync<APIRespCreateBooking>(data, "CreateBooking")).Booking;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Loads landing page rows for the one overview tab passed in.
        /// </summary>
        public async Task<List<ModelLandingPage>> GetBookingsByFilter(BookingOverviewTab SelectedTab)
        {
            List<ModelLandingPage> bookings = new List<ModelLandingPage>();
            try
            {
                var data = new APIReqGetBookingsByFilter()
                {
                    SelectedTab = SelectedTab
                };

                APIRespGetBookingsByFilter response = await PostAsync<APIRespGetBookingsByFilter>(data, "GetBookingsByFilter");

                // Bookings are taken only when Outcome is Success. Any other outcome leaves the
                // empty list, so a server error and an empty tab look the same to the caller.
                if (response.Outcome == APIResponse.Success)
                {
                    bookings = response.Bookings;
                }

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return bookings;
        }
        /// <summary>
        /// Forwards the caller's request model unchanged, so the caller builds
        /// APIReqGetBookingUpdates itself. Failures are flagged with SetError on a fresh response.
        /// </summary>
        public async Task<APIRespGetBookingUpdates> GetBookingUpdatesAsync(APIReqGetBookingUpdates model)
        {
            APIRespGetBookingUpdates results = new APIRespGetBookingUpdates();

            try
            {

                results = await PostAsync<APIRespGetBookingUpdates>(model, "GetBookingUpdates");
            }
            catch (Exception ex)
            {
                LogError(ex);
                results.SetError("Oops, something went wrong");
            }
            return results;
        }
        /// <summary>
        /// Sends the vehicle and the start and end dates to ReCalcCharges and returns the Charges
        /// member. After a failure a new ChargesCalculator is returned.
        /// </summary>
        public async Task<ChargesCalculator> ReCalcChargesAsync(int vehicleID, DateTime startDate, DateTime endDate)
        {
            ChargesCalculator results = new ChargesCalculator();
            try
            {
                APIReqReCalcCharges postData = new APIReqReCalcCharges()
                {
                    VehicleID = vehicleID,
                    StartDate = startDate,
                    EndDate = endDate
                };
                results = (await PostAsync<APIRespReCalcCharges>(postData, "ReCalcCharges")).Charges;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Saves the booking overview. The non-generic PostAsync gives back no response object
        /// here, so success is read from the inherited Outcome afterwards.
        /// </summary>
        public async Task<bool> SaveOverviewAsync(Booking booking)
        {
            bool results = false;

            try
            {
                APIReqSaveOverview postReq = new APIReqSaveOverview()
                {
                    Booking = booking
                };

                await PostAsync(postReq, "SaveOverview");
                // This comparison must stay after the awaited post, because Outcome is state held
                // by the base and reflects this call only once PostAsync has finished.
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                ex.Log();
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Closes one booking, taking success from the base's Outcome as SaveOverviewAsync does.
        /// </summary>
        public async Task<bool> CloseBookingAsync(int bookingID)
        {
            bool results = false;

            try
            {
                APIReqCloseBooking postReq = new APIReqCloseBooking()
                {
                    BookingID = bookingID
                };
                await PostAsync(postReq, "CloseBooking");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Posts the booking id to CreateProclaimCase and returns true only when the base's Outcome
        /// is Success after the post.
        /// </summary>
        public async Task<bool> CreateProclaimCaseAsync(int bookingID)
        {
            bool results = false;

            try
            {
                APIReqCreateProclaimCase postReq = new APIReqCreateProclaimCase()
                {
                    BookingID = bookingID
                };
                await PostAsync(postReq, "CreateProclaimCase");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        /// <summary>
        /// Submits a closure request carrying an int reason code and free-text notes. Neither value
        /// is checked before it is sent.
        /// </summary>
        public async Task<bool> ClosureRequestAsync(int bookingID, int closureReason, string notes)
        {
            bool results = false;

            try
            {
                APIReqClosureRequest postReq = new APIReqClosureRequest()
                {
                    BookingID = bookingID,
                    ClosureNotes = notes,
                    ClosureReason = closureReason
                };
                await PostAsync(postReq, "ClosureRequest");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        /// <summary>
        /// One call covers both decisions: approve, true or false, is sent alongside the reason and
        /// notes. The returned bool reports only whether the call succeeded, not which way the
        /// decision went.
        /// </summary>
        public async Task<bool> ApproveDenyClosureRequestAsync(int bookingID, bool approve, int closureReason, string closureNotes)
        {
            bool results = false;

            try
            {
                APIReqApporveDenyClosureRequest postReq = new APIReqApporveDenyClosureRequest()
                {
                    BookingID = bookingID,
                    Approve = approve,
                    ClosureNotes = closureNotes,
                    ClosureReason = closureReason
                };
                await PostAsync(postReq, "ApporveDenyClosureRequest");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        /// <summary>
        /// Reverses a closure with explanatory notes, using the same success rule as the other
        /// closure methods.
        /// </summary>
        public async Task<bool> ReverseClosureAsync(int bookingID, string notes)
        {
            bool results = false;

            try
            {
                APIReqReverseClosure postReq = new APIReqReverseClosure()
                {
                    BookingID = bookingID,
                    Notes = notes
                };
                await PostAsync(postReq, "ReverseClosure");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Unlike most bool methods here, the catch does not reassign false. The result is still
        /// false after a failure, because it is set only after the awaited post returns.
        /// </summary>
        public async Task<bool> SubmitHandlerReviewAsync(int bookingID, string notes)
        {
            bool results = false;

            try
            {
                APIReqSubmitHandlerReview postReq = new APIReqSubmitHandlerReview()
                {
                    BookingID = bookingID,
                    Notes = notes
                };
                await PostAsync(postReq, "SubmitHandlerReview");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }

        /// <summary>
        /// Same shape as SubmitHandlerReviewAsync, but posts to SubmitHandlerReviewReviewed.
        /// </summary>
        public async Task<bool> SubmitHandlerReviewReviewedAsync(int bookingID, string notes)
        {
            bool results = false;

            try
            {
                APIReqSubmitHandlerReviewReviewed postData = new APIReqSubmitHandlerReviewReviewed()
                {
                    BookingID = bookingID,
                    Notes = notes
                };
                await PostAsync(postData, "SubmitHandlerReviewReviewed");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }

        #endregion


        #region Hire Management


        /// <summary>
        /// Returns the whole hire data response. After a failure, Outcome is set to Error directly
        /// on a fresh response rather than through SetError.
        /// </summary>
        public async Task<APIRespGetHireData> GetHireDataAsync(int bookingID)
        {
            APIRespGetHireData results = new APIRespGetHireData();
            try
            {

                var data = new APIReqGetHireData()
                {
                    BookingID = bookingID
                };

                results = await PostAsync<APIRespGetHireData>(data, "GetHireData");
            }
            catch (Exception ex)
            {
                LogError(ex);
                results.Outcome = APIResponse.Error;
            }
            return results;
        }
        /// <summary>
        /// Searches vehicles for a hire window and vehicle type, passing the requirements object
        /// through unchanged. Returns the Results member, or an empty list after a failure.
        /// </summary>
        public async Task<List<ModelVehicleSearch>> VehicleSearchAsync(DateTime startDate, DateTime endDate, int vehicleType, BookingVehicleRequirement requirements)
        {
            List<ModelVehicleSearch> results = new List<ModelVehicleSearch>();
            try
            {
                APIReqVehicleSearch postData = new APIReqVehicleSearch()
                {
                    HireStartDate = startDate,
                    HireEndDate = endDate,
                    Requirements = requirements,
                    VehicleType = vehicleType
                };
                results = (await PostAsync<APIRespVehicleSearch>(postData, "VehicleSearch")).Results;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Books the given vehicle for the given dates against the booking and returns the
        /// VehicleBooking from the response.
        /// </summary>
        public async Task<VehicleBooking> BookVehicleAsync(DateTime startDate, DateTime endDate, int vehicleID, int bookingID)
        {
            VehicleBooking results = new VehicleBooking();
            try
            {
                APIReqBookVehicle postData = new APIReqBookVehicle()
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    BookingID = bookingID,
                    VehicleID = vehicleID
                };
                results = (await PostAsync<APIRespBookVehicle>(postData, "BookVehicle")).Booking;
            }
            catch (Exception ex)
            {
                LogError(ex);
                // After a failure this returns null, whereas CreateBookingAsync hands back a fresh
                // object, so callers of this method must null-check the result.
                results = null;
            }


            return results;
        }
        /// <summary>
        /// Identifies what to cancel by a string BookingGroupID rather than an int booking id, and
        /// sends the cancellation notes with it.
        /// </summary>
        public async Task<bool> CancelBookingAsync(string bookingGroupID, string cancelledNotes)
        {
            bool results = false;

            try
            {
                APIReqCancelBooking postReq = new APIReqCancelBooking()
                {
                    BookingGroupID = bookingGroupID,
                    CancelledNotes = cancelledNotes
                };
                await PostAsync(postReq, "CancelBooking");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Starts the hire for one vehicle booking and returns the Hire from the response.
        /// </summary>
        public async Task<Hire> StartHireAsync(int vehicleBookingID)
        {
            Hire results = new Hire();
            try
            {
                APIReqStartHire postData = new APIReqStartHire()
                {
                    VehicleBookingID = vehicleBookingID
                };
                results = (await PostAsync<APIRespStartHire>(postData, "StartHire")).Hire;
            }
            catch (Exception ex)
            {
                LogError(ex);
                // Returns null on failure, as BookVehicleAsync does.
                results = null;
            }


            return results;
        }
        /// <summary>
        /// Sends the proposed extension window and the vehicle to CheckExtendHire and returns the
        /// full response. On failure, Outcome is set to Error on a fresh object.
        /// </summary>
        public async Task<APIRespCheckExtendHire> CheckExtendHireAsync(DateTime extendFrom, DateTime extendTo, int vehicleID)
        {
            APIRespCheckExtendHire results = new APIRespCheckExtendHire();
            try
            {
                APIReqCheckExtendHire postReqData = new APIReqCheckExtendHire()
                {
                    ExtendFrom = extendFrom,
                    ExtendTo = extendTo,
                    VehicleID = vehicleID
                };

                results = await PostAsync<APIRespCheckExtendHire>(postReqData, "CheckExtendHire");
            }
            catch (Exception ex)
            {
                LogError(ex);
                results.Outcome = APIResponse.Error;
            }
            return results;
        }
        /// <summary>
        /// Returns the extended Hire. After a failure it returns a new empty Hire rather than null,
        /// the opposite of StartHireAsync, so the two results need different checks.
        /// </summary>
        public async Task<Hire> ExtendHireAsync(DateTime startDate, DateTime endDate, int bookingID)
        {
            Hire results = new Hire();
            try
            {
                APIReqExtendHire postData = new APIReqExtendHire()
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespExtendHire>(postData, "ExtendHire")).Hire;
            }
            catch (Exception ex)
            {
                LogError(ex);
                results = new Hire();
            }


            return results;
        }
        /// <summary>
        /// Ceases the hire on the given date. The date goes out as supplied, with no comparison
        /// against the hire dates here.
        /// </summary>
        public async Task<bool> CeaseHireAsync(int bookingID, DateTime ceaseDate)
        {
            bool results = false;

            try
            {
                APIReqCeaseHire postReq = new APIReqCeaseHire()
                {
                    BookingID = bookingID,
                    CeaseDate = ceaseDate
                };
                await PostAsync(postReq, "CeaseHire");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Ends the hire with the given end date, and returns true only on a Success outcome.
        /// </summary>
        public async Task<bool> EndHireAsync(int bookingID, DateTime hireEndDate)
        {
            bool results = false;

            try
            {
                APIReqEndHire postReq = new APIReqEndHire()
                {
                    BookingID = bookingID,
                    HireEndDate = hireEndDate
                };
                await PostAsync(postReq, "EndHire");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Reverses a cease, sending notes with the booking id.
        /// </summary>
        public async Task<bool> ReverseCeaseAsync(int bookingID, string notes)
        {
            bool results = false;

            try
            {
                APIReqReverseCease postReq = new APIReqReverseCease()
                {
                    BookingID = bookingID,
                    Notes = notes
                };
                await PostAsync(postReq, "ReverseCease");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Moves the booking onto the given vehicle for the window. The catch leaves results
        /// untouched, which is still the failure value because the assignment follows the await.
        /// </summary>
        public async Task<bool> SwapVehicleAsync(int vehicleID, DateTime startDate, DateTime endDate, int bookingID)
        {
            bool results = false;

            try
            {
                APIReqSwapVehicle postReq = new APIReqSwapVehicle()
                {
                    VehicleID = vehicleID,
                    StartDate = startDate,
                    EndDate = endDate,
                    BookingID = bookingID
                };
                await PostAsync(postReq, "SwapVehicle");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Requests pre-delivery for one vehicle booking, identified by the vehicle booking id
        /// rather than the booking id.
        /// </summary>
        public async Task<bool> RequestPreDeliveryAsync(int vehicleBookingID)
        {
            bool results = false;

            try
            {
                APIReqRequestPreDelivery postData = new APIReqRequestPreDelivery()
                {
                    VehicleBookingID = vehicleBookingID
                };

                await PostAsync(postData, "RequestPreDelivery");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Sends the whole VehicleBooking object rather than selected fields, so every value the
        /// caller holds on it goes into the request.
        /// </summary>
        public async Task<bool> UpdateD_CAsync(VehicleBooking vb)
        {
            bool results = false;

            try
            {
                APIReqUpdateD_C postReq = new APIReqUpdateD_C()
                {
                    VehicleBooking = vb
                };

                await PostAsync(postReq, "UpdateD_C");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        #endregion

        #region Reservation

        /// <summary>
        /// Creates a reservation and returns the VehicleBooking from the response's Revervation
        /// member. After a failure the caller gets a new VehicleBooking, not null.
        /// </summary>
        public async Task<VehicleBooking> ReserveVehicleAsync(int bookingID, int vehicleID, DateTime startDate, DateTime endDate)
        {
            VehicleBooking results = new VehicleBooking();

            try
            {
                APIReqReserveVehicle data = new APIReqReserveVehicle()
                {
                    BookingID = bookingID,
                    VehicleID = vehicleID,
                    StartDate = startDate,
                    EndDate = endDate
                };
                results = (await PostAsync<APIRespReserveVehicle>(data, "ReserveVehicle")).Revervation;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Cancels the reservation by booking id rather than by vehicle booking id.
        /// </summary>
        public async Task<bool> CancelReservationAsync(int bookingID)
        {
            bool results = false;
            try
            {
                APIReqCancelReservation postData = new APIReqCancelReservation()
                {
                    BookingID = bookingID
                };
                await PostAsync(postData, "CancelReservation");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Takes the vehicle booking id, not the booking id that CancelReservationAsync uses, and
        /// reports success from the base's Outcome.
        /// </summary>
        public async Task<bool> ReservationToHireAsync(int vehicleBookingID)
        {
            bool results = false;
            try
            {
                APIReqReservationToHire postData = new APIReqReservationToHire()
                {
                    VehicleBookingID = vehicleBookingID
                };
                await PostAsync(postData, "ReservationToHire");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }


        #endregion

        #region Money Manager
        /// <summary>
        /// Returns the Transactions list for the booking, or an empty list after a failure.
        /// </summary>
        public async Task<List<MoneyTransaction>> GetMoneyTransactionsAsync(int bookingID)
        {
            List<MoneyTransaction> results = new List<MoneyTransaction>();
            try
            {
                var data = new APIReqGetMoneyTransactions()
                {
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespGetMoneyTransactions>(data, "GetMoneyTransactions")).Transactions;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Logs a transaction and reports only success or failure, without returning the stored
        /// transaction. LogPaymentAsync is the variant that returns it.
        /// </summary>
        public async Task<bool> LogMoneyTransactionAsync(MoneyTransaction transaction)
        {
            bool results = false;

            try
            {

                APIReqLogMoneyTransaction postData = new APIReqLogMoneyTransaction()
                {
                    Transaction = transaction
                };
                await PostAsync(postData, "LogMoneyTransaction");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Returns the outstanding payments for the booking. After a failure a fresh empty list is
        /// returned, never null.
        /// </summary>
        public async Task<List<ModelOutstandingPayment>> GetOutstandingChargesAsync(int bookingID)
        {
            List<ModelOutstandingPayment> results = new List<ModelOutstandingPayment>();
            try
            {
                var data = new APIReqGetOutstandingCharges()
                {
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespGetOutstandingCharges>(data, "GetOutstandingCharges")).OutstandingPayments;

            }
            catch (Exception ex)
            {
                LogError(ex);
                results = new List<ModelOutstandingPayment>();
            }
            return results;
        }
        /// <summary>
        /// Asks for the client invoice of one transaction to be sent, and returns true only on a
        /// Success outcome.
        /// </summary>
        public async Task<bool> SendClientInvoiceAsync(int transactionID)
        {
            bool results = false;

            try
            {
                APIReqSendClientInvoice postData = new APIReqSendClientInvoice()
                {
                    TransactionID = transactionID
                };

                await PostAsync(postData, "SendClientInvoice");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Returns the file id linked to a transaction as a nullable int. Null comes back after a
        /// failure, so callers must treat null as "no id available", whatever the cause.
        /// </summary>
        public async Task<int?> GetTransactionFileIDAsync(int transactionID)
        {
            int? results = null;
            try
            {
                var data = new APIReqGetTransactionFileID()
                {
                    TransactionID = transactionID
                };
                results = (await PostAsync<APIRespGetTransactionFileID>(data, "GetTransactionFileID")).FileID;

            }
            catch (Exception ex)
            {
                LogError(ex);
                results = null;
            }
            return results;
        }
        /// <summary>
        /// Removes a payment, sending a reason with it.
        /// </summary>
        public async Task<bool> RemovePaymentAsync(int transactionID, string reason)
        {
            bool results = false;

            try
            {
                APIReqRemovePayment postData = new APIReqRemovePayment()
                {
                    TransactionID = transactionID,
                    Reason = reason
                };
                await PostAsync(postData, "RemovePayment");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Sends the transaction and returns the Transaction member of the response rather than the
        /// object passed in. After a failure a new MoneyTransaction is returned.
        /// </summary>
        public async Task<MoneyTransaction> LogPaymentAsync(MoneyTransaction data)
        {
            MoneyTransaction results = new MoneyTransaction();

            try
            {
                APIReqLogPayment postData = new APIReqLogPayment()
                {
                    Transaction = data
                };
                results = (await PostAsync<APIRespLogPayment>(postData, "LogPayment")).Transaction;

            }
            catch (Exception ex)
            {
                LogError(ex);
                results = new MoneyTransaction();
            }
            return results;
        }

        #endregion

        #region Documents


        /// <summary>
        /// Requests a rental agreement. Success is read from the typed ResponseBase returned by the
        /// post, not from the base's Outcome property.
        /// </summary>
        public async Task<bool> RequestRentalAgreement(int BookingID)
        {
            bool success = false;
            try
            {

                var data = new APIReqRequestRentalAgreement()
                {
                    BookingID = BookingID
                };

                ResponseBase response = await PostAsync<ResponseBase>(data, "RequestRentalAgreement");

                success = response.Outcome == APIResponse.Success;

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return success;
        }
        /// <summary>
        /// Same as RequestRentalAgreement, but uses the subscription request type and endpoint.
        /// </summary>
        public async Task<bool> RequestSubscriptionRentalAgreement(int BookingID)
        {
            bool success = false;
            try
            {

                var data = new APIReqSubscriptionRequestRentalAgreement()
                {
                    BookingID = BookingID
                };

                ResponseBase response = await PostAsync<ResponseBase>(data, "RequestSubscriptionRentalAgreement");

                success = response.Outcome == APIResponse.Success;

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return success;
        }

        #endregion

        #region CustomerInformation

        /// <summary>
        /// Returns the whole customer search response only when its Outcome is Success. Otherwise
        /// the caller gets a fresh APIRespGetCustomersFromName, so the server's reply is dropped.
        /// </summary>
        public async Task<APIRespGetCustomersFromName> GetCustomersFromSearchTerm(string Name)
        {
            APIRespGetCustomersFromName results = new APIRespGetCustomersFromName();
            try
            {
                var data = new APIReqGetCustomersFromName()
                {
                    SearchTerm = Name
                };

                APIRespGetCustomersFromName response = await PostAsync<APIRespGetCustomersFromName>(data, "GetCustomersFromSearchTerm");

                if (response.Outcome == APIResponse.Success)
                {
                    results = response;
                }

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Returns the matching drivers when the response is Success, or an empty list otherwise or
        /// after a failure.
        /// </summary>
        public async Task<List<Driver>> GetDriversFromSearchTerm(string SearchTerm)
        {
            List<Driver> results = new List<Driver>();
            try
            {
                var data = new APIReqGetDriversFromSearchTerm()
                {
                    SearchTerm = SearchTerm
                };

                APIRespGetDriversFromSearchTerm response = await PostAsync<APIRespGetDriversFromSearchTerm>(data, "GetDriversFromSearchTerm");

                if (response.Outcome == APIResponse.Success)
                {
                    results = response.Drivers;
                }

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Fetches customers with a GET that has no body. The result starts as an empty sequence,
        /// and that sequence is returned after a failure.
        /// </summary>
        public async Task<IEnumerable<Customer>> GetCustomersForMailChimp()
        {
            IEnumerable<Customer> results = Enumerable.Empty<Customer>();
            try
            {
                results = (await GetAsync<APIRespGetCustomersForMailChimp>("GetCustomersForMailChimp")).Customers;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        #endregion

        #region Driver

        /// <summary>
        /// Returns the drivers attached to the booking, or an empty list after a failure.
        /// </summary>
        public async Task<List<Driver>> GetDriversAsync(int bookingID)
        {
            List<Driver> results = new List<Driver>();
            try
            {
                var data = new APIReqGetDrivers()
                {
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespGetDrivers>(data, "GetDrivers")).Drivers;
            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Adds a driver along with the email and SMS agreement flags, and returns the Driver from
        /// the response. A new Driver is returned after a failure.
        /// </summary>
        public async Task<Driver> AddDriverAsync(Driver driver, bool emailAgreement, bool smsAgreement)
        {
            Driver results = new Driver();
            try
            {
                APIReqAddDriver data = new()
                {
                    Driver = driver,
                    EmailAgreement = emailAgreement,
                    SMSAgreement = smsAgreement
                };

                results = (await PostAsync<APIRespAddDriver>(data, "AddDriver")).Driver;

            }
            catch (Exception ex)
            {
                LogError(ex);
                results = new Driver();
            }
            return results;
        }
        /// <summary>
        /// Loads licence data by its own id rather than by driver or booking id. A new LicDatum
        /// comes back after a failure.
        /// </summary>
        public async Task<LicDatum> GetFullLicenceDataAsync(int licenceDataID)
        {
            LicDatum results = new LicDatum();
            try
            {
                var data = new APIReqGetFullLicenceData()
                {
                    LicenceDataID = licenceDataID,

                };

                results = (await PostAsync<APIRespGetFullLicenceData>(data, "GetFullLicenceData")).LicenceData;

            }
            catch (Exception ex)
            {
                LogError(ex);
                results = new LicDatum();
            }
            return results;
        }

        /// <summary>
        /// Edits a driver, sending the same two agreement flags as AddDriverAsync.
        /// </summary>
        public async Task<bool> EditDriverAsync(Driver driver, bool emailAgreement, bool smsAgreement)
        {
            bool results = false;

            try
            {
                APIReqEditDriver postData = new APIReqEditDriver()
                {
                    Driver = driver,
                    EmailAgreement = emailAgreement,
                    SMSAgreement = smsAgreement
                };
                await PostAsync(postData, "EditDriver");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Saves the driver choices for the booking. The two nullable flags are sent as given, so
        /// null stays null in the request.
        /// </summary>
        public async Task<bool> SaveDriversAsync(int bookingID, bool isClientMainDriver, bool? clientConfirmLicence, bool? clientAgreeDVLA)
        {
            bool results = false;

            try
            {

                APIReqSaveDrivers postData = new APIReqSaveDrivers()
                {
                    BookingID = bookingID,
                    IsClientMainDriver = isClientMainDriver,
                    ClientConfirmLicence = clientConfirmLicence,
                    ClientAgreeDVLA = clientAgreeDVLA
                };
                await PostAsync(postData, "SaveDrivers");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Only the customer's Id and MarketingConsent are sent, not the whole Customer. They are
        /// read inside the try, so a null customer raises an exception that is logged and turns
        /// into false.
        /// </summary>
        public async Task<bool> SaveAdditionalInfoAsync(int bookingID, Customer customer)
        {
            bool results = false;

            try
            {
                APIReqSaveAditionalInfo postData = new APIReqSaveAditionalInfo()
                {
                    BookingID = bookingID,
                    CustomerID = customer.Id,
                    CustomerMarketingConsent = customer.MarketingConsent
                };

                await PostAsync(postData, "SaveAditionalInfo");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        /// <summary>
        /// Sends the insurability decision with its answers. The nullable answers go through
        /// unchanged, so a null stays distinct from false in the request, and addressMatchNotes is
        /// sent as given.
        /// </summary>
        public async Task<bool> UpdateDriverInsurableAsync(int driverID, bool canInsure, bool? anyPointsConvictions, bool? disqualifiedPast3Years, bool? moreThen2FaultClaimsIn3Years, bool? medicalRestrictions, bool? addressMatch, string addressMatchNotes)
        {
            bool results = false;

            try
            {
                var postReq = new APIReqUpdateDriverInsurable()
                {
                    DriverID = driverID,
                    CanInsure = canInsure,
                    AnyPointsConvictions = anyPointsConvictions,
                    DisqualifiedPast3Years = disqualifiedPast3Years,
                    MoreThen2FaultClaimsIn3Years = moreThen2FaultClaimsIn3Years,
                    MedicalRestrictions = medicalRestrictions,
                    AddressMatch = addressMatch,
                    AddressMatchNotes = addressMatchNotes
                };

                await PostAsync(postReq, "UpdateDriverInsurable");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }


        /// <summary>
        /// Runs a licence check for one driver on one booking. The endpoint is DriverLicenceCheck,
        /// not the method's name, and the result is the response's Success flag.
        /// </summary>
        public async Task<bool> RunDriverLicenceCheck(int driverID, int bookingID)
        {
            bool results = false;

            try
            {
                var data = new APIReqDriveLicenceCheck()
                {
                    DriverID = driverID,
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespDriveLicenceCheck>(data, "DriverLicenceCheck")).Success;

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Returns the LicenceHistory sequence for the booking, or an empty sequence after a
        /// failure.
        /// </summary>
        public async Task<IEnumerable<LicDatum>> GetAllLicenceChecksForBooking(int BookingID)
        {
            IEnumerable<LicDatum> results = Enumerable.Empty<LicDatum>();

            try
            {
                var data = new APIReqGetAllLicenceChecksForBooking()
                {
                    BookingID = BookingID
                };
                results = (await PostAsync<APIRespGetAllLicenceChecksForBooking>(data, "GetAllLicenceChecksForBooking")).LicenceHistory;

            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Sends a licence check link to the driver identified by id, and returns true on a Success
        /// outcome.
        /// </summary>
        public async Task<bool> SendLicenceCheckLinkAsync(int driverID)
        {
            bool results = false;

            try
            {
                APIReqSendLicenceCheckLink postData = new APIReqSendLicenceCheckLink()
                {
                    DriverID = driverID
                };
                await PostAsync(postData, "SendLicenceCheckLink");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        #endregion
        #region Requirements

        /// <summary>
        /// Saves the requirements and returns the Requirements object from the response. After a
        /// failure a new empty BookingVehicleRequirement is returned, not the caller's input.
        /// </summary>
        public async Task<BookingVehicleRequirement> SaveRequirementsAsync(BookingVehicleRequirement data)
        {
            BookingVehicleRequirement results = new BookingVehicleRequirement();
            try
            {
                APIReqSaveRequirements postdata = new APIReqSaveRequirements()
                {
                    Requirement = data
                };
                results = (await PostAsync<APIRespSaveRequirements>(postdata, "SaveRequirements")).Requirements;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Loads the requirements for the booking, returning a new empty object after a failure.
        /// </summary>
        public async Task<BookingVehicleRequirement> GetRequirementsAsync(int bookingID)
        {
            var results = new BookingVehicleRequirement();
            try
            {
                var data = new APIReqGetRequirements()
                {
                    BookingID = bookingID
                };
                results = (await PostAsync<APIRespGetRequirements>(data, "GetRequirements")).Requirements;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }

        #endregion

        #region Additional Info
        /// <summary>
        /// Returns the full additional info response. Failures are reported by SetError on a fresh
        /// response.
        /// </summary>
        public async Task<APIRespGetAddtionalInfo> GetAdditionalInfoAsync(int bookingID)
        {
            APIRespGetAddtionalInfo results = new APIRespGetAddtionalInfo();
            try
            {

                var data = new APIReqGetAddtionalInfo()
                {
                    BookingID = bookingID
                };
                results = await PostAsync<APIRespGetAddtionalInfo>(data, "GetAddtionalInfo");

            }
            catch (Exception ex)
            {
                LogError(ex);
                results.SetError("Oops, something went wrong");
            }
            return results;
        }
        /// <summary>
        /// Sets the lead category on the booking. The catch does not reset results, which stays
        /// false because it is assigned only after the post.
        /// </summary>
        public async Task<bool> UpdateCategoryLeadAsync(int bookingID, int categoryID)
        {
            bool results = false;

            try
            {
                APIReqUpdateCategoryLead postdata = new APIReqUpdateCategoryLead()
                {
                    BookingID = bookingID,
                    LeadCategoryID = categoryID
                };

              await   PostAsync(postdata, "UpdateCategoryLead");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }

        #endregion


        #region Enquiry
        /// <summary>
        /// Uses the global-qualified ZENBENOR.Shared.Models.Enquiry type, and returns a new
        /// instance of it after a failure.
        /// </summary>
        public async Task<global::ZENBENOR.Shared.Models.Enquiry> GetEnquiryAsync(int enquiryID)
        {
            global::ZENBENOR.Shared.Models.Enquiry results = new global::ZENBENOR.Shared.Models.Enquiry();
            try
            {

                var data = new APIReqGetEnquiry()
                {
                    EnquiryID = enquiryID
                };
                results = (await PostAsync<APIRespGetEnquiry>(data, "GetEnquiry")).Enquiry;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }
        /// <summary>
        /// Logs a contact attempt and returns the Attempt from the response. A new
        /// EnquiryContactAttempt is returned after a failure.
        /// </summary>
        public async Task<EnquiryContactAttempt> LogEnquiryContactAttemptAsync(EnquiryContactAttempt attempt)
        {
            EnquiryContactAttempt results = new EnquiryContactAttempt();

            try
            {
                APIReqLogEnquiryContactAttempt data = new APIReqLogEnquiryContactAttempt()
                {
                    Attempt = attempt
                };
                results = (await PostAsync<APIRespLogEnquiryContactAttempt>(data, "LogEnquiryContactAttempt")).Attempt;

            }
            catch (Exception ex)
            {
                LogError(ex);

            }
            return results;
        }
        /// <summary>
        /// Closes an enquiry with notes, identified by enquiry id rather than booking id.
        /// </summary>
        public async Task<bool> CloseEnquiryAsync(int enquiryID, string notes)
        {
            bool results = false;

            try
            {
                APIReqCloseEnquiry postData = new APIReqCloseEnquiry()
                {
                    EnquiryID = enquiryID,
                    ClosureNotes = notes
                };

                await PostAsync(postData, "CloseEnquiry");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        #endregion

        #region Subscription

        /// <summary>
        /// Returns the subscription data response. On failure, Outcome is set to Error on a fresh
        /// object.
        /// </summary>
        public async Task<APIRespGetSubscriptionData> GetSubscriptionDataAsync(int bookingID)
        {
            APIRespGetSubscriptionData results = new APIRespGetSubscriptionData();
            try
            {

                var data = new APIReqGetSubscriptionData()
                {
                    BookingID = bookingID
                };

                results = await PostAsync<APIRespGetSubscriptionData>(data, "GetSubscriptionData");
            }
            catch (Exception ex)
            {
                LogError(ex);
                results.Outcome = APIResponse.Error;
            }
            return results;
        }
        /// <summary>
        /// Changes the amount of one subscription payment, sent in the request's ID and Amount
        /// fields.
        /// </summary>
        public async Task<bool> EditSubscriptionPaymentAmountAsync(int paymentID, double amount)
        {
            bool results = false;

            try
            {
                APIReqEditSubscriptionPaymentAmount postData = new APIReqEditSubscriptionPaymentAmount()
                {
                    ID = paymentID,
                    Amount = amount,
                };
                await PostAsync(postData, "EditSubscriptionPaymentAmount");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        /// <summary>
        /// Takes a subscription payment. Like RequestRentalAgreement, it reads Outcome from the
        /// typed response returned by the post rather than from the base.
        /// </summary>
        public async Task<bool> TakeSubscriptionPaymentAsync(MoneyTransaction transaction, int subscriptionPaymentID)
        {
            bool results = false;

            try
            {

                var postData = new APIReqTakeSubscriptionPayment()
                {
                    Transaction = transaction,
                    SubscriptionPaymentID = subscriptionPaymentID
                };
                APIRespTakeSubscriptionPayment response = await PostAsync<APIRespTakeSubscriptionPayment>(postData, "TakeSubscriptionPayment");

                results = response.Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }

        /// <summary>
        /// Sends the card transaction id and last four digits for the booking as strings, and
        /// returns true on a Success outcome.
        /// </summary>
        public async Task<bool> SubAuthCardAsync(int bookingID, string transactionID, string last4Digits)
        {
            bool results = false;

            try
            {
                var postData = new APIReqSubAuthCard()
                {
                    BookingID = bookingID,
                    TransactionID = transactionID,
                    Last4Digits = last4Digits
                };
                await PostAsync(postData, "SubAuthCard");
                results = Outcome == APIResponse.Success;


            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;

            }
            return results;
        }
        #endregion
        /// <summary>
        /// Posts acceptance of the terms for the booking and returns nothing. A failure is only
        /// logged through the Log extension, so the caller cannot tell whether the acceptance was
        /// recorded.
        /// </summary>
        public async Task AcceptTermsAndConditions(int BookingID)
        {

            try
            {

                APIReqAcceptedTermsAndConditions data = new APIReqAcceptedTermsAndConditions()
                {
                    BookingID = BookingID,
                };

                await PostAsync(data, "AcceptedTermsAndConditions");

            }
            catch (Exception ex)
            {
                ex.Log();

            }
        }

        #region Story

        /// <summary>
        /// Returns the response's Bookings list for the given booking's story, or an empty list
        /// after a failure.
        /// </summary>
        public async Task<List<Booking>> GetStoryAsync(int bookingID)
        {
            List<Booking> results = new List<Booking>();
            try
            {
                var data = new APIReqGetStory()
                {
                    BookingID = bookingID
                };

                results = (await PostAsync<APIRespGetStory>(data, "GetStory")).Bookings;
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            return results;
        }

        #endregion

    }
}
