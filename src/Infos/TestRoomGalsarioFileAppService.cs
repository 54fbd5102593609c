/*
 * Reads and writes named byte arrays through the blob container typed by
 * TestRoomGalsarioContainer, which is injected once and shared by both methods.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.BlobStoring;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.TestRoomGalsario.Infos;

public class TestRoomGalsarioFileAppService : TestRoomGalsarioAppService, ITestRoomGalsarioFileAppService, ITransientDependency
{
    private readonly IBlobContainer<TestRoomGalsarioContainer> _blobContainer;

    public TestRoomGalsarioFileAppService(IBlobContainer<TestRoomGalsarioContainer> blobContainer)
    {
        _blobContainer = blobContainer;
    }


    public async Task SaveAsync(string name, byte[] bytes)
    {
        // Passing true overwrites any existing blob with the same name instead of raising an
        // error.
        await _blobContainer.SaveAsync(name, bytes, true);
    }

    public async Task<byte[]> GetBytesAsync(string name)
    {
        // A missing name yields null rather than an exception, so callers must check for null.
        return await _blobContainer.GetAllBytesOrNullAsync(name);
    }
}
