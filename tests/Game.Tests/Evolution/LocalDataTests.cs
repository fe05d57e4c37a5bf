/*
 * Checks local text and storage services against the fresh data folder each test gets from its
 * base class: language loading with a fallback, a key-value file store and a serializer-backed
 * record repository. Each storage test writes through one instance and reads through a new one, so
 * its assertions see only what reached storage and not what one object holds in memory.
 */
using System.Linq;
using Evolution;
using Evolution.Implementations;
using Evolution.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.Evolution
{
    public class LocalDataTests : EngineTest
    {
        [Fact]
        public void Localization_LoadsLanguageFilesAndFallsBackToEnglish()
        {
            var localization = new Localization(SystemLanguage.English);
            var english = localization.GetText("Black");
            var changed = 0;
            localization.LanguageChanged += () => changed++;

            // German must differ from the English text captured above for the same key, and
            // LanguageChanged must fire exactly once.
            localization.LoadLanguage(SystemLanguage.German);
            Assert.Equal(SystemLanguage.German, localization.Language);
            Assert.NotEqual(english, localization.GetText("Black"));
            Assert.Equal(1, changed);

            // Spanish is expected to fall back: the language reports English again and the key
            // gives back the English text.
            localization.LoadLanguage(SystemLanguage.Spanish);
            Assert.Equal(SystemLanguage.English, localization.Language);
            Assert.Equal(english, localization.GetText("Black"));
            // An unknown key is expected back as the key itself in square brackets.
            Assert.Equal("[NoSuchKey]", localization.GetText("NoSuchKey"));
        }

        [Fact]
        public void LocalKeyValueStore_ReadsBackItsFileInANewInstance()
        {
            var store = new LocalKeyValueStore("KeyValueStore.txt", new JsonDotNetSerializer());
            store.SetValue("OPTIONS", "Music", "0.5");
            // With false as the last argument the new value is expected not to reach the file, so
            // the new instance below still reads 0.5.
            store.SetValue("OPTIONS", "Music", "0.7", false);

            var reloaded = new LocalKeyValueStore("KeyValueStore.txt", new JsonDotNetSerializer());
            Assert.Equal("0.5", reloaded.GetValue("OPTIONS", "Music"));
            Assert.Null(reloaded.GetValue("OPTIONS", "Sound"));
        }

        public class Record
        {
            public int Id;
            public string Name;
        }

        [Fact]
        public void PlayerPrefRepository_StoresListsAndDeletesRecordsAcrossInstances()
        {
            var repository = new PlayerPrefRepositoryS<Record>("Records", new Fullserializer());
            repository.Store(new Record { Id = 1, Name = "first" });
            repository.Store(5, new Record { Id = 5, Name = "fifth" });

            var reloaded = new PlayerPrefRepositoryS<Record>("Records", new Fullserializer());
            Assert.Equal(new[] { "fifth", "first" }, reloaded.GetAll().Select(x => x.Name).OrderBy(x => x));
            Assert.Equal("fifth", reloaded.Get(5).Name);

            // The record stored without a key is expected under key 0, next to the explicit key 5.
            Assert.Equal("first", reloaded.Remove(0).Name);
            // A third instance sees one record left, so the removal reached storage.
            Assert.Single(new PlayerPrefRepositoryS<Record>("Records", new Fullserializer()).GetAll());
        }
    }
}
