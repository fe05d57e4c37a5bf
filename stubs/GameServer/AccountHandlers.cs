// Stand-in for the game's web-service server: accounts, key-values, friends, chat and device registrations.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static string Param(Call c, string name)
        {
            string value;
            return c.Form.TryGetValue(name, out value) ? value : null;
        }

        bool TooOld(Call c)
        {
            int version;
            return int.TryParse(Str(c.Json, "ClientVersion"), out version) && version < MinClientVersion;
        }

        Reply LoggedIn(UserRecord user)
        {
            var session = new LoginSession { Id = Guid.NewGuid().ToString("N"), UserId = user.Id, LastSeen = DateTime.UtcNow };
            Store.Sessions[session.Id] = session;
            user.LastLogin = Now();
            return Ok(new { Email = user.FacebookId ?? user.Email, SessionId = session.Id, Name = user.Name, Password = (string)null, UserId = user.Id,
                Zipcode = user.Zipcode, Country = user.Country, Rank = Store.Rank(Store.Users, user), HasPremiumAccount = user.Premium });
        }

        /// <summary>
        /// AuthMethod 0: e-mail (or user name, which the client saves after registering) and the password as sent.
        /// AuthMethod 1: the social id hash (or user name) of a social account, empty password.
        /// </summary>
        Reply Login(Call c)
        {
            if (TooOld(c))
                return Fail(112, "NewerVersionRequired");
            var social = Int(c.Json, "AuthMethod") == 1;
            var id = Param(c, "PlayerId") ?? Str(c.Json, "PlayerId");
            var password = Param(c, "Password") ?? Str(c.Json, "Password") ?? "";
            var user = Store.Users.FirstOrDefault(u => social
                ? u.FacebookId != null && (u.FacebookId == id || string.Equals(u.Name, id, StringComparison.OrdinalIgnoreCase))
                : u.FacebookId == null && (string.Equals(u.Email, id, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Name, id, StringComparison.OrdinalIgnoreCase)));
            if (user == null || !social && user.Password != password)
                return Fail(100, "PlayerNotFound");
            return LoggedIn(user);
        }

        Reply Register(Call c)
        {
            if (TooOld(c))
                return Fail(112, "NewerVersionRequired");
            var social = Int(c.Json, "AuthMethod") == 1;
            var name = (Str(c.Json, "PlayerName") ?? "").Trim();
            var email = social ? null : Str(c.Json, "Email") ?? Param(c, "PlayerId");
            var password = social ? null : Str(c.Json, "Password") ?? Param(c, "Password");
            var socialId = social ? Str(c.Json, "Id") ?? Param(c, "PlayerId") : null;
            if (name.Length == 0 || (social ? string.IsNullOrEmpty(socialId) : string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password)))
                return Fail(1, "InvalidRequest");
            if (Store.ByName(name) != null)
                return Fail(101, "NameAlreadyTaken");
            if (Store.Users.Any(u => social ? u.FacebookId == socialId : string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
                return Fail(102, "PlayerAlreadyRegistered");
            var user = new UserRecord { Id = Store.Users.Count + 1, Name = name, Email = email, Password = password, FacebookId = socialId };
            if (!SetZipcode(user, Str(c.Json, "Zipcode"), Str(c.Json, "Country")))
                return Fail(110, "InvalidZipcode");
            Store.Users.Add(user);
            return LoggedIn(user);
        }

        /// <summary>City, state and position come from the place directory; an unknown place falls back to zipcode and country.</summary>
        bool SetZipcode(UserRecord user, string zipcode, string country)
        {
            zipcode = (zipcode ?? "").Trim();
            Place place = null;
            if (zipcode.Length > 0 && (Store.Places.Count > 0 ? !Store.Places.TryGetValue(zipcode, out place) : !Regex.IsMatch(zipcode, "^[A-Za-z0-9 -]{2,10}$")))
                return false;
            user.Zipcode = zipcode;
            user.Country = place != null && place.Country != null ? place.Country : country;
            user.City = place != null ? place.City : zipcode;
            user.State = place != null ? place.State : user.Country;
            user.Latitude = place != null ? place.Latitude : 0;
            user.Longitude = place != null ? place.Longitude : 0;
            return true;
        }

        /// <summary>No payment reaches this stand-in: the upgrade is refused as unpaid, unless a test has marked the account paid in the store.</summary>
        Reply UpgradeAccount(Call c)
        {
            return c.User.Premium ? Ok(UserJson(c.User)) : Fail(1, "NotPaid");
        }

        Reply GetUserData(Call c)
        {
            return Ok(UserJson(Store.User(Int(c.Json, "UserId")) ?? c.User));
        }

        Reply ChangePassword(Call c)
        {
            if (c.User.FacebookId != null || c.User.Password != Str(c.Json, "OldPassword") || string.IsNullOrEmpty(Str(c.Json, "NewPassword")))
                return Fail(1, "WrongPassword");
            c.User.Password = Str(c.Json, "NewPassword");
            return Ok(new JObject());
        }

        Reply ChangeZipcode(Call c)
        {
            if (c.User.ZipcodeChanged != 0 && Now() - c.User.ZipcodeChanged < 30 * 24 * 3600)
                return Fail(111, "ChangeTooEarly");
            if (!SetZipcode(c.User, Str(c.Json, "Zipcode"), Str(c.Json, "Country") ?? c.User.Country))
                return Fail(110, "InvalidZipcode");
            c.User.ZipcodeChanged = Now();
            return Ok(new { Zipcode = c.User.Zipcode, Country = c.User.Country });
        }

        Reply SendNewPasswordLink(Call c)
        {
            var email = Str(c.Json, "Email");
            if (!Store.Users.Any(u => u.FacebookId == null && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
                return Fail(100, "PlayerNotFound");
            return Ok(new { Email = email });
        }

        Reply GetKeyValue(Call c)
        {
            string value;
            c.User.Group(Str(c.Json, "Group")).TryGetValue(Str(c.Json, "Key") ?? "", out value);
            return Ok(new { Group = Str(c.Json, "Group"), Key = Str(c.Json, "Key"), Value = value });
        }

        Reply SetKeyValue(Call c)
        {
            var key = Str(c.Json, "Key");
            if (string.IsNullOrEmpty(key))
                return Fail(1, "InvalidRequest");
            var group = c.User.Group(Str(c.Json, "Group"));
            if (Bool(c.Json, "Override") || !group.ContainsKey(key))
                group[key] = Str(c.Json, "Value");
            return Ok(new { Group = Str(c.Json, "Group"), Key = key, Value = group[key] });
        }

        Reply GetAllKeyValues(Call c)
        {
            return Ok(new { Pairs = c.User.Group(Str(c.Json, "Group")) });
        }

        Reply GetAllKeyValuesOfUser(Call c)
        {
            var user = Store.User(Int(c.Json, "UserId"));
            return user == null ? Fail(100, "PlayerNotFound") : Ok(new { Pairs = user.Group(Str(c.Json, "Group")) });
        }

        Reply GetFriends(Call c)
        {
            return Ok(new { Friends = c.User.Friends.Select(Store.User).Where(u => u != null).Select(UserJson).ToArray() });
        }

        Reply AddFriend(Call c)
        {
            var friend = Store.User(Int(c.Json, "FriendId"));
            if (friend == null || friend == c.User)
                return Fail(6001, "OpponentNotFound");
            c.User.Friends.Add(friend.Id);
            return Ok(UserJson(friend));
        }

        Reply RemoveFriend(Call c)
        {
            return c.User.Friends.Remove(Int(c.Json, "FriendId")) ? Ok(new JObject()) : Fail(6001, "OpponentNotFound");
        }

        Reply FindFriend(Call c)
        {
            var look = (Str(c.Json, "lookupString") ?? "").Trim();
            var found = look.Length == 0 ? new UserRecord[0] : Store.Users.Where(u => u != c.User && (u.Name.IndexOf(look, StringComparison.OrdinalIgnoreCase) >= 0
                || string.Equals(u.Email, look, StringComparison.OrdinalIgnoreCase))).OrderBy(u => u.Name).ToArray();
            return Ok(new { Friends = found.Select(UserJson).ToArray() });
        }

        Reply SendMessage(Call c)
        {
            var friend = Store.User(Int(c.Json, "FriendId"));
            var text = Str(c.Json, "Message");
            if (friend == null || string.IsNullOrEmpty(text))
                return Fail(1, "InvalidRequest");
            var message = new ChatRecord { From = c.User.Id, To = friend.Id, Text = text, Timestamp = Store.ChatStamp(Now()) };
            Store.Messages.Add(message);
            return Ok(new { Timestamp = message.Timestamp });
        }

        Reply GetChat(Call c)
        {
            var friendId = Int(c.Json, "FriendId");
            var last = Int(c.Json, "LastMessageTimestamp");
            var me = c.User.Id;
            var messages = Store.Messages.Where(m => (m.From == me && m.To == friendId || m.From == friendId && m.To == me) && m.Timestamp > last)
                .OrderBy(m => m.Timestamp)
                .Select(m => new { Username = Store.User(m.From).Name, Message = m.Text, Timestamp = m.Timestamp, IsMine = m.From == me });
            return Ok(new { Messages = messages.ToArray() });
        }

        /// <summary>Messages from the partner newer than the CHAT/Chat_&lt;partnerId&gt; time the client stores when the chat is read.</summary>
        int Unread(UserRecord user, int partnerId)
        {
            var read = user.Value("CHAT", "Chat_" + partnerId);
            return Store.Messages.Count(m => m.From == partnerId && m.To == user.Id && m.Timestamp > read);
        }

        Reply GetNewMessagesCount(Call c)
        {
            return Ok(new { NewMessagesCount = Unread(c.User, Int(c.Json, "ChatPartnerId")) });
        }

        Reply RegisterForNotification(Call c)
        {
            var device = Tuple.Create(c.User.Id, Str(c.Json, "Os"), Str(c.Json, "DeviceId"));
            if (string.IsNullOrEmpty(device.Item3))
                return Fail(1, "InvalidRequest");
            if (!Store.Devices.Contains(device))
                Store.Devices.Add(device);
            return Ok(new { Os = device.Item2, DeviceId = device.Item3 });
        }

        Reply UnregisterForNotification(Call c)
        {
            return Store.Devices.Remove(Tuple.Create(c.User.Id, Str(c.Json, "Os"), Str(c.Json, "DeviceId"))) ? Ok(new JObject()) : Fail(1, "DeviceNotFound");
        }

        Reply ReportError(Call c)
        {
            return Ok(new JObject());
        }
    }
}
