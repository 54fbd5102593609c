using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.TestRoom.Rules;

/// <summary>
/// The least values that a material (Name, e.g. HRB400E) must reach on the universal tester (W),
/// and the most (MaxRelRel) that its measured to specified ReL may be; 0 sets no limit.
/// </summary>
public class WRule : AggregateRoot<Guid>
{
    public string Name { get; set; }
    public string Standard { get; set; }
    public double MinReL { get; set; }
    public double MinRm { get; set; }
    public double MinRmReL { get; set; }
    public double MaxRelRel { get; set; }
    public double MinA { get; set; }
    public double MinAgt { get; set; }

    protected WRule() { }

    public WRule(Guid id, string name, string standard, double minReL, double minRm, double minRmReL, double maxRelRel, double minA, double minAgt)
        : base(id)
    {
        Name = name;
        Standard = standard;
        MinReL = minReL;
        MinRm = minRm;
        MinRmReL = minRmReL;
        MaxRelRel = maxRelRel;
        MinA = minA;
        MinAgt = minAgt;
    }
}

public interface IWRuleRepository : IRepository<WRule, Guid>
{
    /// <returns>null when no rule has that name</returns>
    Task<WRule?> GetByNameAsync(string name);
}
