namespace Zalvotia.Ics.TestRoom.Enums;

/// <summary>
/// The test of a cement press specimen.
/// </summary>
public enum KDetailType
{
    Compressive,
    Bending
}
