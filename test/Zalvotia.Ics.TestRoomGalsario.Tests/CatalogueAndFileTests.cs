/*
 * Drives the test-item, section and file application services through the base class's CallAsync,
 * so each create, update, delete and query runs in its own scope and unit of work and sees what
 * earlier calls stored. The catalogue tests check that list filters combine, that a name or code
 * filter matches part of a value, and that an empty filter counts everything. The file test checks
 * that a second save to a path replaces the bytes and that an unknown path reads back as null.
 */
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Infos;
using Zalvotia.Ics.TestRoomGalsario.Infos.Dtos;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Tests;

public class CatalogueAndFileTests : TestRoomGalsarioTestBase
{
    [Fact]
    public async Task Test_items_are_kept_filtered_by_type_and_name_and_listed_by_type()
    {
        // Local helpers keep each call to one line; Create returns the stored DTO so later steps
        // can use its Id.
        Task<TestRoomCommissionTestItemDto> Create(TestRoomCommissionType type, string name) =>
            CallAsync<ITestRoomCommissionTestItemAppService, TestRoomCommissionTestItemDto>(s => s.CreateAsync(new() { Type = type, Name = name }));
        var tensile = await Create(TestRoomCommissionType.钢筋原材料检测, "拉伸性能");
        var bending = await Create(TestRoomCommissionType.钢筋原材料检测, "弯曲性能");
        await Create(TestRoomCommissionType.CzjgjwlgcZdjcqk, "抗压强度");

        Task<long> CountAsync(TestRoomCommissionTestItemGetListInput input) =>
            CallAsync<ITestRoomCommissionTestItemAppService, long>(async s => (await s.GetListAsync(input)).TotalCount);
        Assert.Equal(2, await CountAsync(new() { Type = TestRoomCommissionType.钢筋原材料检测 }));
        // "弯曲" is only part of the second item's name, so a count of 1 shows the name filter
        // matches contained text rather than the whole name.
        Assert.Equal(1, await CountAsync(new() { Name = "弯曲" }));
        // Both filters apply together: the only name containing "拉伸" belongs to an item of the
        // first type, so asking for CzjgjwlgcZdjcqk with that name finds none.
        Assert.Equal(0, await CountAsync(new() { Type = TestRoomCommissionType.CzjgjwlgcZdjcqk, Name = "拉伸" }));
        Assert.Equal(3, await CountAsync(new()));

        await CallAsync<ITestRoomCommissionTestItemAppService, TestRoomCommissionTestItemDto>(s => s.UpdateAsync(bending.Id, new() { Type = TestRoomCommissionType.钢筋原材料检测, Name = "反向弯曲" }));
        await CallAsync<ITestRoomCommissionTestItemAppService>(s => s.DeleteAsync(tensile.Id));
        var rebar = await CallAsync<ITestRoomCommissionTestItemAppService, Volo.Abp.Application.Dtos.ListResultDto<TestRoomCommissionTestItemDto>>(s => s.GetAllListAsync(TestRoomCommissionType.钢筋原材料检测));
        // Of the two items of the first type, one was deleted and the other renamed, and the type
        // argument leaves out the third item, so exactly one renamed item remains.
        Assert.Equal("反向弯曲", Assert.Single(rebar.Items).Name);
    }

    [Fact]
    public async Task Sections_are_kept_filtered_by_name_and_code_and_all_listed()
    {
        Task<TestRoomCommissionSectionDto> Create(string name, string code) =>
            CallAsync<ITestRoomCommissionSectionAppService, TestRoomCommissionSectionDto>(s => s.CreateAsync(new() { Name = name, Code = code }));
        var first = await Create("一标段", "BD1");
        await Create("二标段", "BD2");

        Task<long> CountAsync(TestRoomCommissionSectionGetListInput input) =>
            CallAsync<ITestRoomCommissionSectionAppService, long>(async s => (await s.GetListAsync(input)).TotalCount);
        Assert.Equal(1, await CountAsync(new() { Name = "二" }));
        Assert.Equal(2, await CountAsync(new() { Code = "BD" }));
        // Each filter alone matches one section, but no section matches both, so a count of 0
        // shows the name and code filters combine.
        Assert.Equal(0, await CountAsync(new() { Name = "一", Code = "BD2" }));

        await CallAsync<ITestRoomCommissionSectionAppService, TestRoomCommissionSectionDto>(s => s.UpdateAsync(first.Id, new() { Name = "一标段", Code = "BD01" }));
        Assert.Equal("BD01", (await CallAsync<ITestRoomCommissionSectionAppService, TestRoomCommissionSectionDto>(s => s.GetAsync(first.Id))).Code);
        await CallAsync<ITestRoomCommissionSectionAppService>(s => s.DeleteAsync(first.Id));
        var all = await CallAsync<ITestRoomCommissionSectionAppService, Volo.Abp.Application.Dtos.ListResultDto<TestRoomCommissionSectionDto>>(s => s.GetAllListAsync());
        Assert.Equal("二标段", Assert.Single(all.Items).Name);
    }

    [Fact]
    public async Task Files_are_saved_replaced_and_read_back_and_a_missing_one_is_null()
    {
        await CallAsync<ITestRoomGalsarioFileAppService>(s => s.SaveAsync("reports/r.pdf", [1, 2]));
        // This save must replace the two earlier bytes rather than add to them, so the read
        // returns just [3].
        await CallAsync<ITestRoomGalsarioFileAppService>(s => s.SaveAsync("reports/r.pdf", [3]));

        Assert.Equal([3], await CallAsync<ITestRoomGalsarioFileAppService, byte[]>(s => s.GetBytesAsync("reports/r.pdf")));
        Assert.Null(await CallAsync<ITestRoomGalsarioFileAppService, byte[]>(s => s.GetBytesAsync("missing.pdf")));
    }
}
