/*
 * Extension methods on the ORADB context: a save that also writes field-level AuditTrail rows, a
 * plain save, and lookups for vehicles, rates, bookings and contacts. The audited Save compares
 * each tracked entity's original and current values, calls the plain Save, and then adds and saves
 * the audit rows. The lookups query the context's sets directly. Depending on the method, they
 * either throw or return null when an id is zero or matches nothing.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.Models
{
    public static class ORADBExt
    {
        /// <summary>
        /// The return value is the result of the first save only. loginID and bookingID are stamped
        /// on every audit row this call creates.
        /// </summary>
        public static bool Save(this ORADB db, int loginID, int bookingID)
        {
            bool saved = false;

            try
            {
                db.ChangeTracker.DetectChanges();
                // With no tracked entries there is nothing to audit, so only the plain save runs.
                if (!db.ChangeTracker.Entries().Any())
                    return db.Save();

                List<AuditTrail> auditRecords = new();
                foreach (var entry in db.ChangeTracker.Entries())
                {
                    if (!(entry.Entity is AuditTrail))
                    {
                        // Only Modified and Deleted entries are compared; Added, Unchanged and
                        // Detached entries produce no audit rows.
                        if (entry.State != EntityState.Unchanged &&
                            entry.State != EntityState.Detached &&
                            entry.State != EntityState.Added
                            )
                        {
                            //Get the primary key
                            int recordID = int.Parse(entry.Properties.First(x => x.Metadata.IsPrimaryKey()).CurrentValue.ToString());
                            //Get the entity

                            var originalEntity = entry.OriginalValues.ToObject();
                            // The key comes from int.Parse on the text of the first primary key
                            // property, so a non-integer key throws into the catch below. Both
                            // snapshots are built as objects so their properties can be read by
                            // reflection.
                            var currentEntity = entry.CurrentValues.ToObject();

                            //Get a list of each property
                            var propertyList = entry.OriginalValues.Properties.Select(x => x.Name);

                            foreach (string property in propertyList)
                            {
                                if (!entry.Property(property).Metadata.IsPrimaryKey())
                                {
                                    // Values are compared as strings, with null read as empty, so
                                    // null and empty count as equal. Example: old 5 and new 7 give
                                    // one row with OldValue 5 and NewValue 7, while null before
                                    // and empty after give no row.
                                    var oldString = "";
                                    if (originalEntity.GetType().GetProperty(property).GetValue(originalEntity) != null)
                                    {
                                        oldString = originalEntity.GetType().GetProperty(property).GetValue(originalEntity).ToString();
                                    }

                                    var newString = "";
                                    if (currentEntity.GetType().GetProperty(property).GetValue(currentEntity) != null)
                                    {
                                        newString = currentEntity.GetType().GetProperty(property).GetValue(currentEntity).ToString();
                                    }


                                    if (!string.IsNullOrEmpty(oldString) || !string.IsNullOrEmpty(newString))
                                    {
                                        if (string.IsNullOrEmpty(oldString))
                                        {
                                            oldString = "";
                                        }

                                        if (string.IsNullOrEmpty(newString))
                                        {
                                            newString = "";
                                        }

                                        if (oldString != newString)
                                        {
                                            // TableName drops the model namespace prefix, so
                                            // ZENBENOR.Shared.Models.Vehicle is stored as Vehicle.
                                            // CreatedStamp is in local time.
                                            auditRecords.Add(new()
                                            {
                                                CreatedById = loginID,
                                                CreatedStamp = DateTime.Now,
                                                TableName = entry.Metadata.Name.Replace("ZENBENOR.Shared.Models.", ""),
                                                FieldName = property,
                                                OldValue = oldString,
                                                NewValue = newString,
                                                RelationId = recordID,
                                                BookingId = bookingID
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                // The comparison above must run before this call, because SaveChanges resets
                // tracked entries to Unchanged and their original values to the saved ones.
                saved = db.Save();
                if (auditRecords.Any())
                {
                    // Audit rows go in a second, separate save, so a failure here leaves the main
                    // changes already written.
                    auditRecords.ForEach(x => { db.AuditTrails.Add(x).State = EntityState.Added; });
                    db.Save();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from either save, is rethrown with the original
                // exception kept as the inner exception.
                throw new Exception("Error running audit save process", ex);
            }

            return saved;
        }



        public static bool Save(this ORADB db)
        {
            return db.SaveChanges() > 0;
        }

        public static VehicleRate GetActiveRate(this ORADB db, int vehicleID)
        {
            if (vehicleID == 0)
            {
                throw new Exception("Vehicle ID is zero");
            }
            else if (!db.Vehicles.Any(x => x.Id == vehicleID))
            {
                throw new Exception("No vehicle exists for id " + vehicleID);
            }

            // Picks the rate with the latest InceptionDate that is not after now; First throws if
            // no rate has started yet. Example: rates starting 10 days ago and in 5 days give the
            // one from 10 days ago.
            return db.VehicleRates.OrderByDescending(x => x.InceptionDate).Where(x => x.InceptionDate <= DateTime.Now).Where(x => x.VehicleId == vehicleID).First();

        }

        /// <summary>
        /// Returns active vehicles except rows whose Id equals one of the three VehicleSize WAV
        /// values, which GetVehicleTypes returns instead.
        /// </summary>
        public static List<Vehicle> GetActiveVehicles(this ORADB db)
        {
            return db.Vehicles.Where(x => x.Active && x.Id != (int)VehicleSize.SmallWAV && x.Id != (int)VehicleSize.MediumWAV && x.Id != (int)VehicleSize.LargeWAV).ToList();
        }
        /// <summary>
        /// Applies the same filter, with CurrentBranch eager-loaded when includeBranch is true.
        /// </summary>
        public static List<Vehicle> GetActiveVehicles(this ORADB db, bool includeBranch)
        {
            if (!includeBranch)
            {
                return GetActiveVehicles(db);
            }
            else
                return db.Vehicles.Include(x => x.CurrentBranch).Where(x => x.Active && x.Id != (int)VehicleSize.SmallWAV && x.Id != (int)VehicleSize.MediumWAV && x.Id != (int)VehicleSize.LargeWAV).ToList();
        }

        public static List<Vehicle> GetVehicleTypes(this ORADB db)
        {
            return db.Vehicles.Where(x => x.Id == (int)VehicleSize.SmallWAV || x.Id == (int)VehicleSize.MediumWAV || x.Id == (int)VehicleSize.LargeWAV).ToList();
        }

        /// <summary>
        /// Returns null, not an exception, for a zero or unknown vehicle id.
        /// </summary>
        public static VehicleBooking GetNextBooking(this ORADB db, int vehicleID)
        {
            if (vehicleID == 0)
            {
                return null;
            }

            if (!db.Vehicles.Any(x => x.Id == vehicleID))
            {
                return null;
            }
            else
            {
                // Only the date part of StartDate is compared with today, so a booking that
                // started earlier today still counts; the earliest start wins.
                var nextBooking = db.VehicleBookings.Include(x => x.Reason).Where(x => x.StartDate.Date >= DateTime.Now.Date).Where(x => x.VehicleId == vehicleID).OrderBy(x => x.StartDate).FirstOrDefault();
                // When nothing is found, nextBooking?.Id is null, which is not 0, so null is
                // returned through this branch.
                if (nextBooking?.Id != 0)
                {
                    return nextBooking;
                }
                else
                    return null;
            }

        }

        /// <summary>
        /// Re-reads the entity from the database, discarding unsaved in-memory changes to it.
        /// </summary>
        public static void Reload(this ORADB db, object entity)
        {
            db.Entry(entity).Reload();
        }
        public static void Reload(this ORADB db, List<object> entities)
        {
            entities.ForEach(x =>
            {
                db.Reload(x);
            });
        }

        /// <summary>
        /// Results are ordered customer first, then authorised contacts, then drivers without a
        /// CustomerId. A missing booking makes First throw, and the catch wraps that exception.
        /// </summary>
        public static List<ModelBookingContact> GetBookingContacts(this ORADB db, int bookingID)
        {
            List<ModelBookingContact> results = new();

            try
            {
                results.Add(new(db.Bookings.Include(x => x.Customer).Where(x => x.Id == bookingID).First().Customer));

                if (db.AuthorisedContacts.Any(x => x.BookingId == bookingID))
                {
                    db.AuthorisedContacts.Where(x => x.BookingId == bookingID).ToList().ForEach(x =>
                    {
                        results.Add(new(x));
                    });
                }

                if (db.Drivers.Any(x => x.BookingId == bookingID && !x.CustomerId.HasValue))
                {
                    db.Drivers.Where(x => x.BookingId == bookingID && !x.CustomerId.HasValue).ToList().ForEach(x =>
                    {
                        results.Add(new ModelBookingContact(x));
                    });
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get booking contacts", ex);
            }

            return results;
        }

        /// <summary>
        /// Prefers the latest-starting active hire booking; only if none exists does it use the
        /// reservation, otherwise null. Cancelled bookings are ignored.
        /// </summary>
        public static VehicleBooking GetActiveVehicleBooking(this ORADB db, int bookingID)
        {
            // Non-cancelled rows are loaded once, and the reason checks and ordering below run in
            // memory on that list.
            var bookings = db.VehicleBookings.Where(x => x.BookingId == bookingID && !x.Cancelled).ToList();
            if (!bookings.Any()) return null;

            if (bookings.Any(x => x.ReasonId == (int)VehicleBookingReason.Hire))
            {
                return bookings.Where(x => x.ReasonId == (int)VehicleBookingReason.Hire).OrderBy(x => x.StartDate).Last();
            }
            else if (bookings.Any(x => x.ReasonId == (int)VehicleBookingReason.Reservation))
            {
                return bookings.Where(x => x.ReasonId == (int)VehicleBookingReason.Reservation).OrderBy(x => x.StartDate).Last();
            }
            else
                return null;
        }

        public static int GetBookingsCountForCustomer(this ORADB db, int customerId)
        {
            int bookingsCompleted = 0;

            // Counts only bookings with HireEndedDate set; First throws when no customer has this
            // id.
            bookingsCompleted = db.Customers.Include(x => x.Bookings).Where(x => x.Id == customerId).First().Bookings.Where(x => x.HireEndedDate.HasValue).Count();

            return bookingsCompleted;
        }
    }
}
