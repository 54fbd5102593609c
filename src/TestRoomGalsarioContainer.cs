using Volo.Abp.BlobStoring;

namespace Zalvotia.Ics.TestRoomGalsario;

/// <summary>
/// Blobs stored through this container type are kept under the container name "test-room-galsario".
/// </summary>
[BlobContainerName("test-room-galsario")]
public class TestRoomGalsarioContainer
{
}
