/*
 * Describes a named access group, switchable through Active, linked to roles through assignment
 * rows and to its logins.
 */
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class AccessGroup
    {
        public AccessGroup()
        {
            // Both collections start empty rather than null.
            AccessAssignments = new HashSet<AccessAssignment>();
            Logins = new HashSet<Login>();
        }

        public int Id { get; set; }
        public string GroupName { get; set; }
        public bool Active { get; set; }

        public virtual ICollection<AccessAssignment> AccessAssignments { get; set; }
        public virtual ICollection<Login> Logins { get; set; }
    }
}
