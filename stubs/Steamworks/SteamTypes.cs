// Stand-in for Steamworks.NET's types (namespace Steamworks): CSteamID, Callback<T>, the enums and the callback structs the game names.
using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public static readonly CSteamID Nil = new CSteamID();
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator CSteamID(ulong v) => new CSteamID(v);
        public static explicit operator ulong(CSteamID v) => v.m_SteamID;
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public bool Equals(CSteamID o) => m_SteamID == o.m_SteamID;
        public override bool Equals(object o) => o is CSteamID c && Equals(c);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterClose, k_ELobbyDistanceFilterDefault, k_ELobbyDistanceFilterFar, k_ELobbyDistanceFilterWorldwide }
    public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendUnreliableNoDelay = 1, k_EP2PSendReliable = 2, k_EP2PSendReliableWithBuffering = 3 }
    public enum EP2PSessionError { k_EP2PSessionErrorNone = 0, k_EP2PSessionErrorNotRunningApp = 1, k_EP2PSessionErrorNoRightsToApp = 2, k_EP2PSessionErrorDestinationNotLoggedIn = 3, k_EP2PSessionErrorTimeout = 4, k_EP2PSessionErrorMax = 5 }
    /// <summary>
    /// Only two result codes are declared, at the values Steamworks.NET gives them; its EResult has
    /// many more.
    /// </summary>
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseNotAllowed = 3, k_EChatRoomEnterResponseFull = 4, k_EChatRoomEnterResponseError = 5 }
    public enum EVoiceResult { k_EVoiceResultOK = 0, k_EVoiceResultNotInitialized = 1, k_EVoiceResultNotRecording = 2, k_EVoiceResultNoData = 3 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    /// <summary>
    /// Steamworks.NET's struct also has m_rgfChatPermissions and m_bLocked between these two
    /// fields; this stub leaves them out.
    /// </summary>
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyChatUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUserChanged; public ulong m_ulSteamIDMakingChange; public uint m_rgfChatMemberStateChange; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    /// <summary>
    /// Steamworks.NET's struct also carries m_steamIDRemote, the peer the session failed with; this
    /// stub keeps only the error byte.
    /// </summary>
    public struct P2PSessionConnectFail_t { public byte m_eP2PSessionError; }

    // Handlers registered with Create get every posted T when SteamAPI.RunCallbacks runs; one whose target script was destroyed is dropped.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> all = new List<Callback<T>>();
        DispatchDelegate func;
        public static Callback<T> Create(DispatchDelegate func) { var c = new Callback<T> { func = func }; all.Add(c); return c; }
        public void Unregister() => all.Remove(this);
        static Callback() { SteamAPI.OnShutdown += () => all.Clear(); }
        internal static void Post(T v)
        {
            SteamAPI.Enqueue(() =>
            {
                foreach (var c in all.ToArray())
                {
                    if (c.func.Target is UnityEngine.Object o && o == null) { c.Unregister(); continue; }
                    try { c.func(v); } catch (Exception e) { UnityEngine.Debug.Log(e.ToString()); }
                }
            });
        }
    }
}
