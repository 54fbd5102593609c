/*
 * Catalog test item shapes, a name for each commission type. The list input's Type and Name are
 * optional filters, and a Type given in the query is converted by FromQuery through the enum's
 * converter.
 */
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Enums;

namespace Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

public class TestRoomCommissionTestItemDto : EntityDto<Guid>
{
    public TestRoomCommissionType Type { get; set; }
    public string Name { get; set; }
}

public class CreateTestRoomCommissionTestItemDto
{
    public TestRoomCommissionType Type { get; set; }
    public string Name { get; set; }
}

public class UpdateTestRoomCommissionTestItemDto : CreateTestRoomCommissionTestItemDto
{
}

public class TestRoomCommissionTestItemGetListInput : PagedAndSortedResultRequestDto
{
    public TestRoomCommissionType? Type { get; set; }
    public string? Name { get; set; }
}
