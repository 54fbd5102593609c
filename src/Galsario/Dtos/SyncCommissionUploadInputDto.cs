/*
 * Defines the request body for the commission sync. GalsarioApiService.SyncCommissionUploadAsync
 * forces DataType to 2 and posts the object as camel-cased JSON to the syncCommissionUpload path.
 * Apart from Type and DataType, the header fields are strings, so dates and counts go out as the
 * caller wrote them. Each sample entry uses SyncCommissionUploadSampleInfoListDto, which adds
 * nothing to SampleInfoListDto. Unlike the report body, the entries here carry no test-item list.
 */
using Zalvotia.Ics.TestRoomGalsario.Enums;
using System;
using System.Collections.Generic;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

[Serializable]
public class SyncCommissionUploadInputDto
{
    public string AcceptorSign { get; set; }
    public string AgencyAddress { get; set; }
    public string AgencyContactsPhone { get; set; }
    public string ConstructionCompany { get; set; }
    public string ContactsPhone { get; set; }
    public string ContractNumber { get; set; }
    /// <summary>
    /// SyncCommissionUploadAsync overwrites this with 2 before posting, so a value set by the
    /// caller is not sent.
    /// </summary>
    public int DataType { get; set; }
    public string DisposalAfterInspection { get; set; }
    public string EntrustCompany { get; set; }
    public string EntrustDate { get; set; }
    public string EntrustNumber { get; set; }
    public string EntrustPerson { get; set; }
    public string EntrustSerialNumber { get; set; }
    public string EntrustTitle { get; set; }
    public string JudgmentCriteria { get; set; }
    public string MortarType { get; set; }
    public string PrincipalPromise { get; set; }
    public string ProjectName { get; set; }
    public string ProjectNumber { get; set; }
    public string Remark { get; set; }
    public string SampleStatus { get; set; }
    public string SamplingCount { get; set; }
    public string SamplingDate { get; set; }
    public string SamplingLocation { get; set; }
    public string SectionKey { get; set; }
    public string SubmissionSign { get; set; }
    public string TestCategory { get; set; }
    public string TestCompanyName { get; set; }
    public string TestItem { get; set; }
    public string TesterPartyPromise { get; set; }
    public string TestingBasis { get; set; }
    /// <summary>
    /// Typed as the TestRoomCommissionType enum rather than a string, so only that enum's values
    /// can be set.
    /// </summary>
    public TestRoomCommissionType Type { get; set; }
    public string WitnessCompany { get; set; }
    public string WitnessPerson { get; set; }
    public string WitnessSign { get; set; }
    public string MortarCompanyName { get; set; }
    public string TestDate { get; set; }
    public string TestEquipment { get; set; }
    public string IssuanceDate { get; set; }
    public string TestConclusion { get; set; }
    public List<SyncCommissionUploadSampleInfoListDto> SampleInfoList { get; set; }
}

/// <summary>
/// Adds no members, so each commission sample entry serializes with only the base sample fields.
/// </summary>
[Serializable]
public class SyncCommissionUploadSampleInfoListDto: SampleInfoListDto
{
}
