namespace Zalvotia.Ics.TestRoomGalsario.Localization;

/// <summary>
/// The module's texts, in Localization/TestRoomGalsario.
/// </summary>
public class TestRoomGalsarioResource
{
}
