/*
 * Tests the save/load module end to end, plus the string, enum and encryption helpers it relies
 * on. Each test gets a fresh XDG_DATA_HOME folder, so save files land in a throwaway directory.
 * The facade is wired with a network manager, a version and a SaveLoadSystem on an inactive
 * GameObject, then activated. Save and load events are recorded in firing order. Dispose puts the
 * variable back and deletes the folder, and xUnit builds a new instance for every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Quantum.Utils;
using Newtonsoft.Json.Linq;
using Quantum.Core.Converters;
using Quantum.Core.Data.Transient;
using Quantum.Seed.Extensions;
using Quantum.Seed.Modules.Encryption;
using Quantum.Seed.Modules.Multiplayer;
using Quantum.Seed.Modules.SaveLoad;
using Quantum.Seed.Modules.Version;
using UnityEngine;
using Xunit;
using SeedFacade = Quantum.Seed.Facades.Seed;

namespace Quantum.Tests
{
    /// <summary>
    /// A transient type whose snake-cased name, "save_load_hero", is the key its instances are
    /// stored under in the save file's data object.
    /// </summary>
    public class SaveLoadHero : Transient<SaveLoadHero> { }

    public class SaveLoadOldSaves : DeprecationConfig
    {
        /// <summary>
        /// Marks a save as deprecated when its version is below 4. Files written here carry version
        /// 3, so registering this rule turns isSaveDataDeprecated from false to true.
        /// </summary>
        public override bool isDeprecated(JObject _saveData) => (int)_saveData["version"] < 4;
    }

    public class SaveLoadSystemTests : Engine, IDisposable
    {
        const string Slot = "Slot 1: Forest";
        /// <summary>
        /// Keeps the variable's earlier value so Dispose can restore it for later tests.
        /// </summary>
        readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// A Guid in "N" format gives each test instance its own folder, so runs never share a save
        /// file.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "quantum-saves-" + Guid.NewGuid().ToString("N"));
        readonly BasicQuantumNetworkManager network;
        readonly DefaultSaveLoadConfig config;
        /// <summary>
        /// Filled by the four handlers in firing order and compared as a whole sequence.
        /// </summary>
        readonly List<string> events = new();

        public SaveLoadSystemTests()
        {
            // The default config saves under LocalApplicationData: on Linux an existing XDG_DATA_HOME folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(home).FullName);
            // Drops transients made by earlier tests so the counts below see only this test's
            // instances.
            BaseTransient.getAllTransientInstances().Clear();
            network = new GameObject("Network").AddComponent<BasicQuantumNetworkManager>();
            GameObject boot = new GameObject("Seed");
            // Inactive until every field is set, so the facade's Awake runs only on the
            // SetActive(true) below, with the network manager, version and save system already in
            // place.
            boot.SetActive(false);
            SeedFacade seed = boot.AddComponent<SeedFacade>();
            config = boot.AddComponent<DefaultSaveLoadConfig>();
            StandInHost.SetField(seed, "networkManager", network);
            StandInHost.SetField(seed, "version", ScriptableObject.CreateInstance<GameVersion>());
            StandInHost.SetField(seed, "saveLoadSystem", boot.AddComponent<SaveLoadSystem>());
            boot.SetActive(true);
            ISaveLoadSystem system = SeedFacade.SaveLoad;
            system.OnBeforeSave += _ => events.Add("before save");
            system.OnAfterSave += _ => events.Add("after save");
            system.OnBeforeLoad += _ => events.Add("before load");
            system.OnAfterLoad += _ => events.Add("after load");
        }

        void IDisposable.Dispose()
        {
            // Runs the inherited Engine teardown before the environment variable and folder are
            // restored.
            Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        [Fact]
        public void SaveThenLoadRestoresTransientsFromASaltedFile()
        {
            ITransient hero = SaveLoadHero.make(new JObject { ["name"] = "Ann", ["hp"] = 5 });
            hero.setMetadata("guild", "Oak");
            SeedFacade.SaveLoad.save(Slot);
            // Saving leaves the live instance's metadata untouched.
            Assert.Equal("Oak", hero.getMetadata<string>("guild"));

            string path = config.getSaveFilePath(Slot);
            Assert.StartsWith(home, path);
            // A colon is not kept in the folder name, so "Slot 1: Forest" becomes "Slot 1_
            // Forest", holding Saves/.../SaveData.qsf.
            Assert.EndsWith(Path.Combine("Saves", "Slot 1_ Forest", "SaveData.qsf"), path);
            string text = File.ReadAllText(path), salt = "RandomSalt".toSha256();
            Assert.StartsWith(salt, text);
            // The file is the SHA-256 of the salt, then the JSON Base64-encoded three times, so
            // the body is decoded three times after the prefix is cut off.
            JObject file = JObject.Parse(text.Substring(salt.Length).fromBase64().fromBase64().fromBase64());
            Assert.Equal(3, (int)file["version"]);
            Assert.Single((JArray)file["data"]["save_load_hero"]["data"]);
            Assert.Equal(1, SaveLoadHero.count());

            // With the only instance destroyed, the load must rebuild it from the file, and
            // exactly one comes back.
            hero.destroy();
            SeedFacade.SaveLoad.load(Slot);
            ITransient loaded = SaveLoadHero.first();
            Assert.Equal(("Ann", 5), (loaded.getAttribute<string>("name"), loaded.getAttribute<int>("hp")));
            Assert.Equal(1, SaveLoadHero.count());
            // Each event fires once, and the load events come only after both save events.
            Assert.Equal(new[] { "before save", "after save", "before load", "after load" }, events);
            Assert.InRange(SeedFacade.SaveLoad.getLastUpdatedAt(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
        }

        [Fact]
        public void MissingSlotLoadsNothingAndDeprecationReadsTheFile()
        {
            ISaveLoadSystem system = SeedFacade.SaveLoad;
            // A slot with no file fires no load events and creates no transients.
            system.load(Slot);
            Assert.Empty(events);
            Assert.Equal(0, SaveLoadHero.count());
            Assert.False(system.isSaveDataExists(Slot));
            // With no file, the deprecation check has nothing to parse and throws.
            Assert.ThrowsAny<Exception>(() => system.isSaveDataDeprecated(Slot));

            system.save(Slot);
            Assert.True(system.isSaveDataExists(Slot));
            // A torn file in the slot is simply overwritten.
            File.WriteAllText(config.getSaveFilePath(Slot), "torn");
            system.save(Slot);
            // No deprecation rule is registered yet, so even a version-3 file counts as current.
            Assert.False(system.isSaveDataDeprecated(Slot));
            system.addDeprecationConfig(new SaveLoadOldSaves());
            Assert.True(system.isSaveDataDeprecated(Slot));
        }

        [Fact]
        public void ClientKeepsItsStoredCopyOfHostOwnedData()
        {
            ITransient hero = SaveLoadHero.make(new JObject { ["hp"] = 5 });
            SeedFacade.SaveLoad.save(Slot);
            hero.setAttribute("hp", 9);
            // From here this machine is a participant rather than the host, so this second save
            // does not write hp 9. Loading below still finds the 5 from the first save.
            network.setMemberStatusAsParticipant();
            SeedFacade.SaveLoad.save(Slot);

            hero.destroy();
            SeedFacade.SaveLoad.load(Slot);
            Assert.Equal(5, SaveLoadHero.first().getAttribute<int>("hp"));
        }
    }

    public class SaveLoadConverterTests : Engine
    {
        [Fact]
        public void EncryptionsRoundTripAndConvertersFollowTheirRules()
        {
            string key = "0123456789abcdef0123456789abcdef";
            string aes = AesEncryption.encrypt("save text", key);
            // Two encryptions of the same text differ, yet each one decrypts back to the text.
            Assert.NotEqual(aes, AesEncryption.encrypt("save text", key));
            Assert.Equal("save text", AesEncryption.decrypt(aes, key));
            string salted = Base64Encryption.encrypt("{\"a\":1}", "pepper", 2);
            // The salt's SHA-256 comes first, then the text Base64-encoded as many times as the
            // last argument says, here twice.
            Assert.Equal("pepper".toSha256() + "{\"a\":1}".toBase64().toBase64(), salted);
            Assert.Equal("{\"a\":1}", Base64Encryption.decrypt(salted, "pepper", 2));

            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", "abc".toSha256());
            // A 32-byte digest in Base64 takes ceil(32 / 3) = 11 groups of 4, which is 44
            // characters.
            Assert.Equal(44, "abc".toSha256(SHA256Encoding.Base64).Length);
            Assert.Equal("save_load_hero", "SaveLoadHero".toSnakeCase());
            // removeLast drops the final "-" of "a-b-c-", and removeFirst cuts the first "b-",
            // leaving "a-c-".
            Assert.Equal(("a-b-c", "a-c-"), ("a-b-c-".removeLast("-"), "a-b-c-".removeFirst("b-")));
            Assert.Equal(1, (int)new JObject { ["a"] = 1 }.toByteArray().toJObject()["a"]);
            // A null JObject converts to a null byte array rather than throwing.
            Assert.Null(((JObject)null).toByteArray());

            Assert.Equal(SHA256Encoding.Base64, EnumUtil.fromString("Base64", SHA256Encoding.Hex));
            // A name that matches no member returns the fallback argument, and so does the
            // out-of-range 7 in the next line.
            Assert.Equal(SHA256Encoding.Base64, EnumUtil.fromString("Nope", SHA256Encoding.Base64));
            Assert.Equal(SHA256Encoding.Hex, EnumUtil.fromInt(7, SHA256Encoding.Hex));
            Assert.Equal(SHA256Encoding.Base64, EnumUtil.getHighestEnumValue<SHA256Encoding>());
            // Base64 is both the highest value and the number 1.
            Assert.Equal(1, SHA256Encoding.Base64.toInt32());
        }
    }
}
