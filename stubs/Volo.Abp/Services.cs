// Stand-in for ABP's Volo.Abp.Settings, Volo.Abp.Json, Volo.Abp.Guids and Volo.Abp.Localization
// packages, which are not served: settings read from configuration (Settings:<name>),
// System.Text.Json, sequential Guids, and localized texts read from a resource's embedded JSON file.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings
{
    public interface ISettingProvider
    {
        Task<string?> GetOrNullAsync(string name);
    }

    public class ConfigurationSettingProvider : ISettingProvider, ITransientDependency
    {
        private readonly IConfiguration _configuration;

        public ConfigurationSettingProvider(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<string?> GetOrNullAsync(string name) => Task.FromResult(_configuration[$"Settings:{name}"]);
    }
}

namespace Volo.Abp.Json
{
    public interface IJsonSerializer
    {
        string Serialize(object obj, bool camelCase = true, bool indented = false);
    }

    public class SystemTextJsonSerializer : IJsonSerializer, ITransientDependency
    {
        public string Serialize(object obj, bool camelCase = true, bool indented = false)
        {
            return JsonSerializer.Serialize(obj, new JsonSerializerOptions
            {
                PropertyNamingPolicy = camelCase ? JsonNamingPolicy.CamelCase : null,
                WriteIndented = indented,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            });
        }
    }
}

namespace Volo.Abp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    /// <summary>
    /// As ABP's sequential Guids: a time stamp, kept strictly increasing, in the first six bytes
    /// (as written in text), random bytes after it; so rows ordered by id stand in creation order.
    /// </summary>
    public class SequentialGuidGenerator : IGuidGenerator, ISingletonDependency
    {
        private static long _lastMilliseconds;

        public Guid Create() => NewGuid();

        public static Guid NewGuid()
        {
            long last, milliseconds;
            do
            {
                last = Interlocked.Read(ref _lastMilliseconds);
                milliseconds = Math.Max(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond, last + 1);
            }
            while (Interlocked.CompareExchange(ref _lastMilliseconds, milliseconds, last) != last);

            var random = Guid.NewGuid().ToByteArray();
            return new Guid((int)(milliseconds >> 16), (short)milliseconds, BitConverter.ToInt16(random, 6), random[8..]);
        }
    }
}

namespace Volo.Abp.Localization
{
    public class AbpLocalizationOptions
    {
        /// <summary>
        /// Resource type to the name of its embedded JSON file, {"culture": ..., "texts": {...}},
        /// in the resource type's assembly.
        /// </summary>
        public Dictionary<Type, string> Resources { get; } = new();
    }

    public class JsonStringLocalizerFactory : IStringLocalizerFactory, ISingletonDependency
    {
        private readonly AbpLocalizationOptions _options;
        private readonly ConcurrentDictionary<Type, IStringLocalizer> _localizers = new();

        public JsonStringLocalizerFactory(IOptions<AbpLocalizationOptions> options)
        {
            _options = options.Value;
        }

        public IStringLocalizer Create(Type resourceSource) => _localizers.GetOrAdd(resourceSource, type =>
        {
            using var stream = type.Assembly.GetManifestResourceStream(_options.Resources[type])!;
            var file = JsonSerializer.Deserialize<JsonElement>(stream);
            return new DictionaryStringLocalizer(file.GetProperty("texts").Deserialize<Dictionary<string, string>>()!);
        });

        public IStringLocalizer Create(string baseName, string location) => throw new NotSupportedException();
    }

    /// <summary>Returns the key itself for a text that is missing.</summary>
    public class DictionaryStringLocalizer : IStringLocalizer
    {
        private readonly Dictionary<string, string> _texts;

        public DictionaryStringLocalizer(Dictionary<string, string> texts)
        {
            _texts = texts;
        }

        public LocalizedString this[string name] => _texts.TryGetValue(name, out var value)
            ? new LocalizedString(name, value)
            : new LocalizedString(name, name, resourceNotFound: true);

        public LocalizedString this[string name, params object[] arguments] =>
            new(name, string.Format(this[name].Value, arguments), this[name].ResourceNotFound);

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
            _texts.Select(text => new LocalizedString(text.Key, text.Value));
    }
}
