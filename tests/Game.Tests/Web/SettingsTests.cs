/*
 * Checks the key-value path between the local IPlayerPrefs service and the server's key-value
 * store through a registered client. It covers writing, restoring after a local delete, and
 * first-write-wins on a repeated key. It also covers the client's handling of a server that
 * answers late and of a lost session.
 */
using System.Collections.Generic;
using Evolution;
using Evolution.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.Web
{
    public class SettingsTests : WebTest
    {
        [Fact]
        public void Settings_AreStoredOnTheServerAndReadBack()
        {
            Registered(Player, "alice");
            var prefs = ServiceContainer.Instance.GetService<IPlayerPrefs>();

            // Set writes both locally and to the server, so the value reads back from prefs and
            // from the server under the same key and group.
            prefs.Set("PLAYERPREFS", "LastSyncTime", "1700000000");
            Assert.Equal("1700000000", prefs.Get("LastSyncTime"));
            Assert.Equal("1700000000", Wait<string>(back => Player.KeyValues.GetValue("LastSyncTime", "PLAYERPREFS", back)));

            PlayerPrefs.DeleteKey("LastSyncTime");
            // After the local key is deleted, GetAll refills the group from the server, so Get in
            // its completion callback finds the value again.
            Assert.Equal("1700000000", Wait<string>(back => prefs.GetAll("PLAYERPREFS", () => back(prefs.Get("LastSyncTime")))));

            Wait<string>(back => Player.KeyValues.SetValue("Won", "3", "STATISTICS", false, back));
            // The second SetValue for the same key does not replace the first: the group still
            // holds "3".
            Wait<string>(back => Player.KeyValues.SetValue("Won", "4", "STATISTICS", false, back));
            Assert.Equal(new Dictionary<string, string> { { "Won", "3" } }, Wait<Dictionary<string, string>>(back => Player.KeyValues.GetGroupValues("STATISTICS", back)));
        }

        [Fact]
        public void KeyValueErrors_TakeTheClientsPaths()
        {
            Registered(Player, "bob");
            // A server slower than the client's timeout: the late answer is dropped, the request is sent again.
            var answers = new List<string>();
            // Holding the lock on the server store keeps the server from answering while the test
            // waits for the open connection and the pending request. After release, exactly one
            // answer must arrive.
            lock (Server.Store)
            {
                Player.KeyValues.GetValue("LastSyncTime", "PLAYERPREFS", answers.Add);
                RunUntil(() => Player.Manager.Connection.openConnections == 1);
                RunUntil(() => Player.Manager.Connection.PendingRequestCount == 1);
            }
            RunUntilAnswered(() => answers.Count == 1);
            Assert.Empty(EngineHost.Exceptions);

            Server.Store.Sessions.Clear();
            // With no session on the server, GetValue yields an empty string and GetGroupValues
            // yields null.
            Assert.Equal("", Wait<string>(back => Player.KeyValues.GetValue("LastSyncTime", "PLAYERPREFS", back)));
            Assert.Null(Wait<Dictionary<string, string>>(back => Player.KeyValues.GetGroupValues("STATISTICS", back)));
        }
    }
}
