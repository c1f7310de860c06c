/*
 * Describes a named access role, switchable through Active, reached from groups through assignment
 * rows.
 */
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class AccessRole
    {
        public AccessRole()
        {
            // HashSet compares members by reference, as AccessAssignment defines no Equals.
            AccessAssignments = new HashSet<AccessAssignment>();
        }

        public int Id { get; set; }
        public string RoleName { get; set; }
        public bool Active { get; set; }

        public virtual ICollection<AccessAssignment> AccessAssignments { get; set; }
    }
}
