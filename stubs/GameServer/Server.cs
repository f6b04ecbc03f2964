// Stands in for the game's server: login, matchmaking, relaying a match between two players, the
// result, and the coin ranking. Plain and in memory, with an optional JSON state file.
//
// Wire protocol: TCP on 127.0.0.1, one JSON object per line (UTF-8, "\n"), both ways. "cmd" names
// the message. "device" is the sender's device id; a line carrying it binds the device to that
// connection. Any line counts as a sign of life.
//
// Client -> server
//   {"cmd":"callinitialize"}                                        -> doneconnect
//   {"cmd":"calllogin","device":s,"name":s,"weaponid":n,"hatid":n,"winrate":n,"winstreak":n,"country":s}
//                                                                   -> donelogin, then doneranking
//   {"cmd":"calllogout","device":s}            forgets the login; leaves the queue; a table is abandoned
//   {"cmd":"changename","device":s,"name":s}
//   {"cmd":"calljoinmatch","device":s,"type":b,"winrate":n,"winstreak":n,"coins":n,"weaponid":n,"hatid":n}
//        queues the device under match type b with a stake of coins; two queued with the same type are
//        paired and each gets doneseachmatch about the other
//   {"cmd":"callleavematch","device":s,"type":b}   leaves the queue (a table already made stays)
//   {"cmd":"callputscore","device":s,"score":n,"scoreid":b}   score is the sender's running total
//   {"cmd":"callusingitem","device":s,"item":b,"health":x}
//   {"cmd":"callbehit","device":s,"damageid":b,"health":x}
//   {"cmd":"callchat","device":s,"text":s}
//   The last four are relayed to the opponent at the sender's table, and dropped when at no table.
//
// Server -> client
//   {"cmd":"doneconnect"}   {"cmd":"donelogin"}   {"cmd":"doneunavailable"} (the opponent left the table)
//   {"cmd":"doneseachmatch","country":s,"name":s,"weaponid":n,"hatid":n,"winrate":n,"winstreak":n,"lag":x}
//        the opponent's details; lag: milliseconds of the match already gone when the message was sent
//   {"cmd":"donegetscore","score":n,"scoreid":b}
//   {"cmd":"doneusingitemsupportenemy","item":b,"health":x}
//   {"cmd":"donebehit","health":x,"damageid":b}
//   {"cmd":"donechat","text":s}
//   {"cmd":"donewinlose","winner":s,"score1":n,"score2":n}   winner's device id, winner's and loser's score
//   {"cmd":"donedraw","score1":n,"score2":n}                  own score, the opponent's
//   {"cmd":"doneranking","top":[row],"yourindex":n,"yesterday":[row],"countdown":n,"survival":n}
//        row = {"i":n,"name":s,"score":n,"countrycode":s}, i zero-based; yourindex is the device's place
//        in the whole ranking (-1 when it has none); countdown/survival count the devices queued or at a
//        table of that kind. Sent after a login, after every result and every RankingIntervalSeconds.
//
// Matches: type 1 is countdown, any other type is survival. A countdown table ends
// CountdownSeconds + LeadInSeconds after pairing: the higher score wins, equal scores draw. A survival
// table ends when a player reports health 0 (behit or usingitem): that player loses. The winner's
// ranking score grows by its own stake. Yesterday's list is the top list as it stood when the date
// last changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public class Server : IDisposable
    {
        public const byte CountdownMatchType = 1;
        public const int TopCount = 10;
        public const double RankingIntervalSeconds = 3;

        /// <summary>Countdown match length in seconds (the game's own countdown duration by default).</summary>
        public double CountdownSeconds { get; }
        /// <summary>Seconds the clients spend loading and counting in before their clock runs.</summary>
        public double LeadInSeconds { get; set; } = 5;
        public int Port { get; private set; }
        /// <summary>Receives one line per event (connections, pairings, results); null for silence.</summary>
        public Action<string> Log { get; set; }

        readonly string stateFile;
        readonly object gate = new object();
        readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        readonly List<Device> queue = new List<Device>();
        readonly List<Table> tables = new List<Table>();
        readonly List<Connection> connections = new List<Connection>();
        readonly ManualResetEvent stopping = new ManualResetEvent(false);
        State state;
        TcpListener listener;
        Thread acceptThread, tickThread;

        static readonly JsonSerializerOptions wireOptions = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions fileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public Server(int port, double countdownSeconds = 60, string stateFile = null)
        {
            Port = port;
            CountdownSeconds = countdownSeconds;
            this.stateFile = stateFile;
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            state = loadState();
            acceptThread = new Thread(acceptLoop) { IsBackground = true, Name = "GameServer accept" };
            acceptThread.Start();
            tickThread = new Thread(tickLoop) { IsBackground = true, Name = "GameServer tick" };
            tickThread.Start();
        }

        public void Stop()
        {
            if (listener == null)
                return;
            stopping.Set();
            listener.Stop();
            listener = null;
            Connection[] open;
            lock (gate)
                open = connections.ToArray();
            foreach (Connection connection in open)
                connection.Close();
            acceptThread.Join();
            tickThread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        // ---- connections ----

        class Connection
        {
            public TcpClient Client;
            public Stream Stream;
            public readonly object WriteLock = new object();
            public Device Device;

            public void Send(Dictionary<string, object> message)
            {
                byte[] line = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message, wireOptions) + "\n");
                lock (WriteLock)
                {
                    try
                    {
                        Stream.Write(line, 0, line.Length);
                        Stream.Flush();
                    }
                    catch (Exception)
                    {
                        Close();
                    }
                }
            }

            public void Close()
            {
                Client.Dispose();
            }
        }

        void acceptLoop()
        {
            while (!stopping.WaitOne(0))
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                Connection connection = new Connection { Client = client, Stream = client.GetStream() };
                lock (gate)
                    connections.Add(connection);
                new Thread(() => readLoop(connection)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        void readLoop(Connection connection)
        {
            try
            {
                using (StreamReader reader = new StreamReader(connection.Stream, new UTF8Encoding(false)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0)
                            continue;
                        try
                        {
                            using (JsonDocument document = JsonDocument.Parse(line))
                            {
                                lock (gate)
                                    handle(connection, document.RootElement);
                            }
                        }
                        catch (Exception exception) when (exception is JsonException || exception is KeyNotFoundException || exception is InvalidOperationException || exception is FormatException)
                        {
                            log("bad line (" + exception.Message + "): " + line);
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (gate)
            {
                connections.Remove(connection);
                Device device = connection.Device;
                if (device != null && device.Connection == connection)
                {
                    log(device.Id + " disconnected");
                    leaveAll(device);
                    devices.Remove(device.Id);
                }
            }
            connection.Close();
        }

        // ---- devices, queue and tables ----

        class Device
        {
            public string Id;
            public Connection Connection;
            public bool LoggedIn;
            public string Name = "", Country = "";
            public int WeaponId, HatId, WinRate, WinStreak;
            public long Stake;
            public byte? QueuedType;
            public Table Table;
            public int Score;
            public double Health = 1;
        }

        class Table
        {
            public byte Type;
            public Device First, Second;
            public DateTime Paired;
            public DateTime? Ends;

            public Device Opponent(Device device)
            {
                return device == First ? Second : First;
            }
        }

        void handle(Connection connection, JsonElement message)
        {
            string cmd = message.GetProperty("cmd").GetString();
            if (cmd == "callinitialize")
            {
                connection.Send(reply("doneconnect"));
                return;
            }

            Device device = bind(connection, message.GetProperty("device").GetString());
            switch (cmd)
            {
                case "calllogin":
                    device.LoggedIn = true;
                    device.Name = text(message, "name");
                    device.Country = text(message, "country");
                    device.WeaponId = message.GetProperty("weaponid").GetInt32();
                    device.HatId = message.GetProperty("hatid").GetInt32();
                    device.WinRate = message.GetProperty("winrate").GetInt32();
                    device.WinStreak = message.GetProperty("winstreak").GetInt32();
                    record(device).name = device.Name;
                    record(device).country = device.Country;
                    saveState();
                    log(device.Id + " logged in as " + device.Name);
                    connection.Send(reply("donelogin"));
                    sendRanking(device);
                    break;
                case "calllogout":
                    leaveAll(device);
                    device.LoggedIn = false;
                    log(device.Id + " logged out");
                    break;
                case "changename":
                    device.Name = text(message, "name");
                    record(device).name = device.Name;
                    saveState();
                    break;
                case "calljoinmatch":
                    leaveAll(device);
                    device.QueuedType = message.GetProperty("type").GetByte();
                    device.WinRate = message.GetProperty("winrate").GetInt32();
                    device.WinStreak = message.GetProperty("winstreak").GetInt32();
                    device.Stake = message.GetProperty("coins").GetInt64();
                    device.WeaponId = message.GetProperty("weaponid").GetInt32();
                    device.HatId = message.GetProperty("hatid").GetInt32();
                    Device other = queue.FirstOrDefault(queued => queued.QueuedType == device.QueuedType);
                    if (other == null)
                        queue.Add(device);
                    else
                        pair(other, device);
                    break;
                case "callleavematch":
                    if (queue.Remove(device))
                        device.QueuedType = null;
                    break;
                case "callputscore":
                    if (device.Table == null)
                        break;
                    device.Score = message.GetProperty("score").GetInt32();
                    device.Table.Opponent(device).Connection.Send(reply("donegetscore",
                        "score", device.Score, "scoreid", message.GetProperty("scoreid").GetByte()));
                    break;
                case "callusingitem":
                    if (device.Table == null)
                        break;
                    device.Health = message.GetProperty("health").GetDouble();
                    device.Table.Opponent(device).Connection.Send(reply("doneusingitemsupportenemy",
                        "item", message.GetProperty("item").GetByte(), "health", device.Health));
                    checkDeath(device);
                    break;
                case "callbehit":
                    if (device.Table == null)
                        break;
                    device.Health = message.GetProperty("health").GetDouble();
                    device.Table.Opponent(device).Connection.Send(reply("donebehit",
                        "health", device.Health, "damageid", message.GetProperty("damageid").GetByte()));
                    checkDeath(device);
                    break;
                case "callchat":
                    if (device.Table == null)
                        break;
                    device.Table.Opponent(device).Connection.Send(reply("donechat", "text", text(message, "text")));
                    break;
                default:
                    log("unknown cmd " + cmd);
                    break;
            }
        }

        /// <summary>The device's entry, bound to this connection (a newer connection takes it over).</summary>
        Device bind(Connection connection, string id)
        {
            if (!devices.TryGetValue(id, out Device device))
            {
                device = new Device { Id = id };
                devices[id] = device;
            }
            if (device.Connection != connection)
            {
                if (device.Connection != null)
                    leaveAll(device);
                device.Connection = connection;
                connection.Device = device;
            }
            return device;
        }

        /// <summary>Leaves the queue and abandons a table (the opponent gets doneunavailable).</summary>
        void leaveAll(Device device)
        {
            queue.Remove(device);
            device.QueuedType = null;
            Table table = device.Table;
            if (table == null)
                return;
            tables.Remove(table);
            Device opponent = table.Opponent(device);
            device.Table = null;
            opponent.Table = null;
            log(device.Id + " left the table; " + opponent.Id + " gets doneunavailable");
            opponent.Connection.Send(reply("doneunavailable"));
        }

        void pair(Device first, Device second)
        {
            queue.Remove(first);
            Table table = new Table { Type = (byte)second.QueuedType, First = first, Second = second, Paired = DateTime.UtcNow };
            if (table.Type == CountdownMatchType)
                table.Ends = table.Paired.AddSeconds(CountdownSeconds + LeadInSeconds);
            first.QueuedType = second.QueuedType = null;
            foreach (Device device in new[] { first, second })
            {
                device.Table = table;
                device.Score = 0;
                device.Health = 1;
            }
            tables.Add(table);
            log("paired " + first.Id + " and " + second.Id + " in match type " + table.Type);
            foreach (Device device in new[] { first, second })
            {
                Device opponent = table.Opponent(device);
                device.Connection.Send(reply("doneseachmatch", "country", opponent.Country, "name", opponent.Name,
                    "weaponid", opponent.WeaponId, "hatid", opponent.HatId, "winrate", opponent.WinRate,
                    "winstreak", opponent.WinStreak, "lag", (DateTime.UtcNow - table.Paired).TotalMilliseconds));
            }
        }

        void checkDeath(Device device)
        {
            if (device.Table != null && device.Table.Type != CountdownMatchType && device.Health <= 0)
                finish(device.Table, device);
        }

        /// <summary>Ends a table: the loser is given (survival death) or follows from the scores.</summary>
        void finish(Table table, Device loser)
        {
            tables.Remove(table);
            table.First.Table = table.Second.Table = null;
            if (loser == null && table.First.Score != table.Second.Score)
                loser = table.First.Score < table.Second.Score ? table.First : table.Second;
            if (loser == null)
            {
                log("draw " + table.First.Id + " " + table.First.Score + " : " + table.Second.Score + " " + table.Second.Id);
                table.First.Connection.Send(reply("donedraw", "score1", table.First.Score, "score2", table.Second.Score));
                table.Second.Connection.Send(reply("donedraw", "score1", table.Second.Score, "score2", table.First.Score));
            }
            else
            {
                Device winner = table.Opponent(loser);
                record(winner).score += winner.Stake;
                saveState();
                log(winner.Id + " wins " + winner.Score + " : " + loser.Score + " against " + loser.Id);
                Dictionary<string, object> result = reply("donewinlose", "winner", winner.Id, "score1", winner.Score, "score2", loser.Score);
                winner.Connection.Send(result);
                loser.Connection.Send(result);
            }
            sendRankingToAll();
        }

        void tickLoop()
        {
            DateTime nextRanking = DateTime.UtcNow.AddSeconds(RankingIntervalSeconds);
            while (!stopping.WaitOne(200))
            {
                lock (gate)
                {
                    DateTime now = DateTime.UtcNow;
                    foreach (Table table in tables.Where(table => table.Ends <= now).ToArray())
                        finish(table, null);
                    rollDay();
                    if (now >= nextRanking)
                    {
                        nextRanking = now.AddSeconds(RankingIntervalSeconds);
                        sendRankingToAll();
                    }
                }
            }
        }

        // ---- ranking and state ----

        public class Row
        {
            public int i;
            public string name;
            public long score;
            public string countrycode;
        }

        public class Record
        {
            public string name = "";
            public string country = "";
            public long score;
        }

        public class State
        {
            public string date = "";
            public Dictionary<string, Record> players = new Dictionary<string, Record>();
            public List<Row> yesterday = new List<Row>();
        }

        Record record(Device device)
        {
            if (!state.players.TryGetValue(device.Id, out Record entry))
            {
                entry = new Record { name = device.Name, country = device.Country };
                state.players[device.Id] = entry;
            }
            return entry;
        }

        List<KeyValuePair<string, Record>> ranked()
        {
            return state.players.OrderByDescending(player => player.Value.score).ToList();
        }

        void sendRankingToAll()
        {
            foreach (Device device in devices.Values.Where(device => device.LoggedIn).ToArray())
                sendRanking(device);
        }

        void sendRanking(Device device)
        {
            List<KeyValuePair<string, Record>> all = ranked();
            List<Row> top = all.Take(TopCount)
                .Select((player, index) => new Row { i = index, name = player.Value.name, score = player.Value.score, countrycode = player.Value.country })
                .ToList();
            int countdown = 0, survival = 0;
            foreach (Device other in devices.Values)
            {
                byte? type = other.Table != null ? other.Table.Type : other.QueuedType;
                if (type == CountdownMatchType)
                    countdown++;
                else if (type != null)
                    survival++;
            }
            device.Connection.Send(reply("doneranking", "top", top, "yourindex", all.FindIndex(player => player.Key == device.Id),
                "yesterday", state.yesterday, "countdown", countdown, "survival", survival));
        }

        /// <summary>On a new date, yesterday's list becomes the top list as it stands.</summary>
        void rollDay()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (state.date == today)
                return;
            if (state.date.Length > 0)
            {
                state.yesterday = ranked().Take(TopCount)
                    .Select((player, index) => new Row { i = index, name = player.Value.name, score = player.Value.score, countrycode = player.Value.country })
                    .ToList();
            }
            state.date = today;
            saveState();
        }

        State loadState()
        {
            State loaded = null;
            if (stateFile != null && File.Exists(stateFile))
                loaded = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), fileOptions);
            state = loaded ?? new State();
            state.players ??= new Dictionary<string, Record>();
            state.yesterday ??= new List<Row>();
            state.date ??= "";
            rollDay();
            saveState();
            return state;
        }

        void saveState()
        {
            if (stateFile == null)
                return;
            string temporary = stateFile + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(state, fileOptions));
            File.Move(temporary, stateFile, true);
        }

        // ---- helpers ----

        static Dictionary<string, object> reply(string cmd, params object[] fields)
        {
            Dictionary<string, object> message = new Dictionary<string, object> { ["cmd"] = cmd };
            for (int index = 0; index + 1 < fields.Length; index += 2)
                message[(string)fields[index]] = fields[index + 1];
            return message;
        }

        static string text(JsonElement message, string field)
        {
            return message.TryGetProperty(field, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";
        }

        void log(string line)
        {
            Log?.Invoke(line);
        }
    }
}
