using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.TestRoom.Clients;

/// <summary>
/// The client that asked for the records of a commission record, on the cement press (K).
/// </summary>
public class KClient : AggregateRoot<Guid>
{
    public Guid CommissionRecordId { get; set; }
    public string CreatorCompany { get; set; }
}

public class WClient : AggregateRoot<Guid>
{
    public Guid CommissionRecordId { get; set; }
    public string CreatorCompany { get; set; }
}

public class YClient : AggregateRoot<Guid>
{
    public Guid CommissionRecordId { get; set; }
    public string CreatorCompany { get; set; }
}

public interface IKClientRepository : IRepository<KClient, Guid>
{
}

public interface IWClientRepository : IRepository<WClient, Guid>
{
}

public interface IYClientRepository : IRepository<YClient, Guid>
{
}
