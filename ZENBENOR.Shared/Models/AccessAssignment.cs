/*
 * Pairs one access group with one access role, by numeric key and by object reference.
 */
#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class AccessAssignment
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int RoleId { get; set; }

        public virtual AccessGroup Group { get; set; }
        public virtual AccessRole Role { get; set; }
    }
}
