/*
 * Extension and static helpers used across the program: tidying text, joining customer, contact,
 * driver and booking fields into display strings, building CSV rows for a mailing export, wording
 * dates and time spans, making random numeric codes and testing password strength. Many helpers
 * build on NullTrim to skip blank parts, and ToMailChimpBirthdayFormat and ToYesNoString feed the
 * CSV rows. InitialContactDue and CourtesyCallDue work out follow-up times from the local clock
 * around a weekday office window. GetLatestFailedLogs picks the outbound failures since the last
 * success. No state is kept between calls.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared
{
    public static class Ext
    {
        /// <summary>
        /// Trims both ends but returns null or empty input unchanged, so callers can test the
        /// result with String.IsNullOrEmpty without a separate null check.
        /// </summary>
        public static string NullTrim(this string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return s;
            }

            return s.Trim();
        }

        /// <summary>
        /// Puts a space before every upper-case letter after the first character, so "HelloWorld"
        /// gives "Hello World" and "ABC" gives "A B C". Null, empty or whitespace-only input gives
        /// an empty string, and existing inner spaces are kept.
        /// </summary>
        public static string SplitWithSpacesAtUpperChar(this string s)
        {
            if (String.IsNullOrEmpty(s)) {
                return "";
            }
            
            // Trimming first means a leading space cannot become the kept first character, and
            // whitespace-only input returns empty at the next check.
            s = s.Trim();

            if (String.IsNullOrEmpty(s)) {
                return "";
            }

            var chars = s.ToList();

            string res = "";

            // The first character is copied without a space even when it is upper case, then
            // removed so the loop sees only the rest.
            res = chars.First().ToString();
            
            chars.RemoveAt(0);

            foreach (var item in chars) {
                if (Char.IsUpper(item)) {
                    res += " " + item.ToString();
                }
                else {
                    res += item.ToString();
                }
            }
                
            return res;
        }

        /// <summary>
        /// Appends one decimal digit per pass from the cryptographic generator, because GetInt32(0,
        /// 10) returns 0 to 9. The default gives six digits, with leading zeros kept, and a length
        /// of zero or less gives an empty string.
        /// </summary>
        public static string CreateCode(int length = 6)
        {
            string generatedCodes = "";
            while (generatedCodes.Length < length)
            {
                generatedCodes += RandomNumberGenerator.GetInt32(0, 10);

            }
            return generatedCodes;

        }  

        /// <summary>
        /// True only when the trimmed password has at least 10 characters and contains an
        /// upper-case letter, a lower-case letter, a numeric character and one of the listed
        /// symbols. "Abcdefgh1!" passes, "abcdefgh1!" fails for want of an upper-case letter, and
        /// null fails.
        /// </summary>
        public static bool CheckPwdStrength(string pwd)
        {
            pwd = pwd.NullTrim();

            if (String.IsNullOrEmpty(pwd))
            {
                return false;
            }

            // Length is counted after trimming, so surrounding spaces do not count towards the 10.
            if (pwd.Length < 10)
            {
                return false;
            }

            bool hasUpperCSet = false;
            bool hasLowerCSet = false;
            bool hasSpecialCSet = false;
            bool hasNumber = false;

            // A space is in this list, so an inner space meets the symbol rule.
            List<string> specials = new List<string>()
            {
                "(",
                "~",
                "!",
                "@",
                "#",
                "$",
                "%",
                "^",
                "&",
                "*",
                "_",
                "-",
                "+",
                "=",
                "`",
                "|",
                "\\",
                "(",
                ")",
                "{",
                "}",
                "[",
                "]",
                ":",
                ";",
                " ",
                "\"",
                "'",
                "<",
                ">",
                ",",
                ".",
                "?",
                "/",
                ")"
            };
            foreach(char c in pwd.ToArray())
            {
                if (Char.IsUpper(c))
                {
                    hasUpperCSet = true;
                }
                if (Char.IsLower(c))
                {
                    hasLowerCSet = true;
                }
                // Char.IsNumber also accepts non-ASCII numeric characters, not only 0 to 9.
                if (Char.IsNumber(c))
                {
                    hasNumber = true;
                }
                if (specials.Contains(c.ToString()))
                {
                    hasSpecialCSet = true;
                }

            }
            if (hasUpperCSet && hasLowerCSet && hasSpecialCSet && hasNumber)
            {
                return true;
            }
            return false;

        }


        /// <summary>
        /// Joins the trimmed, non-blank AddressLine1 to AddressLine4 with ", ", adding the postcode
        /// when includePostcode is true. Blank parts are left out so no empty separators appear:
        /// AddressLine1 "A", blank AddressLine2, AddressLine3 "C" and postcode "P" give "A, C, P".
        /// A null customer, or one with Id 0, gives an empty string even when its address fields
        /// are filled.
        /// </summary>
        public static string ToAddressLine(this Customer c, bool includePostcode = true)
        {
            if (c == null)
            {
                return "";
            }

            if (c.Id == 0)
            {
                return "";
            }
            List<string> add = new List<string>();
            if (!String.IsNullOrEmpty(c.AddressLine1.NullTrim()))
            {
                add.Add(c.AddressLine1.NullTrim());
            }

            if (!String.IsNullOrEmpty(c.AddressLine2.NullTrim()))
            {
                add.Add(c.AddressLine2.NullTrim());
            }

            if (!String.IsNullOrEmpty(c.AddressLine3.NullTrim()))
            {
                add.Add(c.AddressLine3.NullTrim());
            }

            if (!String.IsNullOrEmpty(c.AddressLine4.NullTrim()))
            {
                add.Add(c.AddressLine4.NullTrim());
            }

            if (includePostcode && !String.IsNullOrEmpty(c.Postcode.NullTrim()))
            {
                add.Add(c.Postcode.NullTrim());
            }

            return String.Join(", ", add);
        }

        /// <summary>
        /// Joins the trimmed, non-blank title, forenames, middle names and surname with single
        /// spaces. A null customer or one with Id 0 gives an empty string.
        /// </summary>
        public static string ToCustomersName(this Customer c)
        {
            if (c == null)
            {
                return "";
            }

            if (c.Id == 0)
            {
                return "";
            }

            string name = "";

            if (!String.IsNullOrEmpty(c.Title.NullTrim()))
            {
                name += c.Title.NullTrim() + " ";
            }
            
            if (!String.IsNullOrEmpty(c.Forenames.NullTrim()))
            {
                name += c.Forenames.NullTrim() + " ";
            }
            
            if (!String.IsNullOrEmpty(c.MiddleNames.NullTrim()))
            {
                name += c.MiddleNames.NullTrim() + " ";
            }
            
            if (!String.IsNullOrEmpty(c.Surname.NullTrim()))
            {
                name += c.Surname.NullTrim();
            }

            // Trim removes the space added after the last part when the surname is blank. Replace
            // runs a single pass, so a double space inside a part becomes one space, but three
            // spaces become two.
            name = name.Trim().Replace("  ", " ");

            return name;
        }

        /// <summary>
        /// Gives "landline / mobile" when both are set, otherwise whichever one is set. When
        /// neither is set, the mobile value is returned as it stands, which may be null or empty.
        /// Only a null customer gives "No contact numbers", and values are not trimmed.
        /// </summary>
        public static string GetLandLineAndMobile(this Customer c)
        {
            if (c == null)
            {
                return "No contact numbers";
            }

            if (!String.IsNullOrEmpty(c.LandlineNumber) && !String.IsNullOrEmpty(c.MobileNumber))
            {
                return c.LandlineNumber + " / " + c.MobileNumber;
            }
            else if (!String.IsNullOrEmpty(c.LandlineNumber))
            {
                return c.LandlineNumber;
            }
            else
            {
                return c.MobileNumber;
            }
        }

        /// <summary>
        /// Yields one comma-joined line per customer: email, forenames, surname, birthday as dd/MM,
        /// then consent as Yes/No. A value holding a comma, quote or line break is quoted.
        /// </summary>
        public static IEnumerable<string> ToMailChimpCSVRow(this IEnumerable<Customer> customers)
        {
            // As an iterator method, rows are produced lazily: customers is read only as the
            // caller enumerates, and each new enumeration walks it again.
            foreach (var c in customers)
            {
                // The array order sets the column order of the row, and nulls become empty fields
                // before quoting.
                yield return String.Join(",", new string[] {
                    c.EmailAddress ?? "",
                    c.Forenames ?? "",
                    c.Surname ?? "",
                    c.Dob.ToMailChimpBirthdayFormat() ?? "",
                    c.MarketingConsent.ToYesNoString()
                }.Select(Functions.CSVBuilder.Quote));
            }
        }
        /// <summary>
        /// Joins the delivery fields the same way ToAddressLine does, but the postcode is always
        /// included and there is no Id check. A null booking gives an empty string.
        /// </summary>
        public static string ToDeliveryAddressLine(this VehicleBooking vb)
        {
            if (vb == null)
            {
                return "" ;
            }

            List<string> add = new List<string>();
            if (!String.IsNullOrEmpty(vb.DeliveryAddressLine1.NullTrim()))
            {
                add.Add(vb.DeliveryAddressLine1.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.DeliveryAddressLine2.NullTrim()))
            {
                add.Add(vb.DeliveryAddressLine2.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.DeliveryAddressLine3.NullTrim()))
            {
                add.Add(vb.DeliveryAddressLine3.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.DeliveryAddressLine4.NullTrim()))
            {
                add.Add(vb.DeliveryAddressLine4.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.DeliveryAddressLinePostcode.NullTrim()))
            {
                add.Add(vb.DeliveryAddressLinePostcode.NullTrim());
            }

            return String.Join(", ", add);
        }

        /// <summary>
        /// Mirrors ToDeliveryAddressLine over the collection address fields, postcode included.
        /// </summary>
        public static string ToCollectionAddressLine(this VehicleBooking vb)
        {
            if (vb == null)
            {
                return "";
            }

            List<string> add = new List<string>();
            if (!String.IsNullOrEmpty(vb.CollecttionAddressLine1.NullTrim()))
            {
                add.Add(vb.CollecttionAddressLine1.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.CollecttionAddressLine2.NullTrim()))
            {
                add.Add(vb.CollecttionAddressLine2.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.CollecttionAddressLine3.NullTrim()))
            {
                add.Add(vb.CollecttionAddressLine3.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.CollecttionAddressLine4.NullTrim()))
            {
                add.Add(vb.CollecttionAddressLine4.NullTrim());
            }

            if (!String.IsNullOrEmpty(vb.CollecttionAddressLinePostcode.NullTrim()))
            {
                add.Add(vb.CollecttionAddressLinePostcode.NullTrim());
            }

            return String.Join(", ", add);
        }

        /// <summary>
        /// Returns only the English suffix for the day of the month. Days 11, 12 and 13 fall to the
        /// default and give "th", while day 22 gives "nd".
        /// </summary>
        public static string GetDayOrdinal(this DateTime dt)
        {
            switch (dt.Day)
            {
                case 1:
                case 21:
                case 31:
                    return "st";
                case 2:
                case 22:
                    return "nd";
                case 3:
                case 23:
                    return "rd";
                default:
                    return "th";


            }

        }
        /// <summary>
        /// Inclusive test against local time: with Days 7, a date exactly 7 days before now, or
        /// anything earlier, counts. A negative Days compares against a point in the future, so
        /// recent dates also pass.
        /// </summary>
        public static bool IsMoreThanXDaysOld(this DateTime dt, int Days)
        {
            return dt <= DateTime.Now.AddDays((Days * -1));
        }

        /// <summary>
        /// A missing date never counts as old.
        /// </summary>
        public static bool IsMoreThanXDaysOld(this DateTime? dt, int Days)
        {
            if (!dt.HasValue)
            {
                return false;
            }

            return dt.Value.IsMoreThanXDaysOld(Days);
        }

        /// <summary>
        /// Two-digit day, then two-digit month, with the year dropped: day 5 of month 3 gives
        /// "05/03". Null gives an empty string.
        /// </summary>
        public static string ToMailChimpBirthdayFormat(this DateTime? dt)
        {
            if (dt.HasValue)
            {
                return dt.Value.Day.ToString("#00") + "/" + dt.Value.Month.ToString("#00");
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Null gives an empty string; a value is formatted by the non-nullable overload.
        /// </summary>
        public static string ToDaysHoursMinutesSeconds(this TimeSpan? ts)
        {
            if (ts.HasValue)
            {
                return ts.Value.ToDaysHoursMinutesSeconds();
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Whole days are written in front only when positive, singular for exactly 1. Hours are
        /// not padded but minutes and seconds are, so 1 day 2 h 3 min 4 s gives "1 day 2:03:04" and
        /// 45 s gives "0:00:45".
        /// </summary>
        public static string ToDaysHoursMinutesSeconds(this TimeSpan ts)
        {
            var txt = "";
            if (ts.Days > 0)
            {
                txt += $"{ts.Days} {(ts.Days > 1 ? "days" : "day")} ";
            }
            var min = ts.Minutes.ToString();
            if (min.Length == 1)
            {
                min = "0" + min;
            }
            var sec = ts.Seconds.ToString();
            if (sec.Length == 1)
            {
                sec = "0" + sec;
            }
            txt += $"{ts.Hours}:{min}:{sec}";
            
            return txt;
        }

        public static string ToYesNoString(this bool value)
        {
            if (!value)
            {
                return "No";
            }
            return "Yes";
        }



        /// <summary>
        /// Produces one address per entry, in list order. Null addresses inside entries are passed
        /// through as null.
        /// </summary>
        public static List<string> ToStringList(this List<EmailAddressBook> emails)
        {
            List<string> results = new List<string>();

            emails.ForEach(email =>
            {
                results.Add(email.EmailAddress);
            });

            return results;
        }

        /// <summary>
        /// Works out when first contact is due from the local clock. On a weekday from 09:00 to
        /// 17:59 it is 30 minutes from now. Outside those hours on Monday to Thursday it is the
        /// next day at 09:30, so Tuesday 07:00 gives Wednesday 09:30, not Tuesday. Friday out of
        /// hours and Saturday give Monday 09:30, and Sunday gives Monday 09:20.
        /// </summary>
        public static DateTime InitialContactDue()
        {

            if (DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday)
            {
                // Hour <= 17 keeps the whole 17:00 to 17:59 hour inside the window.
                if (DateTime.Now.Hour >= 9 && DateTime.Now.Hour <= 17)
                {
                    return DateTime.Now.AddMinutes(30);
                }
                else if ((DateTime.Now.AddDays(1)).DayOfWeek != DayOfWeek.Saturday && (DateTime.Now.AddDays(1)).DayOfWeek != DayOfWeek.Sunday)
                {
                    // Builds a new DateTime from tomorrow's date so the time resets to 09:30
                    // instead of keeping the current time of day.
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, (DateTime.Now.AddDays(1)).Day, 9, 30, 0);
                }
                else if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                {
                    return new DateTime(DateTime.Now.AddDays(3).Year, DateTime.Now.AddDays(3).Month, DateTime.Now.AddDays(3).Day, 9, 30, 0);
                }
                else
                {
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 9, 20, 0);
                }
            }
            else
            {
                if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
                {
                    return new DateTime(DateTime.Now.AddDays(2).Year, DateTime.Now.AddDays(2).Month, DateTime.Now.AddDays(2).Day, 9, 30, 0);
                }
                else
                {
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 9, 20, 0);
                }

            }

        }

        /// <summary>
        /// Uses the same out-of-hours and weekend rules as InitialContactDue. Within weekday hours,
        /// the call is due one day later at the current time, or three days later on Monday when
        /// today is Friday.
        /// </summary>
        public static DateTime CourtesyCallDue()
        {
            if (DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday)
            {
                if (DateTime.Now.Hour >= 9 && DateTime.Now.Hour <= 17)
                {
                    if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                    {
                        return DateTime.Now.AddDays(3);

                    }
                    else
                    {
                        return DateTime.Now.AddDays(1);
                    }
                }
                else if ((DateTime.Now.AddDays(1)).DayOfWeek != DayOfWeek.Saturday && (DateTime.Now.AddDays(1)).DayOfWeek != DayOfWeek.Sunday)
                {
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, (DateTime.Now.AddDays(1)).Day, 9, 30, 0);
                }
                else if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                {
                    return new DateTime(DateTime.Now.AddDays(3).Year, DateTime.Now.AddDays(3).Month, DateTime.Now.AddDays(3).Day, 9, 30, 0);
                }
                else
                {
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 9, 20, 0);
                }
            }
            else
            {
                if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
                {
                    return new DateTime(DateTime.Now.AddDays(2).Year, DateTime.Now.AddDays(2).Month, DateTime.Now.AddDays(2).Day, 9, 30, 0);
                }
                else
                {
                    return new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day, 9, 20, 0);
                }

            }

        }

        /// <summary>
        /// Returns the outbound failures recorded since the latest success. An empty collection
        /// comes straight back, and if any log has no Direction the result is empty rather than
        /// partial.
        /// </summary>
        public static IEnumerable<CallLog> GetLatestFailedLogs(this ICollection<CallLog> logs)
        {
            if (logs != null && logs.Count <= 0)
            {
                return logs;
            }
            if (logs.Any(x => x.Direction == null))
            {
                return Enumerable.Empty<CallLog>();
            }
            // Sorting by Stamp makes LastOrDefault pick the success with the greatest Stamp;
            // OrderBy is stable, so ties keep collection order.
            var lastSuccessLog = logs.OrderBy(x => x.Stamp).LastOrDefault(x => x.Succesful == true);
            if (lastSuccessLog != null)
            {   
                // Uses >= so failures with the same Stamp as the last success are included.
                return logs.Where(x => (x.Succesful == false && x.Direction.DisplayValue == "Outbound") && x.Stamp >= lastSuccessLog.Stamp);
            }
            else
            {
                // With no success yet, every failed outbound log counts, whatever its Stamp. Both
                // branches return a deferred query that reads logs only when it is enumerated.
                return logs.Where(x => x != null && x.Succesful == false && x.Direction?.DisplayValue == "Outbound");

            }
        }

        /// <summary>
        /// Negation of In: with no values, In is false and NotIn is true.
        /// </summary>
        public static bool NotIn(this int i, params int[] values) => !In(i, values);

        /// <summary>
        /// Linear scan that stops at the first match: 3.In(1, 2, 3) is true and 4.In(1, 2, 3) is
        /// false.
        /// </summary>
        public static bool In(this int i, params int[] values)
        {
            foreach (int value in values)
            {
                if (value == i)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Joins the trimmed, non-blank title, forename, middle names and surname with single
        /// spaces. Unlike ToCustomersName, there is no Id check.
        /// </summary>
        public static string ToDisplayName(this AuthorisedContact contact)
        {
            List<string> name = new List<string>();
            if (!String.IsNullOrEmpty(contact.Title.NullTrim()))
            {
                name.Add(contact.Title.NullTrim());
            }
            if (!String.IsNullOrEmpty(contact.Forename.NullTrim()))
            {
                name.Add(contact.Forename.NullTrim());
            }
            
            if (!String.IsNullOrEmpty(contact.MiddleNames.NullTrim()))
            {
                name.Add(contact.MiddleNames.NullTrim());
            }
            
            if (!String.IsNullOrEmpty(contact.Surname.NullTrim()))
            {
                name.Add(contact.Surname.NullTrim());
            }

            return String.Join(" ", name);
        }

        /// <summary>
        /// Works the same as the AuthorisedContact overload, reading the driver's Forenames field.
        /// </summary>
        public static string ToDisplayName(this Driver driver)
        {
            List<string> name = new List<string>();
            if (!String.IsNullOrEmpty(driver.Title.NullTrim()))
            {
                name.Add(driver.Title.NullTrim());
            }
            if (!String.IsNullOrEmpty(driver.Forenames.NullTrim()))
            {
                name.Add(driver.Forenames.NullTrim());
            }

            if (!String.IsNullOrEmpty(driver.MiddleNames.NullTrim()))
            {
                name.Add(driver.MiddleNames.NullTrim());
            }

            if (!String.IsNullOrEmpty(driver.Surname.NullTrim()))
            {
                name.Add(driver.Surname.NullTrim());
            }

            return String.Join(" ", name);

        }
    }
}
