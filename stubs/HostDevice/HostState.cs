// Stand-in for the home controller (the host device), not the controller: what it remembers from
// the commands it gets, and each reply in the shape the program's screens read.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace HostDevice
{
    /// <summary>
    /// Requests are "*HA*{uid}*{IMEI}*VERB*args#". Replies either repeat the request's head
    /// ("*HA*1*{IMEI}*VERB...") or start with the marker "*EVLEBEX*", as each screen expects.
    /// </summary>
    public class HostState
    {
        private const string Marker = "*EVLEBEX*";
        private const string TimeFormat = "yyyy/MM/dd:HH/mm/ss";
        private const string Address = "127.0.0.1";
        private const string Mask = "255.0.0.0";
        private const string Gateway = "0.0.0.0";

        private class User
        {
            public int Id;
            public string Name;
            public string Hash;
            public int Type;
            public int Group;
        }

        private class Device
        {
            public int Area;
            public string Value;
        }

        private readonly HostOptions options;
        private readonly int port;
        private List<User> users;
        private int nextUserId;
        private Dictionary<int, Device> devices;
        private Dictionary<int, string> tasks;
        private Dictionary<int, string> gsm;
        private Dictionary<int, string> scenes;
        private Dictionary<string, string> studied;
        private Dictionary<int, string> players;
        private Dictionary<int, int> tracks;
        private TimeSpan clock;
        private int userId;
        private int dataVersion;
        private int learned;
        private string alarm;
        private string alarmNext;
        private DateTime alarmAt;

        public HostState(HostOptions options, int port)
        {
            this.options = options;
            this.port = port;
            Reset();
        }

        /// <summary>
        /// The first state, which RESET brings back: one administrator, nothing else.
        /// </summary>
        private void Reset()
        {
            users = new List<User> { new User { Id = 1, Name = options.User, Hash = Md5(options.Password), Type = 1, Group = 1 } };
            nextUserId = 2;
            devices = new Dictionary<int, Device>();
            tasks = new Dictionary<int, string>();
            gsm = new Dictionary<int, string>();
            scenes = new Dictionary<int, string>();
            studied = new Dictionary<string, string>();
            players = new Dictionary<int, string>();
            tracks = new Dictionary<int, int>();
            clock = TimeSpan.Zero;
            userId = 0;
            dataVersion = 0;
            learned = 0;
            alarm = "0";
            alarmNext = null;
        }

        /// <summary>
        /// The password form the program sends: Commons.MD5Encrypt, 16 hex digits of the MD5.
        /// </summary>
        public static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "").Substring(8, 16).ToLower();
            }
        }

        /// <summary>
        /// The discovery answer that Commons.addMaster reads: field 4 MASTER, then IMEI, IP, mask,
        /// gateway, DNS and the TCP port.
        /// </summary>
        public string MasterLine()
        {
            return string.Format("*HA*V1*BACK*MASTER*{0}*{1}*{2}*{3}*{3}*{4}#", options.Imei, Address, Mask, Gateway, port);
        }

        public List<string> Songs()
        {
            if (Directory.Exists(options.Music))
            {
                return Directory.GetFiles(options.Music).Select(Path.GetFileName).OrderBy(f => f).ToList();
            }
            return options.Music.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The reply to one request; push is the "*STATE*id:value;...#" to send to the listening
        /// clients when the request changed devices, else null.
        /// </summary>
        public string Handle(string message, out string push)
        {
            push = null;
            message = message.Trim();
            string[] f = message.TrimEnd('#').Split('*');
            if (f.Length < 5 || f[1] != "HA") return Evl("ERR");
            string head = string.Join("*", f, 0, 5);
            string[] a = f.Skip(5).ToArray();
            lock (this)
            {
                try
                {
                    return Handle(f, head, a, message, out push);
                }
                catch (Exception)
                {
                    return Evl("ERR");
                }
            }
        }

        private string Handle(string[] f, string head, string[] a, string message, out string push)
        {
            push = null;
            switch (f[4])
            {
                case "ACCESS":
                    return Access(f[3], head, a);
                case "USER":
                    return Evl(PlainUser(a));
                case "DEVICE":
                    int id = int.Parse(a[2]);
                    if (!Knows(int.Parse(a[0]), id)) return head + "*" + string.Join("*", a) + "*ERR#";
                    if (SetDevice(int.Parse(a[0]), id, int.Parse(a[3]).ToString())) push = string.Format("*STATE*{0}:{1}#", id, a[3]);
                    return head + "*" + string.Join("*", a) + "*OK#";
                case "STATE":
                    // With a database each of the area's devices, 0 until a command sets it; else those set.
                    int area = int.Parse(a[1]);
                    IEnumerable<int> ids = string.IsNullOrEmpty(options.Database) ? devices.Where(d => d.Value.Area == area).Select(d => d.Key) : AreaDevices(area);
                    return string.Format("{0}*{1}*{2}*{3}#", head, a[0], a[1], string.Concat(ids.Select(d => d + ":" + (devices.ContainsKey(d) && devices[d].Area == area ? devices[d].Value : "0") + ";")));
                case "SCENE":
                    return string.Format("{0}*{1}*{2}*{3}#", head, a[0], a[1], RunScene(int.Parse(a[0]), a[1] == "2", out push));
                case "RELATE":
                    scenes[int.Parse(a[0])] = a.Length > 1 ? a[1] : "";
                    return Evl("OK");
                case "TASK":
                    if (a[0] == "STATE") return head + "*STATE*" + string.Concat(tasks.Select(t => t.Key + ":" + t.Value + ";")) + "#";
                    if (a[1] != "ON" && a[1] != "OFF") return head + "*" + a[0] + "*" + a[1] + "*ERR#";
                    tasks[int.Parse(a[0])] = a[1] == "ON" ? "1" : "0";
                    return head + "*" + a[0] + "*" + a[1] + "*OK#";
                case "CMDSTUDY":
                    // Three arguments learn the device's address, a fourth its lock's fingerprint.
                    return head + "*" + Learn((a.Length > 3 ? "F" : "A") + int.Parse(a[2])) + "#";
                case "DATABASE":
                    if (a[0] == "UPLOAD")
                    {
                        dataVersion++;
                        return head + "*OK#";
                    }
                    studied.Remove("F" + int.Parse(a[2]));
                    return head + "*DEL*LOCK*" + a[2] + "*OK#";
                case "USERID":
                    if (a[0] == "GET") return head + "*GET*" + userId + "#";
                    return head + "*SET*" + SetUserId(a[1]) + "#";
                case "GETUSERID":
                    return Evl(userId.ToString());
                case "SETUSERID":
                    return Evl(SetUserId(a[0]));
                case "VERSION":
                    return head + "*" + typeof(HostState).Assembly.GetName().Version + "#";
                case "MUSIC":
                    return string.Format("{0}*{1}*{2}*{3}#", head, a[0], a[1], Music(int.Parse(a[0]), a[1], a.Length > 2 ? a[2] : null));
                case "MP3":
                    if (a[0] == "LIST") return Evl("MP3*" + string.Join("\n", Songs()));
                    return Evl(Music(0, a[0], a.Length > 1 ? a[1] : null));
                case "GETTIME":
                    return Evl(Now().ToString(TimeFormat, CultureInfo.InvariantCulture));
                case "SETTIME":
                    clock = DateTime.ParseExact(a[0], TimeFormat, CultureInfo.InvariantCulture) - DateTime.Now;
                    return Evl("OK");
                case "GETIP":
                    return Evl(string.Join(":", Address, Mask, Gateway, port));
                case "GETPORT":
                    return Evl(port.ToString());
                case "GETDATAVERSION":
                    return Evl(dataVersion.ToString());
                case "GETGSM":
                    string phone;
                    return Evl(gsm.TryGetValue(int.Parse(a[0]), out phone) ? phone : "");
                case "SETGSM":
                    int index = int.Parse(a[0]);
                    if (index < 1 || index > 5) return Evl("ERR");
                    gsm[index] = a.Length > 1 ? a[1] : "";
                    // GsmControl takes the request itself back as the success.
                    return message;
                case "ALARM":
                case "DISALARM":
                    Arm(f[4] == "ALARM" ? "255" : "0", a);
                    return Evl("OK");
                case "SECURITY":
                    if (alarmNext != null && Now() >= alarmAt)
                    {
                        alarm = alarmNext;
                        alarmNext = null;
                    }
                    return Evl("SECURITY*CHECK*" + alarm);
                case "STUDY":
                    // SecurityDevicesWindowEdit keeps the whole reply as the infrared code.
                    return (++learned).ToString("X8");
                case "REBOOT":
                    return Evl("OK");
                case "RESET":
                    Reset();
                    return Evl("OK");
            }
            return Evl("ERR");
        }

        private static string Evl(string text)
        {
            return Marker + text + "#";
        }

        private DateTime Now()
        {
            return DateTime.Now + clock;
        }

        private User Find(string name)
        {
            return users.FirstOrDefault(u => u.Name == name);
        }

        private string Check(string name, string hash, out User user)
        {
            user = Find(name);
            return user == null ? "NOUSER" : user.Hash != hash ? "PWDERR" : user.Type == 1 ? "ADMIN" : "USER";
        }

        /// <summary>
        /// accessCommand: CHECK answers the user id in field 2, the result in 7 and the group in 8;
        /// LIST answers "name,type,group;..." in field 6 after the same check.
        /// </summary>
        private string Access(string imei, string head, string[] a)
        {
            string action = a[0];
            string name = a[1];
            if (action == "CHECK" || action == "LIST")
            {
                User user;
                string result = Check(name, a[2], out user);
                if (result == "NOUSER" || result == "PWDERR") return string.Format("*HA*0*{0}*ACCESS*{1}*{2}*{3}#", imei, action, name, result);
                if (action == "LIST") return head + "*LIST*" + string.Concat(users.Select(u => u.Name + "," + u.Type + "," + u.Group + ";")) + "#";
                return string.Format("*HA*{0}*{1}*ACCESS*CHECK*{2}*{3}*{4}*{5}#", user.Id, imei, name, result, user.Group, user.Type);
            }
            return head + "*" + action + "*" + name + "*" + ChangeUser(action, name, a[2], int.Parse(a[3])) + "#";
        }

        /// <summary>
        /// Setting's and Login2's user commands, which carry the password as typed.
        /// </summary>
        private string PlainUser(string[] a)
        {
            User user;
            switch (a[0])
            {
                case "LIST":
                    return string.Concat(users.Select(u => u.Name + "::" + (u.Type == 1 ? "Admin" : "User") + "\n"));
                case "CHECK":
                    return Check(a[1], Md5(a[2]), out user);
                case "DELETE":
                    return ChangeUser(a[0], a[1], null, 0);
            }
            return ChangeUser(a[0], a[1], Md5(a[2]), int.Parse(a[3]));
        }

        /// <summary>
        /// ADD, UPDATE (password and type), DELETE or GROUP (value is the group).
        /// </summary>
        private string ChangeUser(string action, string name, string hash, int value)
        {
            User user = Find(name);
            if (action == "ADD")
            {
                if (user != null) return "EXIST";
                users.Add(new User { Id = nextUserId++, Name = name, Hash = hash, Type = value });
                return "OK";
            }
            if (user == null) return "NOUSER";
            switch (action)
            {
                case "UPDATE":
                    user.Hash = hash;
                    user.Type = value;
                    return "OK";
                case "DELETE":
                    users.Remove(user);
                    return "OK";
                case "GROUP":
                    user.Group = value;
                    return "OK";
            }
            return "ERR";
        }

        /// <summary>
        /// Whether the uploaded database holds the device in that area, or there is no database.
        /// </summary>
        private bool Knows(int area, int id)
        {
            return string.IsNullOrEmpty(options.Database) || AreaDevices(area).Contains(id);
        }

        /// <summary>
        /// The devices the uploaded database holds in that area (read at each request, so an upload
        /// counts at once; a missing file knows none).
        /// </summary>
        private List<int> AreaDevices(int area)
        {
            List<int> ids = new List<int>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + options.Database + ";FailIfMissing=True"))
            using (SQLiteCommand command = new SQLiteCommand("select ID from Devices where AreaID=@area order by ID", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@area", area);
                using (SQLiteDataReader reader = command.ExecuteReader())
                    while (reader.Read()) ids.Add(Convert.ToInt32(reader[0]));
            }
            return ids;
        }

        private bool SetDevice(int area, int id, string value)
        {
            Device device;
            if (devices.TryGetValue(id, out device) && device.Value == value && device.Area == area) return false;
            devices[id] = new Device { Area = area, Value = value };
            return true;
        }

        /// <summary>
        /// Sets the devices the scene was related with ("area:device:value;..."); a forced run
        /// reports every one of them, a plain run those that changed.
        /// </summary>
        private string RunScene(int sceneId, bool force, out string push)
        {
            push = null;
            string commands;
            if (!scenes.TryGetValue(sceneId, out commands)) return "ERR";
            List<string> states = new List<string>();
            foreach (string command in commands.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = command.Split(':');
                if (SetDevice(int.Parse(p[0]), int.Parse(p[1]), p[2]) || force) states.Add(p[1] + ":" + p[2]);
            }
            if (states.Count > 0) push = "*STATE*" + string.Join(";", states) + "#";
            return "OK";
        }

        private string Learn(string key)
        {
            string value;
            if (!studied.TryGetValue(key, out value))
            {
                value = (++learned).ToString("X4");
                studied[key] = value;
            }
            return value;
        }

        private string SetUserId(string value)
        {
            int id;
            if (!int.TryParse(value, out id) || id < 0 || id > 255) return "ERR";
            userId = id;
            return "OK";
        }

        /// <summary>
        /// One player per area (MP3 commands play in area 0): PLAY a listed song, PAUSE while
        /// playing, STOP, NEXT/PREV through the list, VOLUME 0-100, MODE 1-4.
        /// </summary>
        private string Music(int area, string verb, string argument)
        {
            List<string> songs = Songs();
            string playing;
            players.TryGetValue(area, out playing);
            int track;
            tracks.TryGetValue(area, out track);
            int value;
            switch (verb)
            {
                case "PLAY":
                    if (!songs.Contains(argument)) return "ERR";
                    tracks[area] = songs.IndexOf(argument);
                    break;
                case "PAUSE":
                    if (playing != "PLAY") return "ERR";
                    break;
                case "STOP":
                    break;
                case "NEXT":
                case "PREV":
                    if (songs.Count == 0) return "ERR";
                    tracks[area] = (track + (verb == "NEXT" ? 1 : songs.Count - 1)) % songs.Count;
                    verb = "PLAY";
                    break;
                case "VOLUME":
                    return int.TryParse(argument, out value) && value >= 0 && value <= 100 ? "OK" : "ERR";
                case "MODE":
                    return int.TryParse(argument, out value) && value >= 1 && value <= 4 ? "OK" : "ERR";
                default:
                    return "ERR";
            }
            players[area] = verb;
            return "OK";
        }

        /// <summary>
        /// ALARM/DISALARM with (switchFlag, time) or (area, mode, minutes); flag or mode 1 delays
        /// the change to that time, which SECURITY CHECK then reports.
        /// </summary>
        private void Arm(string value, string[] a)
        {
            alarmAt = Now();
            if (a.Length == 2 && a[0] == "1") alarmAt = DateTime.ParseExact(a[1], TimeFormat, CultureInfo.InvariantCulture);
            if (a.Length == 3 && a[1] == "1") alarmAt = alarmAt.AddMinutes(int.Parse(a[2]));
            alarmNext = value;
        }
    }
}
