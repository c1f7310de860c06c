/*
 * Holds one vehicle's search result: whether it is suitable, reasons if not, clashing bookings,
 * and a tally of requirements met against requirements asked for.
 */
using System.Collections.Generic;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared
{
    public class ModelVehicleSearch
    {
        public Vehicle Vehicle { get; set; }
        public List<VehicleBooking> Bookings { get; set; } = new(); // This is used if there are booking clashes

        public VehicleSuitableForHire IsSuitable { get; set; }
        public RequirementsRatio Rating { get; set; } = new RequirementsRatio();

        public List<string> IsNotSuitableReasons { get; set; } = new List<string>();

        public class RequirementsRatio
        {
            public int RequirementsGot { get; set; }
            public int RequirementsWanted { get; set; }
            public List<string> RequirementsGotInfo { get; set; } = new List<string>();
            public List<string> RequirementsMissing { get; set; } = new List<string>();

            /// <summary>
            /// Each call counts one wanted requirement and files its name as met or missing; after
            /// three calls with two met, RequirementsGot is 2 and RequirementsWanted is 3.
            /// </summary>
            public void AddRequirement(bool conditionMet, string requirementName)
            {
                RequirementsWanted++;
                if (conditionMet)
                {
                    RequirementsGot++;
                    RequirementsGotInfo.Add(requirementName);
                }
                else
                {
                    RequirementsMissing.Add(requirementName);
                }
            }
        }

    }
}
