/*
 * Tests for a resource store kept in a fresh temporary directory for each test instance. The
 * constructor opens the store and registers one Person type plus name, int, blob, link and
 * directed-link property types. Dispose closes the current store instance and deletes the
 * directory. Reopen closes and reopens the same directory, so later reads must come from what was
 * written to disk. A final test writes and reads back each column codec's values through a single
 * stream.
 */
using System;
using System.IO;
using Contracts;
using EditorEvents;
using Hooks;
using ni.db;
using ni.db.resources;
using Xunit;

namespace Program.Tests
{
    public class ResourceStoreTests : IDisposable
    {
        /// <summary>
        /// A random directory name keeps each test's store apart from the others and from any
        /// earlier runs.
        /// </summary>
        private readonly string myDir = Path.Combine(Path.GetTempPath(), "resources-" + Path.GetRandomFileName());
        private ResourceStore myStore;

        public ResourceStoreTests()
        {
            // Property types must be registered after Open and before any NewResource call that
            // sets them. Name is also the Person type's display-name property.
            myStore = ResourceStore.Open(myDir);
            myStore.RegisterResourceType("Person", "Name");
            myStore.RegisterPropType("Name", PropType.String, PropTypeFlags.Normal);
            myStore.RegisterPropType("Age", PropType.Int, PropTypeFlags.Normal);
            myStore.RegisterPropType("Photo", PropType.Blob, PropTypeFlags.Normal);
            myStore.RegisterPropType("Friend", PropType.Link, PropTypeFlags.Normal);
            myStore.RegisterPropType("Parent", PropType.Link, PropTypeFlags.DirectedLink);
        }

        public void Dispose()
        {
            // Closing goes through ResourceStore.Instance rather than myStore, because Reopen
            // replaces myStore with a newly opened store.
            ResourceStore.Instance?.Close();
            Directory.Delete(myDir, true);
        }

        private IResourceRecord NewPerson(string name)
        {
            IResourceRecord person = myStore.NewResource("Person");
            person.SetPropertyByName("Name", name);
            return person;
        }

        private void Reopen()
        {
            myStore.Close();
            myStore = ResourceStore.Open(myDir);
        }

        [Fact]
        public void ResourceWithPropertiesAndLinkIsFoundAfterReopen()
        {
            IResourceRecord ann = NewPerson("Anne");
            IResourceRecord bob = NewPerson("Bob");
            ann.SetPropertyByName("Age", 30);
            // Setting Age twice leaves only the last value, 31, which is what is read back after
            // reopening.
            ann.SetPropertyByName("Age", 31);
            ann.SetPropertyByName("Photo", new MemoryStream(new byte[] { 1, 2, 3 }));
            ann.AddLinkByName("Friend", bob);

            Reopen();
            IResourceRecord found = myStore.LoadResource(ann.Id);
            Assert.Equal("Anne", found.DisplayName);
            Assert.Equal(31, found.GetIntByName("Age"));
            byte[] photo = new byte[4];
            // Only 3 bytes come back into the 4-byte buffer, so its last byte keeps its initial 0.
            Assert.Equal(3, found.GetBlobByName("Photo").Read(photo, 0, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, photo);
            Assert.Equal(bob.Id, found.GetLinkByName("Friend").Id);
            // The undirected Friend link, added only from Anne, is seen from Bob's side as well.
            Assert.Equal(ann.Id, myStore.LoadResource(bob.Id).GetLinkByName("Friend").Id);
        }

        [Fact]
        public void DeletingAResourceRemovesItsLinks()
        {
            IResourceRecord ann = NewPerson("Anne");
            IResourceRecord bob = NewPerson("Bob");
            ann.AddLinkByName("Friend", bob);
            bob.AddLinkByName("Parent", ann);
            int bobId = bob.Id;

            // Deleting Bob clears the Friend link in memory and on disk. The Parent link Bob had
            // added to Anne also goes, so AllLinks is empty after reopening.
            bob.Delete();
            Assert.Null(ann.GetLinkByName("Friend"));
            Reopen();
            IResourceRecord found = myStore.LoadResource(ann.Id);
            Assert.Null(found.GetLinkByName("Friend"));
            Assert.True(found.AllLinks().IsEmpty);
            // Loading a deleted resource's id throws rather than returning null.
            Assert.Throws<InvalidResourceIdException>(() => myStore.LoadResource(bobId));
        }

        [Fact]
        public void LiveLinkedListFollowsALinkAddedAndRemoved()
        {
            IResourceRecord ann = NewPerson("Anne");
            IResourceRecord bob = NewPerson("Bob");
            // The set stays live: it picks up the link added afterwards and drops it again when
            // the link is removed, without being queried again.
            IResourceSet friends = ann.QueryLinksOrderedByName("Person", "Friend");
            Assert.Equal(0, friends.Count);

            ann.AddLinkByName("Friend", bob);
            Assert.Equal(new[] { bob.Id }, friends.ResourceIds);
            ann.RemoveLinkByName("Friend", bob);
            Assert.True(friends.IsEmpty);
            // The live set is disposed by the test itself.
            friends.Dispose();
        }

        [Fact]
        public void DirectedLinkKeepsItsDirectionAfterReopen()
        {
            IResourceRecord ann = NewPerson("Anne");
            IResourceRecord bob = NewPerson("Bob");
            bob.AddLinkByName("Parent", ann);

            Reopen();
            IResourceRecord child = myStore.LoadResource(bob.Id);
            IResourceRecord parent = myStore.LoadResource(ann.Id);
            // Bob's Parent link points to Anne. Anne sees it only as a reverse link, never as her
            // own directed link.
            Assert.Equal(new[] { ann.Id }, child.QueryDirectedLinksByName(null, "Parent").ResourceIds);
            Assert.True(parent.QueryDirectedLinksByName(null, "Parent").IsEmpty);
            Assert.Equal(new[] { bob.Id }, parent.QueryReverseLinksByName(null, "Parent").ResourceIds);
            Assert.True(parent.DirectedLinks().IsEmpty);

            // Anne adding and then removing a Parent link to Bob touches only that link's
            // direction. Bob's link to Anne survives, in memory and after reopening.
            parent.AddLinkByName("Parent", child);
            parent.RemoveLinkByName("Parent", child);
            Assert.Equal(new[] { ann.Id }, child.QueryDirectedLinksByName(null, "Parent").ResourceIds);
            Assert.True(parent.QueryDirectedLinksByName(null, "Parent").IsEmpty);
            Reopen();
            Assert.Equal(new[] { ann.Id }, myStore.LoadResource(bob.Id).QueryDirectedLinksByName(null, "Parent").ResourceIds);
            Assert.True(myStore.LoadResource(ann.Id).QueryDirectedLinksByName(null, "Parent").IsEmpty);
        }

        [Fact]
        public void TransientResourceIsSavedWhenReleased()
        {
            IResourceRecord ann = myStore.NewResourceTransient("Person");
            ann.SetPropertyByName("Name", "Anne");
            // Properties set on a transient resource are persisted when it is released, which is
            // why the name can be read after reopening.
            ann.Release();

            Reopen();
            Assert.Equal("Anne", myStore.LoadResource(ann.Id).GetStringByName("Name"));
        }

        [Fact]
        public void EachColumnTypeRoundTripsItsValuesThroughItsCodec()
        {
            Table table = new Table(myDir, "Codecs", new TableStructure());
            object[] values = { "text", new DateTime(2020, 5, 17, 8, 30, 0), 42, 2.5 };
            ColumnType[] types = { ColumnType.String, ColumnType.DateTime, ColumnType.Integer, ColumnType.Double };
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            ColumnCodec[] codecs = new ColumnCodec[types.Length];
            // Each type's codec writes its value into the shared stream in order. Each column's
            // data value also has to hand back the same value it was loaded with.
            for (int i = 0; i < types.Length; i++)
            {
                ColumnBase column = ColumnDefinition.CreateColumnOfType(table, types[i], "value");
                codecs[i] = column.CreateCodec();
                codecs[i].WriteValue(writer, values[i]);
                Assert.Equal(values[i], column.CreateDataValue().LoadAsset(values[i]).GetValue());
            }
            // The pair codec writes the integer key with the integer codec and then the string key
            // with the string codec, after the four single values.
            ColumnCodec pair = new PairCodec(codecs[2], codecs[0]);
            pair.WriteValue(writer, new KeyPair(new Editor.IntegerKey(7), new CameraEffects.StringKey("seven")));

            BinaryReader reader = new BinaryReader(new MemoryStream(stream.ToArray()));
            // Reading goes in the same order as writing, and the pair comes last, because the
            // codecs read one after another from a single stream.
            for (int i = 0; i < types.Length; i++)
            {
                Assert.Equal(values[i], codecs[i].ReadValue(reader).GetValue());
            }
            KeyPair read = (KeyPair) pair.ReadValue(reader).GetValue();
            Assert.Equal(7, read._primary.GetValue());
            Assert.Equal("seven", read._secondary.GetValue());
        }
    }
}
