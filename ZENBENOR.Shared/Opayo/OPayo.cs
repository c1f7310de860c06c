/*
 * Wraps a payment gateway's REST API over HTTP. Init turns the integration key and password into a
 * Basic credential and records the endpoint. GenerateMerchantSession fetches a session key with
 * its expiry and caches it. TakePayment, RepeatPayment and AuthoriseCard each validate their
 * input, build an APIReqTransaction, post it to "transactions" and map the returned status to a
 * bool plus a list of messages. All HTTP goes through MakeAPICall, which blocks on each request
 * and, on a non-success status, stores the parsed error body in the shared Errors property. Init
 * must run before any call that reaches the server.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENBENOR.Shared.Opayo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace ZENBENOR.Shared.Opayo
{
    public class OPayo
    {
        /// <summary>
        /// Set only by the constructor; the address actually called comes from the endpoint
        /// argument of Init.
        /// </summary>
        private bool _useSandbox = false;
        private string? _integrationKey = null;
        private string? _integrationPassword = null;
        private string? _vendorName = null;
        private string? _endpoint = null;
        /// <summary>
        /// Base64 of "key:password", the Basic credential that MakeAPICall sends on every request.
        /// Init sets it.
        /// </summary>
        private string? _authKey = null;
        /// <summary>
        /// The key and expiry are filled together, and only by a successful
        /// GenerateMerchantSession. A null expiry counts as expired in HasMerchantKeyExpired but
        /// not in MerchantKey.
        /// </summary>
        private string? _merchantKey = null;
        private DateTime? _sessionCodeExpiryTime = null;

        /// <summary>
        /// Selects the Authorization scheme in MakeAPICall. Basic sends _authKey and Bearer sends
        /// _merchantKey.
        /// </summary>
        private enum AuthType
        {
            Basic,
            Bearer
        }

        /// <summary>
        /// Throws until Init has run. Init with an empty key and password still yields a non-empty
        /// value, because ":" alone encodes to "Og==".
        /// </summary>
        public string AuthKey
        {
            get
            {
                if (string.IsNullOrEmpty(_authKey))
                    throw new Exception("oPayo not initialised");

                return _authKey;
            }
        }
        /// <summary>
        /// Throws if no key was generated, or if a recorded expiry has passed. A key stored without
        /// an expiry is returned with no time check, whereas HasMerchantKeyExpired reports such a
        /// key as expired.
        /// </summary>
        public string MerchantKey
        {
            get
            {
                if (string.IsNullOrEmpty(_merchantKey))
                    throw new Exception("Merchant key not generated");

                if (_sessionCodeExpiryTime != null && _sessionCodeExpiryTime < DateTime.Now)
                    throw new Exception("Merchent key expired");

                return _merchantKey;
            }

        }

        /// <summary>
        /// True when no expiry is stored or the expiry is earlier than the local clock, so it
        /// reports expired before the first session request. It does not check whether a key
        /// exists.
        /// </summary>
        public bool HasMerchantKeyExpired
        {
            get
            {
                if (_sessionCodeExpiryTime == null) return true;

                if (_sessionCodeExpiryTime.Value < DateTime.Now) return true;

                return false;
            }
        }

        /// <summary>
        /// Error details from the most recent failed HTTP call. Each transaction method resets it
        /// to an empty instance, and MakeAPICall replaces it, possibly with null, when the server
        /// returns a non-success status.
        /// </summary>
        public APIRespError? Errors { get; private set; }
        /// <summary>
        /// These two are cleared at the start of each transaction method and set only on success. A
        /// failed call therefore leaves them null instead of showing the previous transaction.
        /// </summary>
        public string? LastTransactionID { get; private set; }
        public string? LastTransactionFourDigits { get; private set; }

        public OPayo(bool useSandbox)
        {
            _useSandbox = useSandbox;
        }

        /// <summary>
        /// Stores the settings and builds the Basic credential; nothing is sent and no argument is
        /// checked. Null arguments concatenate as empty text, so Init returns true whenever it
        /// returns at all. Example: key "k" and password "p" give "k:p", which encodes to "azpw".
        /// </summary>
        public bool Init(string integrationKey, string integrationPassword, string vendorName, string endpoint)
        {
            var isSuccess = false;
            try
            {
                _integrationKey = integrationKey;
                _integrationPassword = integrationPassword;
                _vendorName = vendorName;
                _endpoint = endpoint;
                _authKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(_integrationKey + ":" + _integrationPassword));
                isSuccess = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error initialising oPayo", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns true at once when a cached key exists and its expiry is still ahead. Otherwise
        /// it posts the vendor name to "merchant-session-keys" and caches the returned key and
        /// expiry. A failed call, a null parse result or an empty key returns false and leaves any
        /// earlier key and expiry unchanged.
        /// </summary>
        public bool GenerateMerchantSession()
        {
            var isSuccess = false;
            try
            {
                // Reuse needs both a key and a future expiry. Because a missing expiry counts as
                // expired, a key that came back without one is requested again on every call.
                if (!string.IsNullOrEmpty(_merchantKey) && !HasMerchantKeyExpired)
                {
                    isSuccess = true;
                    return isSuccess;
                }

                var reqBody = new APIReqMerchantSession
                {
                    VendorName = _vendorName
                };

                string? jsonBody;
                // Session keys are requested with Basic auth, as every call here is; none sends a
                // Bearer token.
                if (!MakeAPICall("merchant-session-keys", JsonConvert.SerializeObject(reqBody), AuthType.Basic, out jsonBody))
                {
                    return false;
                }

                // The non-generic overload returns object. The as cast yields null rather than
                // throwing when the result is not an APIRespMerchantSession.
                var respBody = JsonConvert.DeserializeObject(jsonBody, typeof(APIRespMerchantSession)) as APIRespMerchantSession;
                if (respBody == null)
                {
                    return isSuccess;
                }

                if (string.IsNullOrEmpty(respBody.MerchantSessionKey))
                {
                    return isSuccess;
                }

                _merchantKey = respBody.MerchantSessionKey;
                // Stored exactly as parsed; later checks compare it with DateTime.Now.
                _sessionCodeExpiryTime = respBody.Expiry;
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Exceptions from MakeAPICall arrive already wrapped as "Error making API call",
                // so the caller sees two layers above the original cause.
                throw new Exception("Error getting merchant key", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Charges the card named by cardID under the caller-supplied session key msk. It does not
        /// call GenerateMerchantSession, so msk must be obtained beforehand. Returns true only for
        /// status "Ok"; any other outcome fills errors with readable messages.
        /// </summary>
        public bool TakePayment(string cardID, string msk, double amount, string paymentDescription, OPayoCustomerInfo customer, out List<string>? errors)
        {
            var isSuccess = false;
            errors = new List<string>();
            LastTransactionID = null;
            LastTransactionFourDigits = null;
            Errors = new APIRespError();

            try
            {
                // Every check runs, so the caller gets all missing fields at once rather than only
                // the first. A null customer throws here and surfaces as "Error taking card
                // payment".
                if (string.IsNullOrEmpty(customer.NameOnCard)) errors.Add(@"Name on card is missing");
                if (string.IsNullOrEmpty(customer.CardHoldersFirstName)) errors.Add(@"Card holders first name is missing");
                if (string.IsNullOrEmpty(customer.CardHoldersLastName)) errors.Add(@"Card holders last name is missing");
                if (string.IsNullOrEmpty(customer.BillingAddressLine1)) errors.Add(@"Billing address line 1 is missing");
                if (string.IsNullOrEmpty(customer.BillingCity)) errors.Add(@"Billing city is missing");
                if (string.IsNullOrEmpty(customer.BillingPostcode)) errors.Add(@"Billing postal code is missing");
                if (amount <= 0) errors.Add(@"Amount is less than or equal to zero");
                if (string.IsNullOrEmpty(cardID)) errors.Add(@"No card details");
                if (string.IsNullOrEmpty(paymentDescription)) errors.Add(@"Payment description is missing");
                if (string.IsNullOrEmpty(msk)) errors.Add(@"MSK is missing");

                // Exit if validation fails
                if (errors.Any())
                {
                    return isSuccess;
                }

                var reqBody = new APIReqTransaction
                {
                    Amount = (int)Math.Round(amount * 100),
                    Description = paymentDescription,
                    VendorTxCode = Guid.NewGuid().ToString(),
                    PaymentMethod = new PaymentMethod { Card = new Card { CardIdentifier = cardID, MerchantSessionKey = msk, Reusable = false, Save = false }},
                    CustomerFirstName = customer.CardHoldersFirstName,
                    CustomerLastName = customer.CardHoldersLastName,
                    BillingAddress = new BillingAddress
                    {
                        Address1 = customer.BillingAddressLine1,
                        City = customer.BillingCity,
                        Country = "GB",
                        PostalCode = customer.BillingPostcode
                    }

                };

                string? jsonBody;
                // A non-success status has filled Errors, so the server's descriptions are passed
                // on. A success status with an empty body also returns false; Errors then still
                // holds the empty instance from the top of this method, and only the generic
                // message is added.
                if (!MakeAPICall("transactions", JsonConvert.SerializeObject(reqBody), AuthType.Basic, out jsonBody))
                {
                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }
                    else
                    {
                        errors.Add("Unable to process transaction");
                    }

                    return isSuccess;
                }

                // A body that does not fit APIRespTransaction throws here and is rethrown as
                // "Error taking card payment".
                var respBody = JsonConvert.DeserializeObject<APIRespTransaction>(jsonBody);
                if (respBody == null)
                {
                    errors.Add("No response for transaction");
                    return isSuccess;
                }

                // Only "Ok" succeeds. A status not listed below adds no message of its own and
                // falls through to the checks after the switch. For example, "NotAuthed" with an
                // unmatched address gives two messages: the issuer rejection and "Address does not
                // match card".
                switch (respBody.Status)
                {
                    case "Ok":
                        LastTransactionID = respBody.TransactionId;
                        // A success response must include paymentMethod.card. Without it this line
                        // throws into the catch below.
                        LastTransactionFourDigits = respBody.PaymentMethod.Card.LastFourDigits;
                        isSuccess = true;
                        break;
                    case "NotAuthed":
                        errors.Add("Transaction has been rejected by the card issuer");
                        break;
                    case "Rejected":
                        errors.Add("Transaction has been rejected by fraud rules");
                        break;
                    case "Malformed":
                        errors.Add("Missing data");
                        break;
                    case "Invalid":
                        errors.Add("Invalid data");
                        break;
                    case "Error":
                        errors.Add("Error taking payment");
                        break;
                }

                // Each check field that is not exactly "Matched", null included, adds its own
                // message, so one decline can list several causes.
                if (!isSuccess)
                {
                    if (respBody.AvsCvcCheck.Aaddress != "Matched")
                    {
                        errors.Add("Address does not match card");
                    }

                    if (respBody.AvsCvcCheck.PostalCode != "Matched")
                    {
                        errors.Add("Postcode does not match card");
                    }

                    if (respBody.AvsCvcCheck.SecurityCode != "Matched")
                    {
                        errors.Add("CVV does not match card");
                    }

                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }

                    // Ensures a failed call never returns with an empty list, for example when the
                    // status is unlisted and every check matched.
                    if (!errors.Any())
                    {
                        errors.Add("Error taking payment");
                    }
                }

            }
            catch (Exception ex)
            {
                // Wraps every failure, including HTTP and JSON errors, and keeps the original as
                // the inner exception.
                throw new Exception("Error taking card payment", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Charges again against an earlier transaction given by lastTransactionID, sending no card
        /// or billing details. asAuthorise picks the type "Authorise" instead of "Repeat". As in
        /// TakePayment, success means status "Ok".
        /// </summary>
        public bool RepeatPayment(string lastTransactionID, string paymentDescription, double amount, bool asAuthorise, out List<string>? errors)
        {
            var isSuccess = false;
            errors = new List<string>();
            LastTransactionID = null;
            LastTransactionFourDigits = null;
            Errors = new APIRespError();

            try
            {
                if (string.IsNullOrEmpty(lastTransactionID)) errors.Add(@"Last transaction reference is missing");
                if (amount <= 0) errors.Add(@"Amount cannot be equal to or less than zero");
                if (string.IsNullOrEmpty(paymentDescription)) errors.Add(@"Payment description is missing");


                // Exit if validation fails
                if (errors.Any())
                {
                    return isSuccess;
                }

                // paymentMethod and billingAddress still go out in the body, holding the empty
                // Card and BillingAddress from APIReqTransaction's initialisers.
                var reqBody = new APIReqTransaction
                {
                    TransactionType = asAuthorise ? "Authorise" : "Repeat",
                    ReferenceTransactionId = lastTransactionID,
                    Amount = (int)Math.Round(amount * 100),
                    Description = paymentDescription,
                    VendorTxCode = Guid.NewGuid().ToString()
                };

                // Runs after validation and before the transaction post. It reuses a cached
                // unexpired key or requests a new one. A false result stops the repeat before
                // "transactions" is called.
                if (!GenerateMerchantSession())
                {
                    errors.Add("Unable to create session key");
                    return isSuccess;
                }

                string? jsonBody;
                if (!MakeAPICall("transactions", JsonConvert.SerializeObject(reqBody), AuthType.Basic, out jsonBody))
                {
                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }
                    else
                    {
                        errors.Add("Unable to process repeat payment transaction");
                    }

                    return isSuccess;
                }

                var respBody = JsonConvert.DeserializeObject<APIRespTransaction>(jsonBody);
                if (respBody == null)
                {
                    errors.Add("No response for transaction");
                    return isSuccess;
                }

                // Same status mapping as TakePayment. The failure path below never reads
                // avsCvcCheck, so a response without that object is still handled.
                switch (respBody.Status)
                {
                    case "Ok":
                        LastTransactionID = respBody.TransactionId;
                        LastTransactionFourDigits = respBody.PaymentMethod.Card.LastFourDigits;
                        isSuccess = true;
                        break;
                    case "NotAuthed":
                        errors.Add("Transaction has been rejected by the card issuer");
                        break;
                    case "Rejected":
                        errors.Add("Transaction has been rejected by fraud rules");
                        break;
                    case "Malformed":
                        errors.Add("Missing data");
                        break;
                    case "Invalid":
                        errors.Add("Invalid data");
                        break;
                    case "Error":
                        errors.Add("Error taking payment");
                        break;
                }

                if (!isSuccess)
                {
                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }

                    // Guarantees a non-empty list on failure, with a message specific to repeats.
                    if (!errors.Any())
                    {
                        errors.Add("Error taking repeat payment");
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Error repeating payment", ex);
            }

            return isSuccess;
        }

        /// <summary>
        /// Registers a card with type "Authenticate" and Save set to true. Success is status
        /// "Registered" rather than "Ok". On success it stores the transaction id and last four
        /// digits as the other methods do.
        /// </summary>
        public bool AuthoriseCard(string cardID, string msk, double amount, OPayoCustomerInfo customer, out List<string>? errors)
        {
            var isSuccess = false;
            errors = new List<string>();
            LastTransactionID = null;
            LastTransactionFourDigits = null;
            Errors = new APIRespError();

            try
            {
                if (string.IsNullOrEmpty(customer.NameOnCard)) errors.Add(@"Name on card is missing");
                if (string.IsNullOrEmpty(customer.CardHoldersFirstName)) errors.Add(@"Card holders first name is missing");
                if (string.IsNullOrEmpty(customer.CardHoldersLastName)) errors.Add(@"Card holders last name is missing");
                if (string.IsNullOrEmpty(customer.BillingAddressLine1)) errors.Add(@"Billing address line 1 is missing");
                if (string.IsNullOrEmpty(customer.BillingCity)) errors.Add(@"Billing city is missing");
                if (string.IsNullOrEmpty(customer.BillingPostcode)) errors.Add(@"Billing postal code is missing");
                if (string.IsNullOrEmpty(cardID)) errors.Add("Card ID is missing");
                if (string.IsNullOrEmpty(msk)) errors.Add("MSK is missing");
                if (amount <= 0) errors.Add("Amount cannot be less than or equal to zero");

                // Exit if validation fails
                if (errors.Any())
                {
                    return isSuccess;
                }

                // The description is fixed text, and the amount is converted to pence as in
                // TakePayment.
                var reqBody = new APIReqTransaction
                {
                    TransactionType = "Authenticate",
                    Amount = (int)Math.Round(amount * 100),
                    Description = "ZENBENOR - Authenticate card",
                    VendorTxCode = Guid.NewGuid().ToString(),
                    PaymentMethod = new PaymentMethod { Card = new Card { CardIdentifier = cardID, MerchantSessionKey = msk, Reusable = false, Save = true } },
                    CustomerFirstName = customer.CardHoldersFirstName,
                    CustomerLastName = customer.CardHoldersLastName,
                    BillingAddress = new BillingAddress
                    {
                        Address1 = customer.BillingAddressLine1,
                        City = customer.BillingCity,
                        Country = "GB",
                        PostalCode = customer.BillingPostcode
                    }
                };

                string? jsonBody;
                if (!MakeAPICall("transactions", JsonConvert.SerializeObject(reqBody), AuthType.Basic, out jsonBody))
                {
                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }
                    else
                    {
                        errors.Add("Unable to authenticate the card");
                    }

                    return isSuccess;
                }

                var respBody = JsonConvert.DeserializeObject<APIRespTransaction>(jsonBody);
                if (respBody == null)
                {
                    errors.Add("No response for authentication");
                    return isSuccess;
                }

                switch (respBody.Status)
                {
                    // Only "Registered" succeeds here. A response with "Ok" status falls into the
                    // failure path.
                    case "Registered":
                        LastTransactionID = respBody.TransactionId;
                        LastTransactionFourDigits = respBody.PaymentMethod.Card.LastFourDigits;
                        isSuccess = true;
                        break;
                    case "NotAuthed":
                        errors.Add("Transaction has been rejected by the card issuer");
                        break;
                    case "Rejected":
                        errors.Add("Transaction has been rejected by fraud rules");
                        break;
                    case "Malformed":
                        errors.Add("Missing data");
                        break;
                    case "Invalid":
                        errors.Add("Invalid data");
                        break;
                    case "Error":
                        errors.Add("Error taking payment");
                        break;
                }

                // As in TakePayment, every check field that is not "Matched" adds a message, so
                // the response must carry avsCvcCheck when it fails.
                if (!isSuccess)
                {
                    if (respBody.AvsCvcCheck.Aaddress != "Matched")
                    {
                        errors.Add("Address does not match card");
                    }

                    if (respBody.AvsCvcCheck.PostalCode != "Matched")
                    {
                        errors.Add("Postcode does not match card");
                    }

                    if (respBody.AvsCvcCheck.SecurityCode != "Matched")
                    {
                        errors.Add("CVV does not match card");
                    }

                    if (Errors != null && Errors.Errors != null && Errors.Errors.Any())
                    {
                        foreach (var err in Errors.Errors)
                        {
                            errors.Add(err.Description);
                        }
                    }

                    if (!errors.Any())
                    {
                        errors.Add("Error authenticating card");
                    }
                    // Both failure and success leave through a return of isSuccess, so the value
                    // only depends on the switch above.
                    return isSuccess;
                }
            }
            catch (Exception)
            {
                // The thrown exception carries only this message; the caught exception is not
                // attached as its inner exception.
                throw new Exception("Unable to authorise card");
            }
            return isSuccess;
        }

        /// <summary>
        /// Posts jsonRequestBody to url, resolved against the Init endpoint, and blocks until the
        /// response arrives. Returns true only for a 2xx status with a non-empty body, which it
        /// passes out as jsonResponse. On any other status it parses the error body into Errors and
        /// returns false.
        /// </summary>
        private bool MakeAPICall(string url, string jsonRequestBody, AuthType authType, out string? jsonResponse)
        {
            var isSuccess = false;
            jsonResponse = null;

            try
            {
                // A new HttpClient is created and disposed for every call.
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(_endpoint);
                    client.DefaultRequestHeaders.Clear();
                    var message = new HttpRequestMessage(HttpMethod.Post, url);
                    if (authType == AuthType.Bearer)
                    {
                        message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _merchantKey);
                    }
                    else
                    {
                        message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", _authKey);
                    }

                    message.Content = new StringContent(jsonRequestBody, Encoding.UTF8, "application/json");
                    // .Result blocks the calling thread. A network failure surfaces as an
                    // AggregateException, which the catch below wraps.
                    var responseMessage = client.SendAsync(message).Result;
                    if (responseMessage.IsSuccessStatusCode)
                    {
                        jsonResponse = responseMessage.Content.ReadAsStringAsync().Result;
                        // A 2xx with an empty body still counts as failure, and Errors is left
                        // untouched in that case.
                        isSuccess = !string.IsNullOrEmpty(jsonResponse);
                    }
                    else
                    {
                        var jsonError = responseMessage.Content.ReadAsStringAsync().Result;
                        // First tries the errors-array shape; the internal Errors property is
                        // filled because it carries JsonProperty. A body that is not JSON throws
                        // here and surfaces as "Error making API call".
                        Errors = JsonConvert.DeserializeObject(jsonError, typeof(APIRespError)) as APIRespError;
                        if (Errors == null || Errors.Errors == null)
                        {
                            // Falls back to a single top-level error, kept only when its code is
                            // above zero. It is wrapped in a one-element array so callers read
                            // both shapes the same way. If neither shape fits, Errors stays null
                            // or holds a null array, and callers add their generic message.
                            var err = JsonConvert.DeserializeObject(jsonError, typeof(Error)) as Error;
                            if (err != null && err.Code > 0)
                            {
                                Errors = new APIRespError();
                                Errors.Errors = new Error[1];
                                Errors.Errors[0] = err;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Every failure, parse errors included, leaves as this exception. The public
                // methods wrap it once more.
                throw new Exception("Error making API call", ex);
            }

            return isSuccess;
        }
    }
}
