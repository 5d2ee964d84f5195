/*
 * Covers the data layer through small game types. The transient models Hero and Pet keep ID tables
 * per type and answer JObject queries, and the tests also cover listeners, snapshots, clones,
 * transforms and relations. Further tests send transients through a Mirror NetworkWriter and
 * NetworkReader, join a ScriptableObject database with its TSV rows, and check the TsvLoader's
 * conversions. Each test starts from empty transient tables, which the constructor clears, and
 * from a fresh Engine scene. TSV files go into a temporary folder that belongs to the instance and
 * that Dispose deletes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Mirror;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Persistent;
using Quantum.Core.Data.Transient;
using Quantum.Core.Loaders;
using UnityEngine;
using Xunit;

namespace Quantum.Tests
{
    /// <summary>Transient models, their network form, persistent databases and the TSV loader.</summary>
    public class DataTests : Engine, IDisposable
    {
        // What a game defines: two transient models, a persistent record with its database.
        public class Hero : Transient<Hero>
        {
            /// <summary>
            /// Only name and hp are multiplayer keys, so a later test expects the other attributes
            /// to stay behind when a Hero is sent over the network.
            /// </summary>
            protected override void setup() => setMultiplayerAttributeKeys(new List<string> { "name", "hp" });
        }

        public class Pet : Transient<Pet>
        {
            protected override void setup() => setMultiplayerAttributeKeys(new List<string> { "name" });
        }

        /// <summary>
        /// Four fields are serialized and note is not; the merge test expects note to be absent
        /// from the transient.
        /// </summary>
        public class Fish : ScriptableObjectPersistent
        {
            [SerializeField] string title = "";
            [SerializeField] int price;
            [SerializeField] string season = "";
            [SerializeField] GameObject model;
            string note = "not serialized";
        }

        public class FishDatabase : PersistentDatabase<Fish>
        {
            public string path;
            /// <summary>
            /// setup reads path, so a test must set path before it calls load.
            /// </summary>
            protected override void setup() => setTsvFilePath(path);
        }

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own uniquely named
        /// folder.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "quantum-data-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// The tables are static. Clearing them makes IDs start again at 1 in every test, which the
        /// asserted IDs depend on.
        /// </summary>
        public DataTests() => BaseTransient.getAllTransientInstances().Clear();

        /// <summary>
        /// Engine's Dispose runs first, then the folder is deleted along with every file written
        /// into it.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Returns the full path, which is what the loaders and the database need.
        /// </summary>
        string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(folder, name), text);
            return Path.Combine(folder, name);
        }

        [Fact]
        public void TransientsGetIdsPerTypeAndAreFoundByQueries()
        {
            Hero ann = Hero.make(new JObject { ["name"] = "Ann", ["hp"] = 10 });
            Hero bob = Hero.make(new JObject { ["name"] = "Bob", ["hp"] = 10 });
            Pet rex = Pet.make();
            // IDs are counted per type: Hero gets 1 and 2, while Pet starts at its own 1.
            Assert.Equal((1, 2, 1), (ann.getId(), bob.getId(), rex.getId()));
            Hero.make(new JObject { ["id"] = 7 });
            // The explicit id 7 moves the Hero counter forward, so the next automatic ID is 8.
            Assert.Equal(8, Hero.make().getId());
            // An untracked make still reports the next ID but does not register it, so the
            // following tracked Pet receives 2 as well.
            Assert.Equal(2, Pet.make(null, false).getId());
            Assert.Equal(2, Pet.make().getId());

            Assert.Same(bob, Hero.find(2));
            Assert.Same(bob, Hero.first(new JObject { ["name"] = "Bob" }));
            // filter returns a dictionary keyed by ID. Both heroes have hp 10, and the keys are
            // sorted because dictionary order is not fixed.
            Assert.Equal(new[] { 1, 2 }, Hero.filter(new JObject { ["hp"] = 10 }).Keys.OrderBy(_id => _id));
            Assert.Same(bob, Hero.first(new JObject { ["name"] = "Bob", ["hp"] = 10 }));
            // When the query has several keys, every one of them must match, so only Ann (1) is
            // returned.
            Assert.Equal(new[] { 1 }, Hero.filter(new JObject { ["name"] = "Ann", ["hp"] = 10 }).Keys);

            // The first object finds Bob and the second object's values are written into him,
            // which sets hp to 3.
            Assert.Same(bob, Hero.updateOrCreate(new JObject { ["name"] = "Bob" }, new JObject { ["hp"] = 3 }));
            Assert.Equal(3, bob.getAttribute<int>("hp"));
            // No hero is named Cid, so one is created with the next ID, 9, which follows 7 and 8.
            ITransient cid = Hero.firstOrCreate(new JObject { ["name"] = "Cid" });
            Assert.Equal((9, "Cid"), (cid.getId(), cid.getAttribute<string>("name")));
            Assert.Same(cid, Hero.find(9));
            Assert.Same(ann, Hero.firstOrCreate(new JObject { ["name"] = "Ann" }));
        }

        [Fact]
        public void ListenerSeesOldAndNewValueAfterBooleanConversion()
        {
            // The string "FALSE" is stored as a Boolean token, not as text.
            Hero hero = Hero.make(new JObject { ["alive"] = "FALSE" });
            Assert.Equal(JTokenType.Boolean, hero.getAttributes()["alive"].Type);
            var seen = new List<(bool, bool)>();
            void Listener(AttributeEventData _event) => seen.Add((_event.getPrevValue<bool>(), _event.getValue<bool>()));
            hero.addAttributeListener("alive", Listener);

            // "TRUE" is converted before the listener runs, so the listener sees (false, true).
            hero.setAttribute("alive", "TRUE");
            Assert.Equal(new[] { (false, true) }, seen);
            Assert.Equal(JTokenType.Boolean, hero.getAttributes()["alive"].Type);

            hero.removeAttributeListener("alive", Listener);
            // The listener has been removed, so this change adds nothing and seen still holds one
            // entry.
            hero.setAttribute("alive", false);
            Assert.Single(seen);

            // A first assignment has no previous value: it reads as the default.
            int? previousHp = -1;
            // hp was never set on this hero, so the previous value reads as null for int? and
            // overwrites the -1.
            hero.addAttributeListener("hp", _event => previousHp = _event.getPrevValue<int?>());
            hero.setAttribute("hp", 3);
            Assert.Null(previousHp);
        }

        [Fact]
        public void SnapshotRestoresWhileCloneAndTransformLeaveTheOriginalTracked()
        {
            Hero hero = Hero.make(new JObject { ["hp"] = 10 });
            // Metadata is separate from attributes, but the snapshot restores it as well, as the
            // check for level 4 shows.
            hero.setMetadata("level", 4);
            GameObject hoe = new GameObject("Hoe");
            hero.setAttribute("tool", hoe);
            hero.snapshot("start");
            hero.setAttribute("hp", 1);

            // Restoring brings hp back from 1 to 10. An unknown snapshot name returns false, and
            // the same snapshot can be restored again.
            Assert.True(hero.restoreSnapshot("start"));
            Assert.False(hero.restoreSnapshot("missing"));
            hero.setAttribute("tool", new GameObject("Spade"));
            Assert.True(hero.restoreSnapshot("start"));
            // The snapshot restores the same GameObject reference that was in place when it was
            // taken.
            Assert.Same(hoe, hero.getAttribute<GameObject>("tool"));
            Assert.Equal((10, 4, true), (hero.getAttribute<int>("hp"), hero.getMetadata<int>("level"), hero.isInstanceTracked()));
            Assert.Same(hero, Hero.find(1));

            // The clone keeps ID 1 but is untracked, so changing it does not touch hero, and
            // Hero.find(1) still returns hero.
            ITransient copy = hero.clone();
            copy.setAttribute("hp", 5);
            Assert.Equal((1, false, 10), (copy.getId(), copy.isInstanceTracked(), hero.getAttribute<int>("hp")));
            Assert.Same(hero, Hero.find(1));

            // Pet 1 already exists, so the transformed Pet takes ID 2. It carries hero's hp of 10
            // and is tracked, while hero stays in the Hero table.
            Pet.make();
            Pet pet = hero.transform<Pet>();
            Assert.Equal((2, 10, true), (pet.getId(), pet.getAttribute<int>("hp"), pet.isInstanceTracked()));
            Assert.Same(pet, Pet.find(2));
            Assert.Same(hero, Hero.find(1));
        }

        [Fact]
        public void RelationsCarryTheForeignKeyAndDestroyEmptiesTheTable()
        {
            Hero hero = Hero.make();
            Hero.make();
            Pet rex = Pet.make(), tom = Pet.make(), kit = Pet.make();
            Hero.find(2).setRelation("pet", kit);
            hero.setListRelation("pets", new List<ITransient> { rex });
            hero.appendListRelation("pets", tom);

            // The foreign key is metadata named after the owner, hero_id here. Rex and tom point
            // to hero 1, and kit points to hero 2.
            Assert.Equal((1, 1, 2), (rex.getMetadata<int>("hero_id"), tom.getMetadata<int>("hero_id"), kit.getMetadata<int>("hero_id")));
            // The lookup is by the pet's own ID: 2 is tom.
            Assert.Same(tom, hero.findTransientInListRelation("pets", 2));
            Assert.Same(kit, Hero.find(2).getRelation("pet"));

            hero.removeTransientInListRelation("pets", tom);
            // Removing tom from the relation also clears his hero_id.
            Assert.Null(tom.getMetadata<int?>("hero_id"));
            Assert.Equal(new ITransient[] { rex }, hero.getListRelation("pets"));

            // destroy(true) also removes rex, who is still in the list. Tom was already unlinked
            // and kit belongs to hero 2, so Pets 2 and 3 remain.
            hero.destroy(true);
            Assert.Null(Hero.find(1));
            Assert.Equal(new[] { 2, 3 }, Pet.getInstances().Keys.OrderBy(_id => _id));
            ITransient owner = Hero.find(2);
            Assert.NotNull(owner);
            // destroy(false) removes only the owner: kit stays in the Pet table, and the destroyed
            // owner's relation reads null.
            owner.destroy(false);
            Assert.Equal((null, null, kit), (Hero.find(2), owner.getRelation("pet"), Pet.find(3)));
        }

        [Fact]
        public void TransientWithListRelationSurvivesTheWire()
        {
            // The trailing 12 is the persistent ID, as the received side shows. secret is not a
            // multiplayer key.
            Hero hero = Hero.make(new JObject { ["name"] = "Ann", ["hp"] = 7, ["secret"] = "x" }, true, 12);
            hero.setListRelation("pets", new List<ITransient> { Pet.make(new JObject { ["name"] = "Rex" }), Pet.make(new JObject { ["name"] = "Tom" }) });
            NetworkWriter writer = new NetworkWriter();
            writer.writeTransient(hero);
            // A null transient is written as well and reads back as null.
            writer.writeTransient(null);

            // The reading side is another player: its tables start empty.
            BaseTransient.getAllTransientInstances().Clear();
            NetworkReader reader = new NetworkReader(writer.ToArray());
            Hero received = Assert.IsType<Hero>(reader.readTransient());
            Assert.Null(reader.readTransient());

            // The name, hp and persistent ID arrive, and the received Hero is registered in the
            // Hero table under ID 1.
            Assert.Equal((1, "Ann", 7, 12), (received.getId(), received.getAttribute<string>("name"), received.getAttribute<int>("hp"), received.getPersistentId()));
            Assert.False(received.hasAttribute("secret"));
            Assert.Same(received, Hero.find(1));
            // No relations metadata is kept, yet the list relation is rebuilt: the pets arrive
            // with hero_id 1 and are registered as Pets 1 and 2.
            Assert.Null(received.getMetadata<JObject>("relations"));
            List<ITransient> pets = received.getListRelation("pets");
            Assert.Equal(new[] { "Rex", "Tom" }, pets.Select(_pet => _pet.getAttribute<string>("name")));
            Assert.All(pets, _pet => Assert.Equal(1, _pet.getMetadata<int>("hero_id")));
            Assert.Same(pets[1], Pet.find(2));
        }

        [Fact]
        public void PayloadNamingANonTransientTypeIsRefused()
        {
            // The payload names the type through metadata: its full name plus the simple name of
            // its assembly.
            static string Payload(Type _type) => new JObject
            {
                ["id"] = 1,
                ["metadata"] = new JObject { ["instance_tracked"] = false, ["instance_type"] = _type.FullName, ["instance_assembly_name"] = _type.Assembly.GetName().Name }
            }.ToString(Formatting.None);

            // A non-transient type, the abstract base and the open generic are all refused with
            // null; only the concrete Pet is accepted.
            Assert.Null(Transient<TransientFactory>.fromMultiplayerJsonString(Payload(typeof(StringBuilder))));
            Assert.Null(Transient<TransientFactory>.fromMultiplayerJsonString(Payload(typeof(BaseTransient))));
            Assert.Null(Transient<TransientFactory>.fromMultiplayerJsonString(Payload(typeof(Transient<>))));
            Assert.IsType<Pet>(Transient<TransientFactory>.fromMultiplayerJsonString(Payload(typeof(Pet))));

            // Over the wire too: the reader gives nothing back.
            using MemoryStream zipped = new MemoryStream();
            // The JSON goes in as gzip-compressed UTF-8 inside a sized byte array, and
            // readTransient still returns null for the refused type.
            using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress))
                zip.Write(Encoding.UTF8.GetBytes(Payload(typeof(StringBuilder))));
            NetworkWriter writer = new NetworkWriter();
            writer.WriteBytesAndSize(zipped.ToArray());
            Assert.Null(new NetworkReader(writer.ToArray()).readTransient());
        }

        [Fact]
        public async Task CreateTransientMergesTheScriptableObjectFieldsAndItsTsvRow()
        {
            Fish koi = ScriptableObject.CreateInstance<Fish>();
            GameObject model = new GameObject("Koi");
            // SetField writes the asset's private fields, including its id of 3, which is what
            // links the asset to its TSV row.
            StandInHost.SetField(koi, "id", 3);
            StandInHost.SetField(koi, "title", "Koi");
            StandInHost.SetField(koi, "price", 10);
            // The string "TRUE" comes back as the Boolean true.
            StandInHost.SetField(koi, "season", "TRUE");
            StandInHost.SetField(koi, "model", model);
            FishDatabase database = ScriptableObject.CreateInstance<FishDatabase>();
            // Row 3 sets price to 12.5, replacing the asset's 10, and adds fresh as FALSE. Rows 4
            // and 5 have no matching asset.
            database.path = Write("fish.tsv", "id\tprice\tfresh\n3\t12.5\tFALSE\n4\t2\ttrue\n5\t1\tTRUE");
            database.scriptableObjectData.Add(koi);
            // createTransient reads the loaded data, so load has to finish first.
            await database.load();

            // Persistent ID 3 becomes a Pet with transient ID 1 that holds both the asset's fields
            // and its row.
            Pet koiItem = database.createTransient<Pet>(3);
            Assert.Equal(("Koi", 12.5f, true, false), (koiItem.getAttribute<string>("title"), koiItem.getAttribute<float>("price"),
                koiItem.getAttribute<bool>("season"), koiItem.getAttribute<bool>("fresh")));
            Assert.Equal(JTokenType.Boolean, koiItem.getAttributes()["fresh"].Type);
            Assert.Same(model, koiItem.getAttribute<GameObject>("model"));
            Assert.False(koiItem.hasAttribute("note"));
            Assert.Equal((1, 3), (koiItem.getId(), koiItem.getPersistentId()));
            Assert.Same(koiItem, Pet.find(1));

            // More TSV rows than assets: one transient per row.
            database.generateTransients<Pet>();
            Assert.Equal(new[] { 3, 3, 4, 5 }, Pet.getInstances().Values.Select(_pet => _pet.getPersistentId()).OrderBy(_id => _id));
            Assert.Equal((5, true), (Pet.find(4).getPersistentId(), Pet.find(4).getAttribute<bool>("fresh")));
        }

        [Fact]
        public async Task TsvLoaderConvertsValuesAndReportsAMissingFile()
        {
            // Rows end in CRLF, so the bare LF in x\ny stays inside its cell. The file also holds
            // a thousands comma, an empty cell and the text null.
            string path = Write("values.tsv", "name\tcount\tratio\tflag\tnote\r\nKoi\t1,000\t0.5\ttrue\tnull\r\nTRUE\t-3\t\tfalse\tx\ny\r\n");
            JArray rows = new JArray();
            int completed = 0;
            new TsvLoader().toJArray(path, ref rows, () => completed++, null);
            // The numbers become doubles, with 1,000 read as 1000. The text null and the empty
            // cell stay strings, the flag column's true and false become Booleans, and TRUE in the
            // name column stays text.
            Assert.Equal("[{\"name\":\"Koi\",\"count\":1000.0,\"ratio\":0.5,\"flag\":true,\"note\":\"null\"},"
                + "{\"name\":\"TRUE\",\"count\":-3.0,\"ratio\":\"\",\"flag\":false,\"note\":\"x\\ny\"}]", rows.ToString(Formatting.None));
            Assert.Equal(rows.ToString(), (await new TsvLoader().toJArrayAsync(path)).ToString());

            // The rows are written over the existing list from index 0: the sixth cell, kept,
            // survives, and the row count grows to 2. The header row is not included.
            List<ArrayList> lines = new List<ArrayList> { new ArrayList { "old", "old", "old", "old", "old", "kept" } };
            new TsvLoader().toArrayList(path, ref lines, () => completed++, null, false, true);
            Assert.Equal(new[] { "Koi", "1,000", "0.5", "true", "null", "kept" }, lines[0].ToArray().Select(_cell => _cell.ToString()));
            Assert.Equal(new[] { "TRUE", "-3", "", "false", "x\ny" }, lines[1].ToArray().Select(_cell => _cell.ToString()));
            Assert.Equal(2, lines.Count);
            // Each successful load calls its completion callback once.
            Assert.Equal(2, completed);

            string missing = Path.Combine(folder, "missing.tsv");
            int errors = 0;
            new TsvLoader().toArrayList(missing, ref lines, () => completed++, () => errors++);
            new TsvLoader().toJArray(missing, ref rows, () => completed++, () => errors++);
            // A missing file calls the error callback and never the completion callback.
            Assert.Equal((2, 2), (errors, completed));
            // ThrowsAsync<Exception> needs the thrown type to be exactly Exception.
            await Assert.ThrowsAsync<Exception>(() => new TsvLoader().toJArrayAsync(missing));
        }
    }
}
