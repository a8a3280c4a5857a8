/*
 * Round-trips SerializableBase subclasses through DataContractSerializer and checks their values,
 * the unknown data kept from other versions, and change notification. SettingsV1, SettingsV2 and
 * SettingsV3 share one contract name and namespace, so data written by one can be read as another.
 * RoundTrip writes with a given or default serializer and reads the same stream back as the
 * requested type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Plugin.SEM.Infrastructure.Shared;
using Xunit;

namespace Plugin.SEM.Infrastructure.Tests
{
    public class SerializableBaseTests
    {
        [DataContract(Name = "Settings", Namespace = "urn:sem-tests", IsReference = true)]
        public class SettingsV2 : SerializableBase
        {
            /// <summary>
            /// Name and Extra read through GetValue&lt;T&gt; and Frames through a cast of Get. The
            /// last test shows that all three return defaults before they are set.
            /// </summary>
            public string Name { get => GetValue<string>(); set => Set(value); }

            public int Frames { get => (int)Get(); set => Set(value); }

            public double Extra { get => GetValue<double>(); set => Set(value); }

            /// <summary>
            /// Sets Name through an explicit property name and returns whether the stored value
            /// changed.
            /// </summary>
            public bool Rename(string name) => Set(name, nameof(Name));
        }

        [DataContract(Name = "Settings", Namespace = "urn:sem-tests", IsReference = true)]
        public class SettingsV1 : SerializableBase
        {
            public string Name { get => GetValue<string>(); set => Set(value); }

            public int Frames { get => (int)Get(); set => Set(value); }
        }

        [DataContract(Name = "Settings", Namespace = "urn:sem-tests", IsReference = true)]
        public class SettingsV3 : SerializableBase
        {
            public object Part { get => Get(); set => Set(value); }
        }

        /// <summary>
        /// A type in its own namespace that the Holding serializer does not know, so reading it
        /// needs the resolver's fallback.
        /// </summary>
        [DataContract(Namespace = "urn:other")]
        public class Gadget
        {
            [DataMember]
            public int Size;
        }

        /// <summary>
        /// Reads a value of a type it doesn't know into an UnknownTypeHolder, as a reader of an older version would.
        /// </summary>
        private class HoldUnknownTypes : DataContractResolver
        {
            /// <summary>
            /// When the known-type resolver cannot map the name, the value is read as an
            /// UnknownTypeHolder instead of failing.
            /// </summary>
            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
                => knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null) ?? typeof(UnknownTypeHolder);

            /// <summary>
            /// Writing goes to the known-type resolver unchanged.
            /// </summary>
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
                => knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
        }

        /// <summary>
        /// Knows SettingsV3 and UnknownTypeHolder only, with the resolver that holds any other
        /// type.
        /// </summary>
        private static readonly DataContractSerializer Holding = new DataContractSerializer(typeof(SettingsV3),
            new DataContractSerializerSettings { KnownTypes = new[] { typeof(UnknownTypeHolder) }, DataContractResolver = new HoldUnknownTypes() });

        /// <summary>
        /// Without a writer, the serializer is built for the runtime type of the settings; without
        /// a reader, for T.
        /// </summary>
        private static T RoundTrip<T>(SerializableBase settings, DataContractSerializer writer = null, DataContractSerializer reader = null)
        {
            using (var stream = new MemoryStream())
            {
                (writer ?? new DataContractSerializer(settings.GetType())).WriteObject(stream, settings);
                // Rewinds the stream; otherwise reading would start at the end of the data just
                // written.
                stream.Position = 0;
                return (T)(reader ?? new DataContractSerializer(typeof(T))).ReadObject(stream);
            }
        }

        [Fact]
        public void SettingsSaveAndLoadBackWithTheirValues()
        {
            var loaded = RoundTrip<SettingsV2>(new SettingsV2 { Name = "scan", Frames = 4, Extra = 1.5 });

            Assert.Equal(new object[] { "scan", 4, 1.5 }, new object[] { loaded.Name, loaded.Frames, loaded.Extra });
            Assert.Empty(loaded.GetUnknownData());
        }

        [Fact]
        public void ValuesOfOtherVersionsAreKeptAsUnknownData()
        {
            // Written as SettingsV2 and read as SettingsV1: Extra is not a V1 member, so it is
            // kept in the unknown data. Name is a member, so it is not kept there.
            var loaded = RoundTrip<SettingsV1>(new SettingsV2 { Name = "scan", Extra = 2.5 });

            Assert.Equal("scan", loaded.Name);
            Assert.Equal(2.5, loaded.GetUnknownData()["Extra"]);
            Assert.False(loaded.GetUnknownData().ContainsKey("Name"));
        }

        [Fact]
        public void AValueOfAnUnresolvedTypeIsSavedBackAsItWasLoaded()
        {
            // The first writer knows Gadget; the Holding reader does not, so Part arrives as an
            // UnknownTypeHolder.
            var first = RoundTrip<SettingsV3>(new SettingsV3 { Part = new Gadget { Size = 3 } }, new DataContractSerializer(typeof(SettingsV3), new[] { typeof(Gadget) }), Holding);
            var second = RoundTrip<SettingsV3>(first, Holding, Holding);

            // The held raw XML keeps the Gadget's Size of 3, and writing and reading again through
            // Holding leaves it unchanged.
            Assert.Contains(">3<", ((UnknownTypeHolder)first.Part).RawData);
            Assert.Equal(((UnknownTypeHolder)first.Part).RawData, ((UnknownTypeHolder)second.Part).RawData);
        }

        [Fact]
        public void SetNotifiesOnlyChangesAndUnreadValuesAreDefaults()
        {
            var settings = new SettingsV2();
            var changes = 0;
            // A Name change adds 1 and any other change adds 100, so a total of 1 proves there was
            // exactly one notification and it was for Name.
            settings.PropertyChanged += (sender, e) => changes += e.PropertyName == "Name" ? 1 : 100;

            Assert.Equal(new object[] { null, 0, 0.0 }, new object[] { settings.Name, settings.Frames, settings.Extra });
            Assert.True(settings.Rename("a"));
            // Setting the same value again returns false and raises no notification.
            Assert.False(settings.Rename("a"));
            Assert.Equal("a", settings.Name);
            Assert.Equal(1, changes);
        }
    }
}
