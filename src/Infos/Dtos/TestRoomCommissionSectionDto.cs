/*
 * Section shapes: the read DTO adds the id, the update shape reuses create's Name and Code, and
 * the list input adds optional Name and Code to paging and sorting, filled from the query by
 * FromQuery. The contract DTOs have no fields.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;

public class TestRoomCommissionSectionDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Code { get; set; }
}

public class CreateTestRoomCommissionSectionDto
{
    public string Name { get; set; }
    public string Code { get; set; }
}

public class UpdateTestRoomCommissionSectionDto : CreateTestRoomCommissionSectionDto
{
}

public class TestRoomCommissionSectionGetListInput : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
    public string? Code { get; set; }
}

public class TestRoomCommissionContractDto : EntityDto<Guid>
{
}

public class CreateTestRoomCommissionContractDto
{
}

public class UpdateTestRoomCommissionContractDto
{
}
