/*
 * Declares the per-specimen result entities of the three TestRoom record kinds, with their
 * repositories. Only KDetail carries its RecordId, and only its repository adds a lookup by
 * record.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.TestRoom.Records;

/// <summary>
/// A specimen result of a cement press (K) record.
/// </summary>
public class KDetail : Entity<Guid>
{
    public Guid RecordId { get; set; }
}

public class WDetail : Entity<Guid>
{
}

public class YDetail : Entity<Guid>
{
}

public interface IKDetailRepository : IRepository<KDetail, Guid>
{
    Task<List<KDetail>> GetListByRecordIdAsync(Guid recordId);
}

public interface IWDetailRepository : IRepository<WDetail, Guid>
{
}

public interface IYDetailRepository : IRepository<YDetail, Guid>
{
}
