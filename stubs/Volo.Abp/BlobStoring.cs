// Stand-in for ABP's Volo.Abp.BlobStoring package (with its file system provider), which is not
// served: blobs are files under <BlobStoring:BasePath>/<container name>/<blob name>.
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.BlobStoring
{
    public class AbpBlobStoringModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient(typeof(IBlobContainer<>), typeof(FileSystemBlobContainer<>));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BlobContainerNameAttribute : Attribute
    {
        public string Name { get; }

        public BlobContainerNameAttribute(string name)
        {
            Name = name;
        }
    }

    public interface IBlobContainer<TContainer> where TContainer : class
    {
        Task SaveAsync(string name, byte[] bytes, bool overrideExisting = false);

        Task<byte[]?> GetAllBytesOrNullAsync(string name);
    }

    public class FileSystemBlobContainer<TContainer> : IBlobContainer<TContainer> where TContainer : class
    {
        private readonly string _folder;

        public FileSystemBlobContainer(IConfiguration configuration)
        {
            // Blobs sit directly under <BasePath>/<container>. ABP's file system provider puts a
            // host folder, or tenants/<id>, between the two.
            _folder = Path.Combine(configuration["BlobStoring:BasePath"]!,
                typeof(TContainer).GetCustomAttribute<BlobContainerNameAttribute>()?.Name ?? typeof(TContainer).FullName!);
        }

        public async Task SaveAsync(string name, byte[] bytes, bool overrideExisting = false)
        {
            var path = Path.Combine(_folder, name);
            if (!overrideExisting && File.Exists(path))
            {
                // ABP throws BlobAlreadyExistsException here, not a plain AbpException.
                throw new AbpException($"Saving BLOB '{name}' failed: it already exists.");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            await File.WriteAllBytesAsync(path, bytes);
        }

        public async Task<byte[]?> GetAllBytesOrNullAsync(string name)
        {
            var path = Path.Combine(_folder, name);
            return File.Exists(path) ? await File.ReadAllBytesAsync(path) : null;
        }
    }
}
