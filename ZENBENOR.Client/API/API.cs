/*
 * Gives the client one shared HTTP client, navigation manager, auth state provider and cached auth
 * token, and builds each controller lazily on first access, handing every one of them those same
 * values. Init must run first: before it the fields are null, and a controller built then receives
 * nulls. Each controller gets the token string as it stood when the controller was built.
 * UpdateAuthToken reassigns only the cached field, so it reaches only controllers built after the
 * call. Login holds the signed-in user's details and is refreshed through the Auth controller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.API.Controllers;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.Models;
using EmailAddressBook = ZENBENOR.Client.API.Controllers.EmailAddressBook;
using Enquiry = ZENBENOR.Client.API.Controllers.Enquiry;
using RentalAgreement = ZENBENOR.Client.API.Controllers.RentalAgreement;

namespace ZENBENOR.Client.API
{
    public class API
    {
        private HttpClient _client;
        private NavigationManager _nav;

        /// <summary>
        /// Filled by Init and UpdateAuthToken. Controllers receive its value as a constructor
        /// argument, so a later reassignment does not reach controllers already built.
        /// </summary>
        private string _authToken;
        private AuthStateProvider _authState;

        /// <summary>
        /// Stays null when Init finds no token. It is set again only by UpdateLogin.
        /// </summary>
        public Login Login { get; private set; }

        #region Controllers

        /// <summary>
        /// Each property in this region follows one pattern: the backing field is null until the
        /// first get, then the same instance is returned every time.
        /// </summary>
        private Geo _geo;
        public Geo Geo
        {
            get
            {
                // Geo, Enquiry and Auth take the auth state before the token, while the
                // controllers below take the token first. Keep each argument order as it is when
                // adding or changing a controller.
                if (_geo == null) _geo = new Geo(_client, _authState, _authToken, _nav);
                return _geo;
            }
        }

        private Enquiry _enquiry;
        public Enquiry Enquiry
        {
            get
            {
                if (_enquiry == null) _enquiry = new Enquiry(_client, _authState, _authToken, _nav);
                return _enquiry;
            }
        }

        private Auth _auth;
        public Auth Auth
        {
            get
            {
                if (_auth == null) _auth = new Auth(_client, _authState, _authToken, _nav);
                return _auth;
            }
        }

        private Landing _landing;
        public Landing Landing
        {
            get
            {
                if (_landing == null) _landing = new Landing(_client, _authToken, _authState, _nav);
                return _landing;
            }
        }

        private OV _ov;
        public OV OptionValues
        {
            get
            {
                if (_ov == null) _ov = new OV(_client, _authToken, _authState, _nav);
                return _ov;
            }
        }

        private FleetManagement _fleetManagement;
        public FleetManagement FleetManagement
        {
            get
            {
                if (_fleetManagement == null) _fleetManagement = new(_client, _authToken, _authState, _nav);
                return _fleetManagement;
            }
        }

        private BookingManagement _bookingManagement;
        public BookingManagement BookingManagement
        {
            get
            {
                if (_bookingManagement == null) _bookingManagement = new(_client, _authToken, _authState, _nav);
                return _bookingManagement;
            }
        }

        private ActionBar _actionBar;
        public ActionBar ActionBar
        {
            get
            {
                if (_actionBar == null) _actionBar = new ActionBar(_client, _authToken, _authState, _nav);
                return _actionBar;
            }
        }

        private Uploader _uploader;
        public Uploader Uploader
        {
            get
            {
                if (_uploader == null) _uploader = new Uploader(_client, _authToken, _authState, _nav);
                return _uploader;
            }
        }

        private Selrora _selrora;
        public Selrora Selrora
        {
            get
            {
                if (_selrora == null) _selrora = new Selrora(_client, _authToken, _authState, _nav);
                return _selrora;
            }
        }

        private CalView _calView;
        public CalView CalView
        {
            get
            {
                if (_calView == null) _calView = new CalView(_client, _authToken, _authState, _nav);
                return _calView;
            }
        }

        private EditDoc _editableDoc;

        public EditDoc EditableDoc
        {
            get
            {
                if (_editableDoc == null) _editableDoc = new EditDoc(_client, _authToken, _authState, _nav);
                return _editableDoc;
            }
        }

        private EmailAddressBook _emailAddressBook;
        public EmailAddressBook EmailAddressBook
        {
            get
            {
                if (_emailAddressBook == null) _emailAddressBook = new EmailAddressBook(_client, _authToken, _authState, _nav);
                return _emailAddressBook;
            }
        }

        private Payments _payments;
        public Payments Payments
        {
            get
            {
                if (_payments == null) _payments = new Payments(_client, _authToken, _authState, _nav);
                return _payments;
            }
        }

        private RentalAgreement _rentalAgreement;
        public RentalAgreement RentalAgreement
        {
            get
            {
                if (_rentalAgreement == null) _rentalAgreement = new RentalAgreement(_client, _authToken, _authState, _nav);
                return _rentalAgreement;
            }
        }

        private Vehicles _vehicles;
        public Vehicles Vehicles
        {
            get
            {
                if (_vehicles == null) _vehicles = new Vehicles(_client, _authToken, _authState, _nav);
                return _vehicles;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order matters: the token must be cached before the Auth getter first runs. Otherwise
        /// the Auth controller that Init creates would be built with a null token. The login lookup
        /// is skipped when the token is null or empty.
        /// </summary>
        public async Task Init(HttpClient client, NavigationManager nav, AuthStateProvider auth)
        {
            _client = client;
            _nav = nav;
            _authState = auth;
            _authToken = await _authState.GetTokenAsync();

            if (!string.IsNullOrEmpty(_authToken))
            {
                Login = await Auth.GetMyLoginAsync();
                // The pattern match is false when Login is null. NavigateTo with false, false does
                // a client-side navigation that adds a history entry rather than reloading the
                // page.
                if (Login is {ForcePasswordReset: true}) nav.NavigateTo("/resetpassword", false, false);
            }
        }

        /// <summary>
        /// This reuses the cached Auth controller, which keeps the token it was built with even
        /// after UpdateAuthToken.
        /// </summary>
        public async Task UpdateLogin() => Login = await Auth.GetMyLoginAsync();

        public async Task UpdateAuthToken()
        {
            // This fails fast when Init has not supplied the auth state provider.
            if (_authState == null) throw new NullReferenceException("Auth State");
            _authToken = await _authState.GetTokenAsync();
        }

        #endregion
    }
}
