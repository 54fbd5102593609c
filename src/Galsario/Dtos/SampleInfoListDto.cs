/*
 * Holds one sample's descriptive fields. Every field is a string, so dates, sizes and amounts pass
 * through unparsed in whatever format the caller sets. Both the commission upload and the report
 * upload use it as the base of their sample entries. Those uploads post it as camel-cased JSON, so
 * a name such as SampleNumber goes out as sampleNumber.
 */
using System;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

[Serializable]
public class SampleInfoListDto
{
    public string AgeGroup { get; set; }
    public string BreedGrade { get; set; }
    public string CementStrengthLevel { get; set; }
    public string Consistency { get; set; }
    /// <summary>
    /// No date type is used, so the service neither checks nor reformats this value.
    /// </summary>
    public string DateManufacture { get; set; }
    public string DesignLevel { get; set; }
    public string EngineeringStructuralPart { get; set; }
    public string FactoryBatchNumber { get; set; }
    public string FurnaceNumber { get; set; }
    public string MaintenanceMethod { get; set; }
    public string MixProportion { get; set; }
    public string PressureSurfaceLength { get; set; }
    public string ProductionCompany { get; set; }
    public string RepresentNumber { get; set; }
    public string SampleAmount { get; set; }
    public string SampleMark { get; set; }
    public string SampleName { get; set; }
    public string SampleNumber { get; set; }
    public string SampleSpecifications { get; set; }
    public string SampleType { get; set; }
    public string SandFinenessDegree { get; set; }
    public string Slump { get; set; }
    public string StoneTypeParticleSize { get; set; }
    public string WeldingMethod { get; set; }
    public string Size { get; set; }
}
