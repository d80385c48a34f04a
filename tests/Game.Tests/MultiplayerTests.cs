/*
 * Plays multiplayer against this process from a second, simulated instance. Peer is the other
 * instance: it publishes a user file under Reg.UserPath giving its name, UDP port and process id,
 * exchanges loopback UDP datagrams, and edits lobby records through Reg.Edit as its Steam client
 * would. Every datagram is the sender's 8-byte id followed by a packet of a type byte and a
 * payload, which the static helpers build. Each test starts from a fresh menu scene in the
 * constructor, and Dispose takes the peer out of its lobby and deletes its file. World, Hosting
 * and Joined bring this instance into a world as host or as client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Multiplayer between two instances on this machine. The game runs here as one instance; the test plays
// the other one: a Steam user of its own in the stand-in's registry, sending and reading UDP packets.
public class MultiplayerTests : IDisposable
{
    // The other instance: its user file, its UDP socket and the lobby edits its Steam client would make.
    sealed class Peer : IDisposable
    {
        /// <summary>
        /// A fixed high part combined with a random positive low part, so each Peer of a run gets
        /// its own id.
        /// </summary>
        public readonly ulong id = 0x0110000100000000UL | (uint)System.Random.Shared.Next(1, int.MaxValue);
        public readonly string name;
        public ulong lobby;
        /// <summary>
        /// Bound to an ephemeral loopback port, which the user file publishes for this process to
        /// send to.
        /// </summary>
        readonly Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        /// <summary>
        /// Collects every packet ever read and is never cleared. Counts taken through Read
        /// therefore grow over the whole test (1, 2, 3 password packets).
        /// </summary>
        public readonly List<byte[]> got = new List<byte[]>();

        public Peer(string name)
        {
            this.name = name;
            SteamAPI.Init();
            sock.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            // The user file holds three lines: name, port and process id. Send reads the port line
            // of this process's own file.
            File.WriteAllText(Reg.UserPath(id), name + "\n" + ((IPEndPoint)sock.LocalEndPoint).Port + "\n" + Environment.ProcessId);
        }

        /// <summary>
        /// Writes a public lobby owned by the peer, with it as the only member and the player count
        /// "1". The lobby stores only a "0"/"1" password flag, not the password itself.
        /// </summary>
        public void Host(int seed, string password, int limit = 4)
        {
            lobby = 0x0186000100000000UL | (uint)System.Random.Shared.Next(1, int.MaxValue);
            var l = new Reg.Lobby { id = lobby, owner = id, limit = limit, type = (int)ELobbyType.k_ELobbyTypePublic, members = { id } };
            l.data["name"] = name + "'s lobby"; l.data["seed"] = seed + ""; l.data["players"] = "1"; l.data["password"] = password == "" ? "0" : "1";
            Reg.Edit(lobby, _ => true, l);
        }

        public void Edit(Action<Reg.Lobby> f) => Reg.Edit(lobby, l => { f(l); return true; });
        /// <summary>
        /// The lobby id is set first, so the Edit lands on the right lobby record.
        /// </summary>
        public void Join(ulong l) { lobby = l; Edit(x => x.members.Add(id)); }

        /// <summary>Sends a packet to this process's user and waits until its reading thread has it.</summary>
        public void Send(params byte[] payload)
        {
            // The count of received packets is taken before sending, so the wait below sees only
            // this packet's arrival.
            int port = int.Parse(File.ReadAllLines(Reg.UserPath(Me))[1]), n = SteamAPI.incoming.Count;
            sock.SendTo(BitConverter.GetBytes(id).Concat(payload).ToArray(), new IPEndPoint(IPAddress.Loopback, port));
            // Waits up to 5 s until this process has the datagram queued; the game still needs
            // frames to handle it.
            Assert.True(SpinWait.SpinUntil(() => SteamAPI.incoming.Count > n, 5000));
        }

        /// <summary>Reads what arrived (sender id stripped) into got; the packets of the given type.</summary>
        public List<byte[]> Read(sns.msgType type)
        {
            var buf = new byte[65536];
            // Drains every waiting datagram and drops the first 8 bytes, the sender id. A
            // 65536-byte buffer holds any UDP datagram.
            while (sock.Available > 0) { int n = sock.Receive(buf); got.Add(buf[8..n]); }
            return got.Where(p => p[0] == (byte)type).ToList();
        }

        public void Dispose()
        {
            // Leaves the lobby only if Host or Join set one; tests that set lobby back to 0 skip
            // this edit.
            if (lobby != 0) Edit(l => l.members.Remove(id));
            File.Delete(Reg.UserPath(id));
            sock.Close();
        }
    }

    static ulong Me => (ulong)SteamUser.GetSteamID();
    /// <summary>
    /// This process's lobby object, read through sns.s each time, so it stays valid across scene
    /// loads.
    /// </summary>
    static snl L => sns.s.lobby;
    readonly Peer peer;

    /// <summary>
    /// xUnit builds a new instance for every test, so each starts from a reset engine on SceneMenu
    /// with a new peer.
    /// </summary>
    public MultiplayerTests()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("SceneMenu");
        Frames(2);
        peer = new Peer("Other");
    }

    public void Dispose() => peer.Dispose();

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    static bool Until(Func<bool> done, int max = 300)
    {
        // Runs at most max frames and checks done once more at the end, so a success on the last
        // frame still counts.
        for (int i = 0; i < max && !done(); i++) Frames(1);
        return done();
    }

    /// <summary>
    /// Skips the type byte and turns each pair of bytes back into a char, the reverse of Text.
    /// </summary>
    static string Chars(byte[] p) => new string(p.Skip(1).Chunk(2).Select(c => BitConverter.ToChar(c)).ToArray());
    static byte[] Packet(sns.msgType t, params byte[][] parts) => new[] { (byte)t }.Concat(parts.SelectMany(x => x)).ToArray();
    static byte[] Text(string s) => s.SelectMany(BitConverter.GetBytes).ToArray();
    static byte[] Doubles(params double[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    static byte[] Floats(params float[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    static byte[] Ints(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    /// <summary>
    /// The layout is type byte, 8-byte peer id, one zero byte, the x/y/z doubles at offsets 10, 18
    /// and 26, three rotation floats, two ints and a float. The same offsets are used to read this
    /// instance's own position packets.
    /// </summary>
    byte[] PlayerPos(double x, double y, double z) => Packet(sns.msgType.playerPosUpd, Id, new byte[1], Doubles(x, y, z), Floats(0, 90, 0), Ints(int.MaxValue, int.MaxValue), Floats(0));
    byte[] Id => BitConverter.GetBytes(peer.id);
    /// <summary>
    /// Positions in packets are relative to the world's coord, so the tests add or subtract this
    /// offset.
    /// </summary>
    static Vector3 Coord => new Vector3((float)mainscript.M.mainWorld.coord.x, (float)mainscript.M.mainWorld.coord.y, (float)mainscript.M.mainWorld.coord.z);
    static void NoErrors() => Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));

    /// <summary>The game world of a seed entered from the menu, with the multiplayer object kept from there.</summary>
    static void World(int seed)
    {
        mainmenuscript.mainmenu.DFMS.seed = seed;
        mainmenuscript.mainmenu.PressedLoadScene("SceneNewRandom");
        Frames(3);
    }

    /// <summary>This instance hosts a lobby from its world.</summary>
    static void Hosting(int seed, string password = "")
    {
        World(seed);
        L.IF_LobbyName.text = "Desert run";
        L.IF_Password.text = password;
        L.PressedCreate();
        Frames(2);
    }

    /// <summary>This instance lists the other's lobby (no password) and joins it, loading its world.</summary>
    void Joined(int seed)
    {
        // The peer hosts without a password, so this instance joins straight away and waits up to
        // 300 frames for the multiplayer world.
        peer.Host(seed, "");
        L.ListLobbies();
        Frames(1);
        L.PressedSelectLobby(0);
        L.PressedJoin();
        Assert.True(Until(() => mainscript.M != null && mainscript.M.multi));
        Frames(2);
    }

    [Fact]
    public void HostCreatesALobbyCarryingNameSeedAndPasswordFlag()
    {
        Hosting(4242, "secret");
        CSteamID lobby = L.lobbyID;
        Assert.True(L.isServer);
        // The lobby carries the typed name, the seed as text and a "1" password flag.
        Assert.Equal("Desert run", SteamMatchmaking.GetLobbyData(lobby, "name"));
        Assert.Equal("4242", SteamMatchmaking.GetLobbyData(lobby, "seed"));
        Assert.Equal("1", SteamMatchmaking.GetLobbyData(lobby, "password"));
        Assert.Contains(ls.l.g(ls.w.xcreatedlobby) + ": Desert run", L.TChat.text);
        Assert.True(mainscript.M.multi);
        NoErrors();
    }

    [Fact]
    public void OtherInstanceListsJoinsWithThePasswordAndLoadsTheHostsSeed()
    {
        peer.Host(777, "pw");
        L.PressedLobby();
        Frames(1);
        GameObject entry = Assert.Single(L.GLobbies);
        // An entry reads the lobby name and the player count over the limit; the lock icon shows
        // because the password flag is set.
        Assert.Equal("Other's lobby 1/4", entry.GetComponentInChildren<Text>().text);
        Assert.True(entry.transform.Find("Lock").gameObject.activeSelf);

        entry.GetComponent<Button>().onClick.Invoke();
        L.PressedJoin();
        Assert.True(L.clickedJoinToPasswordLobby);
        L.IF_Password.text = "wrong";
        L.PressedPasswordOk();
        Assert.True(Until(() => peer.Read(sns.msgType.password).Count == 1));
        Assert.Equal("wrong", Chars(peer.got.Last()));
        // With no passwordOk reply for 260 frames, the join counts as refused.
        Frames(260);
        Assert.True(L.wrongpassword);
        Assert.False(L.isJoined);

        L.IF_Password.text = "pw";
        L.PressedPasswordOk();
        Assert.True(Until(() => peer.Read(sns.msgType.password).Count == 2));
        Assert.Equal("pw", Chars(peer.got.Last()));
        // Only the peer's passwordOk reply lets the join go ahead; it loads the host's seed 777.
        peer.Send((byte)sns.msgType.passwordOk);
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "SceneNewRandom"));
        Frames(1);
        Assert.True(L.isJoined);
        Assert.Equal(777, mainscript.M.seed);
        Assert.True(mainscript.M.multi);

        // leaving, then a wrong password for another password lobby is not taken as accepted
        L.PressedDisconnect();
        // The peer then leaves the old lobby record and hosts a new one with a different password.
        peer.Edit(l => l.members.Remove(peer.id));
        peer.Host(778, "pw2");
        L.ListLobbies();
        Frames(1);
        L.PressedSelectLobby(0);
        L.PressedJoin();
        L.IF_Password.text = "wrong";
        L.PressedPasswordOk();
        // The third password packet in total, because got keeps earlier packets.
        Assert.True(Until(() => peer.Read(sns.msgType.password).Count == 3));
        Frames(260);
        Assert.True(L.wrongpassword);
        Assert.False(L.isJoined);
        NoErrors();
    }

    [Fact]
    public void ChatLinesGoBothWaysWithNameAndTimeAndPingsFillTheMembersData()
    {
        Joined(5);
        L.IF_Chat.text = "hey";
        L.PressedSend();
        Frames(1);
        byte[] line = Assert.Single(peer.Read(sns.msgType.chat));
        Assert.Equal("hey", Chars(line));
        string me = SteamFriends.GetPersonaName();
        // The line coming back as chatfwd must carry this user's own name. Each received line gets
        // an [hh:mm:ss] time stamp, and the peer's own chat line is prefixed with its name, Other.
        peer.Send(Packet(sns.msgType.chatfwd, Text(me + ": hey")));
        peer.Send(Packet(sns.msgType.chat, Text("hello")));
        Frames(2);
        Assert.Matches(@"\n\[\d\d:\d\d:\d\d\] " + me + @": hey\n\[\d\d:\d\d:\d\d\] Other: hello$", L.TChat.text);

        Assert.True(Until(() => peer.Read(sns.msgType.ping).Count > 0, 300));
        peer.Send((byte)sns.msgType.pingback);
        // The ping member data reads "--" until a pingback answers this instance's ping, and then
        // holds a number.
        Assert.True(Until(() => SteamMatchmaking.GetLobbyMemberData(L.lobbyID, SteamUser.GetSteamID(), "ping") != "--"));
        Assert.Matches(@"^\d+$", SteamMatchmaking.GetLobbyMemberData(L.lobbyID, SteamUser.GetSteamID(), "ping"));
        NoErrors();
    }

    [Fact]
    public void JoinerGetsTheStartStateAndSpawnAndEachSeesTheOthersAvatarUntilItGoesQuiet()
    {
        Joined(9);
        // The client asks for the start state exactly once within 60 frames.
        Assert.True(Until(() => peer.Read(sns.msgType.askStartstuff).Count == 1, 60));
        float time = mainscript.M.napszak.t + 100f;
        peer.Send(Packet(sns.msgType.time, Id, Floats(time)));
        // Spawn flag 0 with position 30, 6, -20 relative to the world coord; only x and z are
        // checked.
        peer.Send(Packet(sns.msgType.spawnPos, new byte[1], Doubles(30, 6, -20)));
        Frames(2);
        Vector3 p = mainscript.M.player.transform.position - Coord;
        Assert.Equal(30f, p.x, 0.01f);
        Assert.Equal(-20f, p.z, 0.01f);
        Assert.Equal(time, mainscript.M.napszak.t, 0.5f);

        byte[] pos = PlayerPos(32, 6, -20);
        // One position packet per frame for 100 frames creates exactly one avatar with the peer's
        // name.
        for (int i = 0; i < 100; i++) { peer.Send(pos); Frames(1); }
        snTempPlayerSync.player other = Assert.Single(sns.s.syncplayer.players);
        Assert.True(Vector3.Distance(new Vector3(32, 6, -20) + Coord, other.T.position) < 0.01f);
        Assert.Equal("Other", other.mpscript.nameText.Text[0]);

        byte[] mine = peer.Read(sns.msgType.playerPosUpd).Last();
        Vector3 at = mainscript.M.player.transform.position - Coord;
        // This instance's own position packet carries its Steam id at offset 1 and x and z at
        // offsets 10 and 26.
        Assert.Equal(SteamUser.GetSteamID().m_SteamID, BitConverter.ToUInt64(mine, 1));
        Assert.Equal(at.x, BitConverter.ToDouble(mine, 10), 0.01);
        Assert.Equal(at.z, BitConverter.ToDouble(mine, 26), 0.01);

        Transform avatar = other.T;
        // The avatar survives 70 frames without packets and is destroyed within the next 10.
        Frames(70);
        Assert.Single(sns.s.syncplayer.players);
        Frames(10);
        Assert.Empty(sns.s.syncplayer.players);
        Assert.True(avatar == null);
        NoErrors();
    }

    [Fact]
    public void TheJoinerMovesAndPicksUpTheHostsSpawnedCrateAndAnUnknownItemIsSpawnedFromTheTable()
    {
        Hosting(11, "pw");
        peer.Join(L.lobbyID.m_SteamID);
        // Before the right password, the member's position is ignored: no passwordOk comes back
        // and no avatar appears.
        peer.Send(Packet(sns.msgType.password, Text("nope")));
        peer.Send(PlayerPos(12, 2, 12));
        Frames(2);
        Assert.Empty(peer.Read(sns.msgType.passwordOk));
        Assert.Empty(sns.s.syncplayer.players);
        peer.Send(Packet(sns.msgType.password, Text("pw")));
        peer.Send((byte)sns.msgType.askStartstuff);
        Assert.True(Until(() => peer.Read(sns.msgType.spawnPos).Count == 1, 100));
        Assert.Single(peer.Read(sns.msgType.passwordOk));
        Vector3 host = mainscript.M.player.transform.position - Coord;
        // The spawnPos reply has a flag byte after the type, so its x double starts at offset 2
        // and matches the host's x.
        Assert.Equal(host.x, BitConverter.ToDouble(peer.Read(sns.msgType.spawnPos)[0], 2), 0.01);

        // the developer panel's crate, spawned by the host
        mainscript.M.menu.Kaposztaleves.SpawnFull();
        Frames(2);
        tosaveitemscript crate = savedatascript.d.toSaveStuff.Values.Single(t => t.name == "devcrate(Clone)");
        int key = crate.idInSave;
        // The layout is type, 8-byte sender id, then category, item id and save key as ints at
        // offsets 9, 13 and 17. Then come the x/y/z doubles from offset 21, then rotation floats.
        byte[] Item(int k, double x) => Packet(sns.msgType.itemPosUpd, Id, Ints(crate.category, crate.id, k), Doubles(x, 2, 10), Floats(0, 0, 0));
        peer.Send(PlayerPos(12, 2, 12));
        peer.Send(Item(key, 14));
        Frames(2);
        Assert.Equal(14f, crate.transform.position.x - Coord.x, 0.01f);
        peer.Send(Packet(sns.msgType.claim, Id, Ints(key), new byte[] { 1 }));
        peer.Send(Packet(sns.msgType.inventory, Id, Ints(key), new byte[] { 0, 0, 1 }));
        Frames(2);
        // A claim with 1 plus an inventory packet ending in 1 marks the crate as claimed by the
        // other player and picked up. It is parented to that avatar's hand.
        Assert.True(crate.otherClaimed && crate.mppickedup);
        Assert.Equal(sns.s.syncplayer.players[0].mpscript.handParent, crate.transform.parent);

        peer.Send(Packet(sns.msgType.claim, Id, Ints(key), new byte[] { 0 }));
        peer.Send(Packet(sns.msgType.inventory, Id, Ints(key), new byte[] { 0, 0, 0 }));
        Frames(2);
        Assert.Null(crate.transform.parent);
        crate.transform.position = Coord + new Vector3(20, 2, 10);
        // Once released, the host moves the crate and sends its own itemPosUpd with the crate's
        // key at offset 17 and x 20 at offset 21.
        Assert.True(Until(() => peer.Read(sns.msgType.itemPosUpd).Any(p => BitConverter.ToInt32(p, 17) == key && Math.Abs(BitConverter.ToDouble(p, 21) - 20) < 0.01), 60));

        // an item the host does not know is spawned from the table by its category and id, and its data asked for
        peer.Send(Item(5001, 10));
        Frames(2);
        // An unknown save key 5001 makes the host create the item with that key, found by category
        // and id, and ask for its data.
        Assert.Equal("devcrate(Clone)", savedatascript.d.toSaveStuff[5001].name);
        Assert.Equal(5001, BitConverter.ToInt32(Assert.Single(peer.Read(sns.msgType.requestData)), 1));
        NoErrors();
    }

    [Fact]
    public void AnItemLetGoWhileInactiveIsUnclaimed()
    {
        Hosting(12);
        mainscript.M.menu.Kaposztaleves.SpawnFull();
        Frames(2);
        tosaveitemscript crate = savedatascript.d.toSaveStuff.Values.Single(t => t.name == "devcrate(Clone)");
        // The claim is released once while the crate is inactive and again after it is active;
        // five frames later it must be unclaimed.
        crate.Claim(true);
        crate.gameObject.SetActive(false);
        crate.Claim(false);
        crate.gameObject.SetActive(true);
        crate.Claim(false);
        Frames(5);
        Assert.False(crate.claimed);
        NoErrors();
    }

    [Fact]
    public void HostLeavingHandsTheLobbyOverAndTheSettingsFileIsKept()
    {
        Joined(3);
        Assert.False(mainscript.M.isServerOrNoMulti());
        // The peer makes this process the owner and leaves; setting lobby to 0 keeps Dispose from
        // editing the lobby.
        peer.Edit(l => { l.owner = Me; l.members.Remove(peer.id); });
        peer.lobby = 0;
        Frames(2);
        Assert.True(L.isServer);
        Assert.True(mainscript.M.isServerOrNoMulti());
        Assert.Equal("1", SteamMatchmaking.GetLobbyData(L.lobbyID, "players"));

        peer.Join(L.lobbyID.m_SteamID);
        Frames(1);
        L.PressedDisconnect();
        // Disconnecting hands ownership to the remaining peer and tells it in a chat line.
        Assert.Equal(peer.id, SteamMatchmaking.GetLobbyOwner((CSteamID)peer.lobby).m_SteamID);
        Assert.Equal("Other " + ls.l.g(ls.w.xsettolobbyowner), Chars(peer.Read(sns.msgType.chat).Last()));
        Assert.False(L.isServer || mainscript.M.multi);

        // The show-names choice must survive an engine reset and a menu reload.
        L.TShowNames.isOn = false;
        L.ChangedShowNames();
        Engine.Reset();
        SceneManager.LoadScene("SceneMenu");
        Frames(2);
        Assert.False(L.settings.BShowNames);
        Assert.False(L.TShowNames.isOn);
        NoErrors();
    }

    [Fact]
    public void HostPassesAMembersPacketsOnToTheOthersOnlyAndTakesNothingFromStrangersOrMeantForClients()
    {
        Hosting(21);
        using Peer third = new Peer("Third"), stranger = new Peer("Stranger");
        peer.Join(L.lobbyID.m_SteamID);
        third.Join(L.lobbyID.m_SteamID);
        Frames(2);
        peer.Send(PlayerPos(12, 2, 12));
        // The stranger is not a lobby member. Its packet reuses the position bytes after the type
        // byte and peer id ([9..]) under its own id, and the host must ignore it.
        stranger.Send(Packet(sns.msgType.playerPosUpd, BitConverter.GetBytes(stranger.id), PlayerPos(14, 2, 14)[9..]));
        float t = mainscript.M.napszak.t;
        // Forced spawn positions and time updates from a member are ignored by the host, so the
        // player is not moved and the time is not advanced by 100.
        peer.Send(Packet(sns.msgType.spawnPos, new byte[] { 1 }, Doubles(300, 6, -200)));
        peer.Send(Packet(sns.msgType.time, Id, Floats(t + 100f)));
        Frames(2);
        Assert.Equal(peer.id, Assert.Single(sns.s.syncplayer.players).ID.m_SteamID);
        // The member's position is forwarded to the third member but never echoed back to its
        // sender.
        Assert.Contains(third.Read(sns.msgType.playerPosUpd), p => BitConverter.ToUInt64(p, 1) == peer.id);
        Assert.DoesNotContain(peer.Read(sns.msgType.playerPosUpd), p => BitConverter.ToUInt64(p, 1) == peer.id);
        Assert.True(Vector3.Distance(mainscript.M.player.transform.position - Coord, new Vector3(300, 6, -200)) > 100f);
        Assert.True(mainscript.M.napszak.t < t + 50f);
        NoErrors();
    }

    [Fact]
    public void JoinerTakesTheFirstSpawnPositionOnlyUnlessForcedAndOnlyTheDamageMeantForItAndCannotSave()
    {
        Joined(9);
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "client");
        // A client's save writes no file.
        Assert.False(File.Exists(pathscript.path() + "/client.tlds"));
        float Spawned(byte force, double x)
        {
            peer.Send(Packet(sns.msgType.spawnPos, new[] { force }, Doubles(x, 6, -20)));
            Frames(1);
            return mainscript.M.player.transform.position.x - Coord.x;
        }
        // The first spawn position is taken, a second one without force is ignored (x stays near
        // 30), and a forced one moves the player to 70.
        Assert.Equal(30f, Spawned(0, 30), 0.01f);
        Assert.Equal(30f, Spawned(0, 50), 0.5f);
        Assert.Equal(70f, Spawned(1, 70), 0.01f);

        survivalscript me = mainscript.M.player.survival;
        float hp = me.hp + me.toHp;
        // Damage packets carry the sender id, the target id, then the amount; damage for another
        // id leaves hp plus pending hp unchanged.
        peer.Send(Packet(sns.msgType.dmgPlayer, Id, BitConverter.GetBytes(peer.id + 1), Floats(10)));
        Frames(1);
        Assert.Equal(hp, me.hp + me.toHp, 0.5f);
        peer.Send(Packet(sns.msgType.dmgPlayer, Id, BitConverter.GetBytes(Me), Floats(10)));
        Frames(1);
        Assert.Equal(hp - 10f, me.hp + me.toHp, 0.5f);
        NoErrors();
    }

    [Fact]
    public void TheLookThisInstanceSendsDressesTheOthersAvatarAlikeWhenItComesBack()
    {
        Hosting(13);
        var seg = new characterscript.segment { BEnabled = false, Ccolor = new Color(0.2f, 0.4f, 0.6f) };
        mainscript.M.player.outfit.characters[1].ch.segments = new[] { seg };
        // The avatar prefab's character 1 gets one segment marked disableAble, to match the single
        // segment sent.
        sns.s.syncplayer.playerPrefab.GetComponent<playermodeloutfitscript>().characters[1].ch.segments = new[] { new characterscript.segment { disableAble = true } };
        settingsscript.s.player.outfitToSave.selectedCharacter = 1;
        peer.Join(L.lobbyID.m_SteamID);
        peer.Send(PlayerPos(12, 2, 12));
        peer.Send(Packet(sns.msgType.askPlayerLook, Id));
        Assert.True(Until(() => peer.Read(sns.msgType.playerLook).Count > 0, 20));
        byte[] look = peer.Read(sns.msgType.playerLook).Last();
        // Writes the peer's id over bytes 1 to 8, so the echoed look reads as the peer's own.
        Id.CopyTo(look, 1);
        peer.Send(look);
        Frames(2);
        playermodeloutfitscript other = sns.s.syncplayer.PlayerOutfit((CSteamID)peer.id);
        Assert.Equal(1, other.selectedCharacter);
        Assert.False(other.characters[1].ch.segments[0].BEnabled);
        // The avatar takes the sent character, the disabled segment and its colour.
        Assert.Equal(seg.Ccolor, other.characters[1].ch.segments[0].Ccolor);
        NoErrors();
    }
}
