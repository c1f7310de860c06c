/*
 * Maps one OptionValue row to a ProclaimId string, one link per row.
 */
namespace ZENBENOR.Shared.Models;

public partial class ProclaimOvlink
{
    public int Id { get; set; }

    public int OptionValueId { get; set; }

    public string ProclaimId { get; set; } = null!;

    public virtual OptionValue OptionValue { get; set; } = null!;
}
