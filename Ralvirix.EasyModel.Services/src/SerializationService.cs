using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using prirotra.DotNet;
using Prism.Events;
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Services
{
    /// <summary>
    /// JSON with the shared settings of prirotra.NewtonsoftJson: type names are written, so a file
    /// read as OrderBase comes back as the derived order type it was written from. References are
    /// kept for all values but arrays, which the reader cannot take back with a reference.
    /// </summary>
    public class SerializationService : ISerializationService
    {
        public const string SNAPSHOT_FILE_NAME = "snapshot.json";

        protected static readonly JsonSerializerSettings _Settings = prirotra.NewtonsoftJson.Settings.Create(new DefaultSerializationBinder());

        static SerializationService() => _Settings.ContractResolver = new ArraysByValueResolver();

        private class ArraysByValueResolver : DefaultContractResolver
        {
            protected override JsonArrayContract CreateArrayContract(Type objectType)
            {
                var contract = base.CreateArrayContract(objectType);
                if (objectType.IsArray) contract.IsReference = false;
                return contract;
            }
        }

        protected IEventAggregator _EventAggregator;

        public SerializationService(IEventAggregator eventAggregator)
        {
            _EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Every subscriber adds its entries to one new bundle, which is then written to the folder.
        /// </summary>
        public void CreateSnapshot(string folder)
        {
            var bundle = new SnapshotBundle();
            _EventAggregator.GetEvent<CreateSnapshotEvent>().Publish(bundle);
            ObjectToFile(bundle, folder, SNAPSHOT_FILE_NAME);
        }

        /// <summary>
        /// Publishes even when there is no snapshot yet (the bundle is then null), because the
        /// subscribers also load what lies beside it, e.g. the order folders.
        /// </summary>
        public void RestoreFromSnapshot(string folder)
        {
            SnapshotBundle bundle = null;
            try
            {
                bundle = FileToObject<SnapshotBundle>(folder, SNAPSHOT_FILE_NAME);
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }
            Directory.CreateDirectory(folder);
            _EventAggregator.GetEvent<RestoreFromSnapshotEvent>().Publish(bundle);
        }

        public void ObjectToFile(object obj, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), JsonConvert.SerializeObject(obj, _Settings));
        }

        public void ObjectToStream(object obj, Stream stream)
        {
            using var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true);
            JsonSerializer.Create(_Settings).Serialize(writer, obj);
        }

        /// <summary>
        /// Null when the file does not exist; a file that cannot be read throws.
        /// </summary>
        public static T FileToObject<T>(string folder, string fileName)
        {
            var path = Path.Combine(folder, fileName);
            if (!File.Exists(path)) return default;
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), _Settings);
        }
    }
}
