// Stand-in for the Steam client (Steamworks.NET's SteamAPI, SteamUser, SteamFriends, SteamMatchmaking, SteamNetworking)
// and the SteamManager helper, for instances of the game on this machine. Each process is one user: env STEAM_ID and
// STEAM_NAME (defaults from the process id). Shared registry folder: env STEAM_REGISTRY (default <temp>/steam-standin),
// holding users/<id>.txt (name, UDP port, pid) and lobbies/<id>.json. P2P packets are UDP datagrams on 127.0.0.1:
// 8-byte little-endian sender id, then the payload. Callbacks are delivered by SteamAPI.RunCallbacks, once a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;

public static class SteamManager
{
    public static bool Initialized => Steamworks.SteamAPI.Init();
}

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static event Action OnShutdown;
        static readonly Queue<Action> queue = new Queue<Action>();
        static bool ready, failed, hooked;
        internal static ulong me;
        internal static string name, dir;
        internal static Socket sock;
        internal static ConcurrentQueue<(ulong, byte[])> incoming;

        public static bool Init()
        {
            if (ready) return true;
            if (failed) return false;
            try
            {
                me = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out ulong id) ? id : 76561198000000000UL + (ulong)Environment.ProcessId;
                name = Environment.GetEnvironmentVariable("STEAM_NAME") ?? "Player" + Environment.ProcessId;
                dir = Environment.GetEnvironmentVariable("STEAM_REGISTRY") ?? Path.Combine(Path.GetTempPath(), "steam-standin");
                Directory.CreateDirectory(Path.Combine(dir, "users"));
                Directory.CreateDirectory(Path.Combine(dir, "lobbies"));
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ReceiveBufferSize = 1 << 22 };
                sock.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                File.WriteAllText(Reg.UserPath(me), name + "\n" + ((IPEndPoint)sock.LocalEndPoint).Port + "\n" + Environment.ProcessId);
                var q = incoming = new ConcurrentQueue<(ulong, byte[])>();
                var s = sock;
                new Thread(() => Receive(s, q)) { IsBackground = true }.Start();
                if (!hooked) { hooked = true; AppDomain.CurrentDomain.ProcessExit += (a, b) => Shutdown(); }
                return ready = true;
            }
            catch (Exception e) { UnityEngine.Debug.Log("Steam stand-in failed to start: " + e.Message); failed = true; return false; }
        }

        // Leaves the lobbies, frees the user and socket and forgets every callback and packet (a fresh start for tests).
        public static void Shutdown()
        {
            if (ready)
            {
                foreach (ulong l in Reg.joined.Keys.ToList()) SteamMatchmaking.LeaveLobby((CSteamID)l);
                try { File.Delete(Reg.UserPath(me)); } catch (IOException) { }
                sock.Close();
            }
            ready = failed = false;
            queue.Clear();
            Reg.Clear();
            SteamNetworking.Clear();
            OnShutdown?.Invoke();
        }

        public static void RunCallbacks()
        {
            if (!ready) return;
            Reg.cache.Clear();
            Reg.users.Clear();
            SteamNetworking.Poll();
            foreach (var kv in Reg.joined.ToList())
            {
                var l = Reg.Load(kv.Key);
                if (l == null) continue;
                foreach (ulong m in l.members.Except(kv.Value)) Callback<LobbyChatUpdate_t>.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = kv.Key, m_ulSteamIDUserChanged = m, m_ulSteamIDMakingChange = m, m_rgfChatMemberStateChange = 1 });
                foreach (ulong m in kv.Value.Except(l.members)) Callback<LobbyChatUpdate_t>.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = kv.Key, m_ulSteamIDUserChanged = m, m_ulSteamIDMakingChange = m, m_rgfChatMemberStateChange = 2 });
                Reg.joined[kv.Key] = l.members.ToList();
            }
            for (int n = queue.Count; n > 0 && queue.Count > 0; n--) queue.Dequeue()();
            SteamNetworking.requested.Clear();
        }

        internal static void Enqueue(Action a) => queue.Enqueue(a);

        static void Receive(Socket s, ConcurrentQueue<(ulong, byte[])> q)
        {
            var buf = new byte[65536];
            EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                try
                {
                    int n = s.ReceiveFrom(buf, ref ep);
                    if (n >= 8) q.Enqueue((BitConverter.ToUInt64(buf, 0), buf.AsSpan(8, n - 8).ToArray()));
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset) { }
                catch (Exception) { return; }
            }
        }
    }

    // The shared registry: lobby files edited under a lock file, read at most once a frame.
    static class Reg
    {
        public class Lobby
        {
            public ulong id, owner;
            public int limit, type;
            public List<ulong> members = new List<ulong>();
            public Dictionary<string, string> data = new Dictionary<string, string>();
            public Dictionary<ulong, Dictionary<string, string>> mdata = new Dictionary<ulong, Dictionary<string, string>>();
        }
        public static readonly Dictionary<ulong, Lobby> cache = new Dictionary<ulong, Lobby>();
        public static readonly Dictionary<ulong, string[]> users = new Dictionary<ulong, string[]>();
        public static readonly Dictionary<ulong, List<ulong>> joined = new Dictionary<ulong, List<ulong>>();
        public static List<ulong> listed = new List<ulong>();

        public static void Clear() { cache.Clear(); users.Clear(); joined.Clear(); listed.Clear(); }
        public static string UserPath(ulong id) => Path.Combine(SteamAPI.dir, "users", id + ".txt");
        static string LobbyPath(ulong id) => Path.Combine(SteamAPI.dir, "lobbies", id + ".json");

        public static string[] User(ulong id)
        {
            if (users.TryGetValue(id, out var u)) return u;
            try { u = File.ReadAllLines(UserPath(id)); } catch (IOException) { u = null; }
            return users[id] = u;
        }

        public static bool Alive(ulong id)
        {
            var u = User(id);
            if (u == null || u.Length < 3 || !int.TryParse(u[2], out int pid)) return false;
            try { using var p = Process.GetProcessById(pid); return !p.HasExited; } catch (Exception) { return false; }
        }

        static Lobby Read(ulong id)
        {
            try { return JsonConvert.DeserializeObject<Lobby>(File.ReadAllText(LobbyPath(id))); } catch (Exception) { return null; }
        }

        public static Lobby Load(ulong id)
        {
            if (id == 0 || !SteamAPI.Init()) return null;
            if (!cache.TryGetValue(id, out var l)) cache[id] = l = Read(id);
            return l;
        }

        public static IEnumerable<ulong> All() => Directory.GetFiles(Path.Combine(SteamAPI.dir, "lobbies"), "*.json")
            .Select(f => ulong.TryParse(Path.GetFileNameWithoutExtension(f), out ulong v) ? v : 0).Where(v => v != 0).OrderBy(v => v);

        static FileStream Lock()
        {
            while (true)
            {
                try { return new FileStream(Path.Combine(SteamAPI.dir, "lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) { Thread.Sleep(1); }
            }
        }

        // Runs f on the lobby's current state under the lock and writes it back when f returns true; a lobby left empty is removed.
        public static bool Edit(ulong id, Func<Lobby, bool> f, Lobby create = null)
        {
            if (!SteamAPI.Init()) return false;
            using (Lock())
            {
                var l = create ?? Read(id);
                if (l == null || !f(l)) { cache[id] = l; return false; }
                string path = LobbyPath(id);
                if (l.members.Count == 0) { File.Delete(path); cache[id] = null; return true; }
                File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(l));
                File.Move(path + ".tmp", path, true);
                cache[id] = l;
                return true;
            }
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { SteamAPI.Init(); return (CSteamID)SteamAPI.me; }
        /// <summary>
        /// Voice is never recorded in this stub: every voice call reports no data and writes
        /// nothing, unlike Steam, which captures microphone audio.
        /// </summary>
        public static void StartVoiceRecording() { }
        public static void StopVoiceRecording() { }
        public static EVoiceResult GetAvailableVoice(out uint pcbCompressed) { pcbCompressed = 0; return EVoiceResult.k_EVoiceResultNoData; }
        public static EVoiceResult GetVoice(bool bWantCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten) { nBytesWritten = 0; return EVoiceResult.k_EVoiceResultNoData; }
        public static EVoiceResult DecompressVoice(byte[] pCompressed, uint cbCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten, uint nDesiredSampleRate) { nBytesWritten = 0; return EVoiceResult.k_EVoiceResultNoData; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { SteamAPI.Init(); return SteamAPI.name; }
        public static string GetFriendPersonaName(CSteamID id)
        {
            if (!SteamAPI.Init()) return "";
            if (id.m_SteamID == SteamAPI.me) return SteamAPI.name;
            var u = Reg.User(id.m_SteamID);
            return u != null && u.Length > 0 ? u[0] : "[unknown]";
        }
    }

    public static class SteamMatchmaking
    {
        static ulong Me => SteamAPI.me;

        /// <summary>
        /// Returns nothing here, where Steam returns a SteamAPICall_t handle.
        /// </summary>
        public static void CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            if (!SteamAPI.Init()) return;
            ulong id;
            do id = 0x0186000000000000UL | (uint)Random.Shared.Next(1, int.MaxValue); while (Reg.Load(id) != null);
            var l = new Reg.Lobby { id = id, owner = Me, limit = cMaxMembers, type = (int)eLobbyType, members = { Me } };
            Reg.Edit(id, _ => true, l);
            Reg.joined[id] = l.members.ToList();
            Callback<LobbyCreated_t>.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
            Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
        }

        public static void JoinLobby(CSteamID steamIDLobby)
        {
            ulong id = steamIDLobby.m_SteamID;
            var resp = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            List<ulong> members = null;
            Reg.Edit(id, l =>
            {
                members = l.members;
                resp = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
                if (l.members.Contains(Me)) return false;
                if (l.members.Count >= l.limit) { resp = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull; return false; }
                l.members.Add(Me);
                return true;
            });
            if (resp == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) Reg.joined[id] = members.ToList();
            Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = id, m_EChatRoomEnterResponse = (uint)resp });
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Reg.joined.Remove(steamIDLobby.m_SteamID);
            Reg.Edit(steamIDLobby.m_SteamID, l =>
            {
                if (!l.members.Remove(Me)) return false;
                l.mdata.Remove(Me);
                if (l.owner == Me && l.members.Count > 0) l.owner = l.members[0];
                return true;
            });
        }

        /// <summary>
        /// The distance filter is ignored here; Steam narrows the list by region.
        /// </summary>
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        public static void RequestLobbyList()
        {
            if (!SteamAPI.Init()) return;
            Reg.listed = Reg.All().Where(id => Reg.Load(id) is Reg.Lobby l && l.type == (int)ELobbyType.k_ELobbyTypePublic && Reg.Alive(l.owner)).ToList();
            Callback<LobbyMatchList_t>.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)Reg.listed.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby) => iLobby >= 0 && iLobby < Reg.listed.Count ? (CSteamID)Reg.listed[iLobby] : CSteamID.Nil;

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) =>
            Reg.Load(steamIDLobby.m_SteamID) is Reg.Lobby l && l.data.TryGetValue(pchKey, out var v) ? v : "";

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) =>
            Reg.Edit(steamIDLobby.m_SteamID, l => { if (l.owner != Me) return false; l.data[pchKey] = pchValue; return true; });

        public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey) =>
            Reg.Load(steamIDLobby.m_SteamID) is Reg.Lobby l && l.mdata.TryGetValue(steamIDUser.m_SteamID, out var d) && d.TryGetValue(pchKey, out var v) ? v : "";

        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue) =>
            Reg.Edit(steamIDLobby.m_SteamID, l =>
            {
                if (!l.members.Contains(Me)) return false;
                if (!l.mdata.TryGetValue(Me, out var d)) l.mdata[Me] = d = new Dictionary<string, string>();
                d[pchKey] = pchValue;
                return true;
            });

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) =>
            Reg.Load(steamIDLobby.m_SteamID) is Reg.Lobby l && l.members.Contains(Me) ? l.members.Count : 0;

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) =>
            Reg.Load(steamIDLobby.m_SteamID) is Reg.Lobby l && iMember >= 0 && iMember < l.members.Count ? (CSteamID)l.members[iMember] : CSteamID.Nil;

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby) => Reg.Load(steamIDLobby.m_SteamID)?.limit ?? 0;

        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers) =>
            Reg.Edit(steamIDLobby.m_SteamID, l => { if (l.owner != Me) return false; l.limit = cMaxMembers; return true; });

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) => (CSteamID)(Reg.Load(steamIDLobby.m_SteamID)?.owner ?? 0);

        public static bool SetLobbyOwner(CSteamID steamIDLobby, CSteamID steamIDNewOwner) =>
            Reg.Edit(steamIDLobby.m_SteamID, l => { if (l.owner != Me || !l.members.Contains(steamIDNewOwner.m_SteamID)) return false; l.owner = steamIDNewOwner.m_SteamID; return true; });

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType) =>
            Reg.Edit(steamIDLobby.m_SteamID, l => { if (l.owner != Me) return false; l.type = (int)eLobbyType; return true; });
    }

    public static class SteamNetworking
    {
        static readonly Queue<(ulong, byte[])> inbox = new Queue<(ulong, byte[])>();
        static readonly List<(ulong, byte[])> pending = new List<(ulong, byte[])>();
        static readonly HashSet<ulong> accepted = new HashSet<ulong>();
        internal static readonly HashSet<ulong> requested = new HashSet<ulong>();

        internal static void Clear() { inbox.Clear(); pending.Clear(); accepted.Clear(); requested.Clear(); }

        // Packets from a user whose session is not accepted wait, and ask for it with P2PSessionRequest_t (once a frame).
        internal static void Poll()
        {
            var q = SteamAPI.incoming;
            while (q != null && q.TryDequeue(out var p))
            {
                if (p.Item1 == SteamAPI.me || accepted.Contains(p.Item1)) { inbox.Enqueue(p); continue; }
                pending.Add(p);
                if (requested.Add(p.Item1)) Callback<P2PSessionRequest_t>.Post(new P2PSessionRequest_t { m_steamIDRemote = (CSteamID)p.Item1 });
            }
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            ulong id = steamIDRemote.m_SteamID;
            if (!accepted.Add(id)) return true;
            foreach (var p in pending.Where(p => p.Item1 == id).ToList()) { inbox.Enqueue(p); pending.Remove(p); }
            return true;
        }

        /// <summary>
        /// The send type and channel are ignored here. Every packet goes as one UDP datagram with
        /// no retry or ordering, unlike Steam's reliable send types.
        /// </summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            if (!SteamAPI.Init()) return false;
            ulong to = steamIDRemote.m_SteamID;
            var msg = new byte[8 + cubData];
            BitConverter.GetBytes(SteamAPI.me).CopyTo(msg, 0);
            Array.Copy(pubData, 0, msg, 8, cubData);
            if (to == SteamAPI.me) { SteamAPI.incoming.Enqueue((to, msg[8..])); return true; }
            var u = Reg.User(to);
            if (u == null || u.Length < 2 || !int.TryParse(u[1], out int port)) return false;
            accepted.Add(to);
            try { return SteamAPI.sock.SendTo(msg, new IPEndPoint(IPAddress.Loopback, port)) == msg.Length; }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// The channel is ignored here, so packets of every channel share one queue, unlike Steam,
        /// which keeps channels apart.
        /// </summary>
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            Poll();
            pcubMsgSize = inbox.Count > 0 ? (uint)inbox.Peek().Item2.Length : 0;
            return inbox.Count > 0;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            pcubMsgSize = 0; psteamIDRemote = CSteamID.Nil;
            if (inbox.Count == 0) return false;
            var (from, data) = inbox.Dequeue();
            pcubMsgSize = (uint)Math.Min(cubDest, data.Length);
            Array.Copy(data, pubDest, pcubMsgSize);
            psteamIDRemote = (CSteamID)from;
            return true;
        }
    }
}
