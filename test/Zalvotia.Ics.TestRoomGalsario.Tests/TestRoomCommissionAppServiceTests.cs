/*
 * Exercises the commission application service and its repositories directly: create, read,
 * update, delete and listing, the defaults offered for a new commission, and updates of report
 * data. Samples are read in OrderNum order, test items are stored as one comma-joined string, and
 * deleting a commission removes its sample rows. One test first publishes a K record event to show
 * how an update treats a sample row that the event created.
 */
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.TestRoom.Records.Etos;
using Zalvotia.Ics.TestRoomGalsario.Enums;
using Zalvotia.Ics.TestRoomGalsario.Records;
using Zalvotia.Ics.TestRoomGalsario.Records.Dtos;

namespace Zalvotia.Ics.TestRoomGalsario.Tests;

public class TestRoomCommissionAppServiceTests : TestRoomGalsarioTestBase
{
    [Fact]
    public async Task Commission_is_created_read_with_ordered_samples_and_deleted_with_them()
    {
        var created = await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0001", [],
            d => d.SampleInfoList = [new() { OrderNum = 2, SampleNumber = "S2" }, new() { OrderNum = 1, SampleNumber = "S1" }]);

        var read = await CommissionAsync(s => s.GetAsync(created.Id));
        Assert.Equal(["拉伸性能", "弯曲性能"], read.TestItem);
        Assert.Equal(["S1", "S2"], read.SampleInfoList.Select(d => d.SampleNumber));
        Assert.All(read.SampleInfoList, d => Assert.Empty(d.TestItemList));

        await CallAsync<ITestRoomCommissionAppService>(s => s.DeleteAsync(created.Id));
        await Assert.ThrowsAsync<EntityNotFoundException>(() => CommissionAsync(s => s.GetAsync(created.Id)));
        Assert.Empty(await CallAsync<ITestRoomCommissionSampleInfoRepository, List<TestRoomCommissionSampleInfo>>(r => r.GetListAsync()));
    }

    [Fact]
    public async Task Test_items_are_stored_joined_and_read_as_a_list()
    {
        var created = await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0001", []);
        Assert.Equal("拉伸性能,弯曲性能", (await CallAsync<ITestRoomCommissionRepository, TestRoomCommission>(r => r.GetAsync(created.Id))).TestItem);

        var updated = await CommissionAsync(s => s.UpdateAsync(created.Id, new UpdateTestRoomCommissionDto { TestItem = [], SampleInfoList = [] }));
        Assert.Empty(updated.TestItem);
        // An empty list is stored as an empty string and read back as an empty list.
        Assert.Equal("", (await CallAsync<ITestRoomCommissionRepository, TestRoomCommission>(r => r.GetAsync(created.Id))).TestItem);
    }

    [Fact]
    public async Task List_filters_by_entrust_and_contract_number_and_pages()
    {
        await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0001", []);
        await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0002", []);
        await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-02-0001", [], d => d.ContractNumber = "HT-02");

        // 0001 matches both HT-01-0001 and HT-02-0001, so EntrustNumber filters by containment,
        // not equality.
        Assert.Equal(2, (await CommissionAsync(s => s.GetListAsync(new TestRoomCommissionGetListInput { EntrustNumber = "0001" }))).TotalCount);
        var byContract = await CommissionAsync(s => s.GetListAsync(new TestRoomCommissionGetListInput { ContractNumber = "HT-02" }));
        Assert.Equal("HT-02-0001", Assert.Single(byContract.Items).EntrustNumber);
        // Sorted by EntrustNumber, the three are HT-01-0001, HT-01-0002 and HT-02-0001. Skipping
        // one and taking one gives HT-01-0002, while TotalCount still counts all three because it
        // is taken before paging.
        var page = await CommissionAsync(s => s.GetListAsync(new TestRoomCommissionGetListInput { SkipCount = 1, MaxResultCount = 1, Sorting = "EntrustNumber" }));
        Assert.Equal(3, page.TotalCount);
        Assert.Equal("HT-01-0002", Assert.Single(page.Items).EntrustNumber);
    }

    [Fact]
    public async Task Update_sets_titles_and_company_and_maps_samples_in_their_order_clearing_test_items_of_unnumbered()
    {
        var created = await CreateCommissionAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk, "JC-01-0001", ["S1", "S2"]);
        // The event's sample row is made last but, with OrderNum 0, is read first; the commission
        // having no sample number, it has none.
        var eventData = new KRecordEto { RecordId = created.Id, SampleId = Guid.NewGuid(), Age = 3, Details = [new() { Stress = 30 }] };
        await PublishAsync(eventData);
        Assert.NotEmpty((await CommissionAsync(s => s.GetAsync(created.Id))).SampleInfoList[0].TestItemList);

        // In the order read, the last sample (S2) left out.
        var updated = await CommissionAsync(s => s.UpdateAsync(created.Id, new UpdateTestRoomCommissionDto
        {
            EntrustNumber = "JC-01-0002",
            SampleInfoList = [new() { OrderNum = 3 }, new() { OrderNum = 1, SampleNumber = "A" }]
        }));

        // The update sets the titles and ConstructionCompany from the commission type, though the
        // DTO gives none of them.
        Assert.Equal("水泥物理性能检测委托单", updated.EntrustTitle);
        Assert.Equal("水泥物理性能检测报告", updated.SampleTitle);
        Assert.Equal("工地试验室", updated.ConstructionCompany);
        // ReportNumber follows the new EntrustNumber.
        Assert.Equal("JC-01-0002", updated.ReportNumber);
        var read = await CommissionAsync(s => s.GetAsync(created.Id));
        // Before the update the read order was [event row, S1, S2], and the two DTOs were applied
        // to the first two rows. The event row got OrderNum 3 and no number, and S1 got OrderNum 1
        // and the number A, while S2 was kept. Sorting by OrderNum then gives A, S2, event row.
        Assert.Equal(["A", "S2", null], read.SampleInfoList.Select(d => d.SampleNumber));
        Assert.Equal(eventData.SampleId, read.SampleInfoList[2].CommissionSampleId);
        // The event row now has no sample number, so its test items are cleared.
        Assert.Empty(read.SampleInfoList[2].TestItemList);
    }

    [Fact]
    public async Task Default_commission_has_the_next_numbers_and_the_samples_of_its_type()
    {
        var year = DateTime.Today.Year;
        // This later commission has the lower serial, so the next serial, 0042, follows the
        // highest one (0041), not the latest. Both existing rows are rebar commissions yet still
        // number the cement default, so numbering is shared across types.
        await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "JC-Z2024-0326-0009", [], d => d.EntrustSerialNumber = $"TZFZ-{year}-0041");
        await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "JC-Z2024-0326-0010", [], d => d.EntrustSerialNumber = $"TZFZ-{year}-0040");

        var cement = await CommissionAsync(s => s.GetDefaultAsync(TestRoomCommissionType.CzjgjwlgcZdjcqk));
        Assert.Equal($"TZFZ-{year}-0042", cement.EntrustSerialNumber);
        Assert.Equal("JC-Z2024-0326-0011", cement.EntrustNumber);
        Assert.Equal("水泥物理性能检测委托单", cement.EntrustTitle);
        Assert.Equal("工地试验室", cement.TestCompanyName);
        Assert.Equal(["3", "28"], cement.SampleInfoList.Select(d => d.AgeGroup));

        var rebar = await CommissionAsync(s => s.GetDefaultAsync(TestRoomCommissionType.钢筋原材料检测));
        Assert.Equal([1, 2, 3, 4], rebar.SampleInfoList.Select(d => d.OrderNum));
        // With no commission under HT-07, the sequence after the prefix starts at 0001.
        Assert.Equal("HT-07-0001", await CommissionAsync(s => s.GetNewEntrustNumberAsync("HT-07")));
    }

    [Fact]
    public async Task Report_data_are_updated_and_the_report_file_kept_when_no_path_is_given()
    {
        var created = await CreateCommissionAsync(TestRoomCommissionType.钢筋原材料检测, "HT-01-0001", []);
        await CommissionAsync(s => s.UpdateReportAsync(created.Id, new UpdateReportTestRoomCommissionDto
        {
            ReportFilePath = "r.pdf", ReportFileName = "报告.pdf", TestConclusion = "合格", TestDate = "2026-12-01"
        }));
        // The second call gives only a conclusion. The file path and name are kept, but TestDate
        // is cleared to null, as the assertion below shows.
        await CommissionAsync(s => s.UpdateReportAsync(created.Id, new UpdateReportTestRoomCommissionDto { TestConclusion = "不合格" }));

        var read = await CommissionAsync(s => s.GetAsync(created.Id));
        Assert.Equal(("r.pdf", "报告.pdf", "不合格", null), (read.ReportFilePath, read.ReportFileName, read.TestConclusion, read.TestDate));
    }
}
