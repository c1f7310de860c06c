using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;
using SharedExt = ZENBENOR.Shared.Ext;

namespace ZENBENOR.Client
{
    /// <summary>
    /// The client's display and date helpers. Dates are shown the UK way (dd/MM/yyyy).
    /// </summary>
    public static class Ext
    {
        private static readonly CultureInfo UK = CultureInfo.GetCultureInfo("en-GB");

        /// <summary>
        /// Writes the exception to the browser console. (Written to standard error, it would also
        /// raise the page's unhandled-error bar.)
        /// </summary>
        public static void Log(this Exception ex) => Console.WriteLine(ex);

        /// <summary>
        /// An id for an element: a letter then digits.
        /// </summary>
        public static string CreateUID(int length) => "z" + SharedExt.CreateCode(length - 1);

        /// <summary>
        /// A deep copy, for editing that can be cancelled or sorting that leaves the original.
        /// </summary>
        public static T Clone<T>(this T value) =>
            JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));

        public static bool isOneOf<T>(this T value, params T[] options) => options.Contains(value);

        public static bool ToBool(bool? value) => value ?? false;

        public static string Truncate(string text, int length) =>
            text == null || text.Length <= length ? text : text.Substring(0, length) + "...";

        /// <summary>
        /// A UK driving-licence number: five letters of the surname (9 pads), six digits of the
        /// birth date, two initials (9 pads), a digit and two check characters. Spaces are ignored.
        /// </summary>
        public static bool ValidateLicense(string licence) =>
            Regex.IsMatch((licence ?? "").Replace(" ", ""), "^[A-Z9]{5}[0-9]{6}[A-Z9]{2}[0-9][A-Z0-9]{2}$", RegexOptions.IgnoreCase);

        #region Dates

        public static DateTime BOMonth() => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public static DateTime EOMonth() => BOMonth().AddMonths(1).AddTicks(-1);

        /// <summary>
        /// Weeks start on Monday.
        /// </summary>
        public static DateTime StartOfWeek() => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        public static DateTime EndOfWeek() => StartOfWeek().AddDays(7).AddTicks(-1);

        /// <summary>
        /// The suffix of the day of the month, e.g. "st" for the 21st; callers put the day before it.
        /// </summary>
        public static string GetDayOrdinal(this DateTime dt) => SharedExt.GetDayOrdinal(dt);

        public static string ToDateTimeString(this DateTime dt) => dt.ToString("dd/MM/yyyy HH:mm", UK);

        public static string ToShortDateString(this DateTime? dt) => dt?.ToString("dd/MM/yyyy", UK) ?? "";

        public static string ToMonthName(this DateTime dt) => dt.ToString("MMMM", UK);

        public static string ToMonthName(this DateOnly date) => date.ToString("MMMM", UK);

        public static string ToAriaLabel(this DateTime dt) => dt.ToString("dddd d MMMM yyyy", UK);

        public static string ToAriaLabel(this DateOnly date) => date.ToString("dddd d MMMM yyyy", UK);

        /// <summary>
        /// How long ago, e.g. "5 minutes ago"; a date in the future shows as the date.
        /// </summary>
        public static string ToDescriptiveText(this DateTime dt)
        {
            var ago = DateTime.Now - dt;
            if (ago < TimeSpan.Zero) return dt.ToDateTimeString();
            if (ago.TotalMinutes < 1) return "just now";
            if (ago.TotalHours < 1) return $"{(int)ago.TotalMinutes} minutes ago";
            if (ago.TotalDays < 1) return $"{(int)ago.TotalHours} hours ago";
            return $"{(int)ago.TotalDays} days ago";
        }

        public static DateOnly ToDateOnly(this DateTime dt) => DateOnly.FromDateTime(dt);

        public static TimeOnly ToTimeOnly(this DateTime dt) => TimeOnly.FromDateTime(dt);

        public static DateTime JoinDateTimeOnly(this DateOnly date, TimeOnly time) => date.ToDateTime(time);

        #endregion

        #region Names and addresses

        public static string ToCustomerName(this Customer customer) => customer.ToCustomersName();

        public static string ToName(this Driver driver) => driver.ToDisplayName();

        public static string ToName(this AuthorisedContact contact) => contact.ToDisplayName();

        /// <summary>
        /// First address line and postcode.
        /// </summary>
        public static string ToShortAddress(this Customer customer) =>
            string.Join(", ", new[] { customer?.AddressLine1, customer?.Postcode }.Where(x => !string.IsNullOrEmpty(x.NullTrim())));

        public static string ToAddressLine(this AuthorisedContact contact) =>
            string.Join(", ", new[] { contact.AddressLine1, contact.AddressLine2, contact.AddressLine3, contact.AddressLine4, contact.Postcode }
                .Where(x => !string.IsNullOrEmpty(x.NullTrim())));

        public static string ToDisplayInfo(this Vehicle vehicle) => $"{vehicle.Vrn} - {vehicle.VehicleMake} {vehicle.VehicleModel}";

        #endregion

        #region Options

        public static List<OptionValue> ToOVs(this List<ModelBookingContact> contacts) =>
            contacts.Select(c => new OptionValue { Id = c.ID, DisplayValue = c.Name }).ToList();

        public static List<OptionValue> ToOVs(this List<Vehicle> vehicles) =>
            vehicles.Select(v => new OptionValue { Id = v.Id, DisplayValue = v.ToDisplayInfo() }).ToList();

        #endregion
    }
}
