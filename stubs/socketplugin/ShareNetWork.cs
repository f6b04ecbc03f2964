// Stands in for the game's socket client plugin: one TCP connection to the game server, one JSON
// object per line both ways (the fields are described at the top of the game server stand-in).
// Calls are written under a lock; a reader thread hands each reply to its listeners on that thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace socketplugin
{
    public static class ShareNetWork
    {
        public static readonly Session session = new Session();
        public static readonly Center center = new Center();

        // Filled by each ranking message before doneranking is called.
        public static List<Ranking> liranking = new List<Ranking>();
        public static int yourindexranking = -1;
        public static Ranking[] historyranking = new Ranking[0];
        public static int timesmodenumberonline;
        public static int survalmodenumberonline;

        static readonly object connectionLock = new object();
        static TcpClient client;
        static Stream stream;
        static string lastHost;
        static int lastPort;

        /// <summary>
        /// Opens the connection (closing an earlier one) and starts the reader thread. False when
        /// the server can't be reached.
        /// </summary>
        public static bool connect(string host, int port)
        {
            close();
            lastHost = host;
            lastPort = port;
            TcpClient newClient = new TcpClient();
            try
            {
                if (!newClient.ConnectAsync(host, port).Wait(5000))
                {
                    newClient.Dispose();
                    return false;
                }
            }
            catch (Exception)
            {
                newClient.Dispose();
                return false;
            }
            newClient.NoDelay = true;
            Stream newStream = newClient.GetStream();
            lock (connectionLock)
            {
                client = newClient;
                stream = newStream;
            }
            Thread reader = new Thread(() => read(newStream)) { IsBackground = true, Name = "socketplugin reader" };
            reader.Start();
            return true;
        }

        /// <summary>Closes the connection; the server sees a disconnect.</summary>
        public static void close()
        {
            lock (connectionLock)
            {
                client?.Dispose();
                client = null;
                stream = null;
            }
        }

        /// <summary>
        /// An initialize made while the connection is lost opens it again to the last address, as
        /// a fresh connect does.
        /// </summary>
        internal static void reconnectIfLost()
        {
            bool lost;
            lock (connectionLock)
                lost = stream == null;
            if (lost && lastHost != null)
                connect(lastHost, lastPort);
        }

        /// <summary>Writes one JSON line; dropped when not connected.</summary>
        internal static void send(Dictionary<string, object> message)
        {
            byte[] line = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message) + "\n");
            lock (connectionLock)
            {
                if (stream == null)
                    return;
                try
                {
                    stream.Write(line, 0, line.Length);
                    stream.Flush();
                }
                catch (Exception)
                {
                    close();
                }
            }
        }

        static void read(Stream source)
        {
            try
            {
                using (StreamReader reader = new StreamReader(source, new UTF8Encoding(false)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                            continue;
                        using (JsonDocument document = JsonDocument.Parse(line))
                        {
                            dispatch(document.RootElement);
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            // The connection is gone: later calls are dropped until a new connect.
            lock (connectionLock)
            {
                if (stream == source)
                    close();
            }
        }

        static void dispatch(JsonElement message)
        {
            Messenger messenger = session.itsMessenger;
            try
            {
                switch (message.GetProperty("cmd").GetString())
                {
                    case "doneconnect":
                        center.connectListener?.doneconnect();
                        break;
                    case "donelogin":
                        center.loginListener?.donelogin();
                        break;
                    case "doneseachmatch":
                        center.searchListener?.doneseachmatch(text(message, "country"), text(message, "name"),
                            message.GetProperty("weaponid").GetInt32(), message.GetProperty("hatid").GetInt32(),
                            message.GetProperty("winrate").GetInt32(), message.GetProperty("winstreak").GetInt32(),
                            message.GetProperty("lag").GetDouble());
                        break;
                    case "doneranking":
                        liranking = rankings(message.GetProperty("top"));
                        yourindexranking = message.GetProperty("yourindex").GetInt32();
                        historyranking = rankings(message.GetProperty("yesterday")).ToArray();
                        timesmodenumberonline = message.GetProperty("countdown").GetInt32();
                        survalmodenumberonline = message.GetProperty("survival").GetInt32();
                        messenger.rankListener.each(listener => listener.doneranking());
                        break;
                    case "donerewardedrank":
                        messenger.rewardedRankListener.each(listener => listener.donerewardedrank(message.GetProperty("id").GetByte()));
                        break;
                    case "donegetscore":
                        messenger.scoreListener.each(listener => listener.donegetscore(message.GetProperty("score").GetInt32(), message.GetProperty("scoreid").GetByte()));
                        break;
                    case "doneusingitemsupportenemy":
                        messenger.usingitemEnemyListener.each(listener => listener.doneusingitemsupportenemy(message.GetProperty("item").GetByte(), message.GetProperty("health").GetDouble()));
                        break;
                    case "donebehit":
                        messenger.behitListener.each(listener => listener.donebehit(message.GetProperty("health").GetDouble(), message.GetProperty("damageid").GetByte()));
                        break;
                    case "donewinlose":
                        messenger.gameoverListener.each(listener => listener.donewinlose(text(message, "winner"), message.GetProperty("score1").GetInt32(), message.GetProperty("score2").GetInt32()));
                        break;
                    case "donedraw":
                        messenger.gameoverListener.each(listener => listener.donedraw(message.GetProperty("score1").GetInt32(), message.GetProperty("score2").GetInt32()));
                        break;
                    case "doneunavailable":
                        messenger.unavailableListener.each(listener => listener.doneunavailable());
                        break;
                    case "donechat":
                        messenger.chatListener.each(listener => listener.donechat(text(message, "text")));
                        break;
                }
            }
            catch (Exception exception)
            {
                // A faulty message or listener must not end the connection.
                Console.Error.WriteLine("socketplugin: " + exception);
            }
        }

        static string text(JsonElement message, string field)
        {
            return message.TryGetProperty(field, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : "";
        }

        static List<Ranking> rankings(JsonElement list)
        {
            List<Ranking> result = new List<Ranking>();
            foreach (JsonElement row in list.EnumerateArray())
            {
                result.Add(new Ranking
                {
                    i = row.GetProperty("i").GetInt32(),
                    name = text(row, "name"),
                    score = row.GetProperty("score").GetInt64(),
                    countrycode = text(row, "countrycode")
                });
            }
            return result;
        }
    }

    public class Session
    {
        public readonly Messenger itsMessenger = new Messenger();
    }

    /// <summary>
    /// Holds the listeners for the messages the server sends on its own. A set call adds its
    /// listener to that kind's listeners, and each message goes to all of them.
    /// </summary>
    public class Messenger
    {
        internal readonly Listeners<getscoreListener> scoreListener = new Listeners<getscoreListener>();
        internal readonly Listeners<usingitemsupportenemyListener> usingitemEnemyListener = new Listeners<usingitemsupportenemyListener>();
        internal readonly Listeners<behitListener> behitListener = new Listeners<behitListener>();
        internal readonly Listeners<gameoverListener> gameoverListener = new Listeners<gameoverListener>();
        internal readonly Listeners<chatListener> chatListener = new Listeners<chatListener>();
        internal readonly Listeners<unavailabletableListener> unavailableListener = new Listeners<unavailabletableListener>();
        internal readonly Listeners<rankingListener> rankListener = new Listeners<rankingListener>();
        internal readonly Listeners<rewardedrankListener> rewardedRankListener = new Listeners<rewardedrankListener>();

        public void setScoreListener(getscoreListener listener) { scoreListener.add(listener); }
        public void setUsingitemEnemyListener(usingitemsupportenemyListener listener) { usingitemEnemyListener.add(listener); }
        public void setbehitListener(behitListener listener) { behitListener.add(listener); }
        public void setGameoverListener(gameoverListener listener) { gameoverListener.add(listener); }
        public void setChatListener(chatListener listener) { chatListener.add(listener); }
        public void setUnvaliableListener(unavailabletableListener listener) { unavailableListener.add(listener); }
        public void setRankListener(rankingListener listener) { rankListener.add(listener); }
        public void setRewardedRankListener(rewardedrankListener listener) { rewardedRankListener.add(listener); }
    }

    /// <summary>The listeners of one kind, each added once; read by the reader thread.</summary>
    internal class Listeners<T> where T : class
    {
        volatile T[] all = new T[0];

        public void add(T listener)
        {
            lock (this)
                if (Array.IndexOf(all, listener) < 0)
                    all = [.. all, listener];
        }

        public void each(Action<T> call)
        {
            foreach (T listener in all)
                call(listener);
        }
    }

    /// <summary>The calls to the server; the connect, login and search replies go to the listener passed with the call.</summary>
    public class Center
    {
        internal volatile connectListener connectListener;
        internal volatile loginListenner loginListener;
        internal volatile seachmatchListener searchListener;

        public void callinitialize(connectListener listener)
        {
            connectListener = listener;
            ShareNetWork.reconnectIfLost();
            send("callinitialize");
        }

        public void calllogin(loginListenner listener, string device, string name, int weaponID, int hatID, int winRate, int winStreak, string countryCode)
        {
            loginListener = listener;
            send("calllogin", "device", device, "name", name, "weaponid", weaponID, "hatid", hatID,
                "winrate", winRate, "winstreak", winStreak, "country", countryCode);
        }

        public void calllogout(string device)
        {
            send("calllogout", "device", device);
        }

        public void calljoinmatch(seachmatchListener listener, string device, byte matchType, int winrate, int winstreak, long coins, int weaponid, int hatid)
        {
            searchListener = listener;
            send("calljoinmatch", "device", device, "type", matchType, "winrate", winrate, "winstreak", winstreak,
                "coins", coins, "weaponid", weaponid, "hatid", hatid);
        }

        public void callleavematch(string device, byte matchType)
        {
            send("callleavematch", "device", device, "type", matchType);
        }

        public void changename(string name, string device)
        {
            send("changename", "device", device, "name", name);
        }

        public void callputscore(string device, int score, byte scoreID)
        {
            send("callputscore", "device", device, "score", score, "scoreid", scoreID);
        }

        public void callusingitem(string device, byte item, double health)
        {
            send("callusingitem", "device", device, "item", item, "health", health);
        }

        public void callbehit(string device, byte damageID, double health)
        {
            send("callbehit", "device", device, "damageid", damageID, "health", health);
        }

        public void callchat(string device, string text)
        {
            send("callchat", "device", device, "text", text);
        }

        /// <summary>Sends {"cmd": cmd, name1: value1, ...}.</summary>
        static void send(string cmd, params object[] fields)
        {
            Dictionary<string, object> message = new Dictionary<string, object> { ["cmd"] = cmd };
            for (int index = 0; index + 1 < fields.Length; index += 2)
                message[(string)fields[index]] = fields[index + 1];
            ShareNetWork.send(message);
        }
    }
}
