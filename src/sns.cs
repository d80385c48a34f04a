/*
 * Serializes game state changes into small byte packets, sends them over Steam peer-to-peer
 * networking to lobby members, and reads and applies the packets that arrive. Every packet starts
 * with one msgType byte, and most then carry the sender's 64-bit Steam ID followed by fixed-offset
 * fields written with BitConverter; the matching branch on the receiving side reads them back in
 * exactly the same order and widths. Clients send only to the lobby owner, and the owner relays
 * each accepted message to every other member, so the host acts as a hub. Update drains the
 * incoming queue every frame through ReadMessage, which applies the lobby password gate and
 * dispatches by type to the R methods, and these hand decoded values to snItemsync,
 * snTempPlayerSync, snl and the game's main objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using TMPro;

/// <summary>
/// MonoBehaviour that holds both halves of the protocol: the S-prefixed builders, most of which end
/// in Send, and the R-prefixed decoders, most of which are reached from the switch in ReadMessage.
/// </summary>
public class sns : MonoBehaviour {
    /// <summary>
    /// Static singleton reference set by the first instance to run Start; later instances destroy
    /// themselves, so other code reaches the networking layer through sns.s.
    /// </summary>
    public static sns s;
    /// <summary>
    /// Lobby controller used for role flags (isServer, isJoined), the lobby ID behind member lists
    /// and owner lookups, chat output, the password input field and voice playback.
    /// </summary>
    public snl lobby;
    /// <summary>
    /// Remote player registry: receives decoded pose, animation and outfit updates keyed by Steam
    /// ID, and gives SDmgPlayer the Steam ID behind a player model.
    /// </summary>
    public snTempPlayerSync syncplayer;
    /// <summary>
    /// Wire tag stored in the first byte of every packet. Values are positional, starting at ping =
    /// 0, so sender and receiver must share the same member order; inserting a member in the middle
    /// renumbers every later one. SPing relies on ping being 0 by sending a bare one-byte zero
    /// array.
    /// </summary>
    public enum msgType : byte { ping, pingback, chat, chatfwd, voiceChat, password, passwordOk, refreshData, requestData ,askStartstuff, playerPosUpd, playerLook, askPlayerLook, playerAnimUpd, spawnPos, inventory, itemPosUpd, localPos, claim, velocity, partcondition, partslot, usable, fluid, tankcap, carfloats, carhandbrake, carlamps, cargears, carignition, flashlight, attachable, bus, licenseplate, radio, radioChannel, rndType, food, ammo, push, weapon, weaponShot, color, broke, dmgPlayer, soundplay, itemRBUpd, itemDataUpd, removeItem, time};
    /// <summary>
    /// Item-level receiver: most decoded item, car, tank, weapon and part messages end in one of
    /// its methods.
    /// </summary>
    public snItemsync sync;
    /// <summary>
    /// Steamworks callback handles kept in fields so the registrations are held for as long as this
    /// component lives.
    /// </summary>
    Callback<P2PSessionConnectFail_t> _p2PSessionConnectFailCallback;
    Callback<P2PSessionRequest_t> _p2PSessionRequestCallback;
    /// <summary>
    /// Holds the realtimeSinceStartup moment of the last SPing, then RPingBack overwrites it with
    /// the round trip in milliseconds; a second SPing before the reply arrives restarts the
    /// measurement.
    /// </summary>
    float pingTime;
    /// <summary>
    /// Set once any spawn position is applied; from then on, spawnPos packets whose flag byte is
    /// false are ignored.
    /// </summary>
    public bool gotSpawnPos;

    /// <summary>
    /// Steam IDs that sent the matching password to this host. While the host's password field has
    /// text, ReadMessage drops every other message from IDs not in this list. A repeated correct
    /// password adds the same ID again.
    /// </summary>
    public List<CSteamID> hasCorrectPassword;

    /// <summary>
    /// Only the first instance becomes the singleton, survives scene loads, registers the two P2P
    /// session callbacks and starts the lobby; any later copy destroys its whole game object, so
    /// the callbacks are registered once.
    /// </summary>
    void Start() {
        if (s == null) {
            s = this;
            DontDestroyOnLoad(this);

            _p2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
            _p2PSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);

            lobby.FStart();
        } else {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Polls incoming packets every frame, but only after SteamManager reports that Steam is
    /// initialized, since every call in ReadMessage goes through the Steam networking API.
    /// </summary>
    void Update() {
        if (!SteamManager.Initialized)
            return;

        ReadMessage();
    }

    /// <summary>
    /// Steam calls this when a P2P session with some user fails; the error code is turned into text
    /// and shown in the lobby chat, not the debug log.
    /// </summary>
    private void OnP2PSessionConnectFail(P2PSessionConnectFail_t error) {
        lobby.WriteToChat("Error: " + SessionErrorString((EP2PSessionError)error.m_eP2PSessionError));
    }

    /// <summary>
    /// Maps Steam's session error enum to chat text; any value not listed returns the empty string,
    /// so the chat line then reads just "Error: ".
    /// </summary>
    private string SessionErrorString(EP2PSessionError error) {
        string desc = "";
        switch (error) {
            case EP2PSessionError.k_EP2PSessionErrorNone: desc = "None"; break;
            case EP2PSessionError.k_EP2PSessionErrorNoRightsToApp: desc = "You Have No Rights To This App"; break;
            case EP2PSessionError.k_EP2PSessionErrorNotRunningApp: desc = "Player not Running This App"; break;
            case EP2PSessionError.k_EP2PSessionErrorTimeout: desc = "Timeout"; break;
            case EP2PSessionError.k_EP2PSessionErrorDestinationNotLoggedIn: desc = "Player Not Logged In"; break;
            case EP2PSessionError.k_EP2PSessionErrorMax: desc = "Max"; break;
        }
        return desc;
    }

    /// <summary>
    /// Handles an incoming session request: only users the lobby reports as Expected are accepted;
    /// others are logged and their request is left unaccepted.
    /// </summary>
    private void OnP2PSessionRequest(P2PSessionRequest_t request) {
        CSteamID clientId = request.m_steamIDRemote;

        if (lobby.Expected(clientId)) {
            SteamNetworking.AcceptP2PSessionWithUser(clientId);
            Debug.Log("CLOG AcceptP2PSessionWithUser");
        } else {
            Debug.Log("CLOG Unexpected Message");
        }
    }

    /// <summary>
    /// Thin wrapper over SendP2PPacket that logs on failure. The returned flag only says whether
    /// Steam took the packet, not whether it arrived.
    /// </summary>
    public bool SendP2P(CSteamID _id, byte[] bytes, EP2PSend sendType) {
        bool sent = false;

        if (SteamNetworking.SendP2PPacket(_id, bytes, (uint)bytes.Length, sendType)) {
            sent = true;
        } else {
            Debug.Log("CLOG Couldn't Sent Message!");
        }
        return sent;
    }

    /// <summary>
    /// Starts a round-trip measurement to the lobby owner, only when hosting or joined. The new
    /// byte[1] is all zero, and zero is msgType.ping, so the owner answers through RPing with a
    /// pingback. It goes unreliably, so a lost packet just yields no update. When hosting,
    /// GetLobbyOwner returns this machine itself.
    /// </summary>
    public void SPing() {
        if (!lobby.isServer && !lobby.isJoined) { return; }
        pingTime = Time.realtimeSinceStartup;
        SendP2P(SteamMatchmaking.GetLobbyOwner(lobby.lobbyID), new byte[1], EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Reply to a ping: a single pingback byte, sent reliably straight back to the asker.
    /// </summary>
    public void SPingBack(CSteamID _id) {
        SendP2P(_id, new byte[] { (byte)msgType.pingback }, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Chat packet: one tag byte, then the message's UTF-16 code units at two bytes each, copied
    /// raw with Buffer.BlockCopy. For "hi" the array is 5 bytes: the tag, then 'h' and 'i' as
    /// two-byte pairs. fwd picks the chatfwd tag instead of chat; RChat and RChatFwd rebuild the
    /// string the same way and pass it to different lobby handlers.
    /// </summary>
    public void SChat(CSteamID _id, string msg, bool fwd) {
        byte[] byteMsg = new byte[msg.Length * 2 + 1];
        Buffer.BlockCopy(msg.ToCharArray(), 0, byteMsg, 1, byteMsg.Length - 1);
        byteMsg[0] = fwd ? (byte)msgType.chatfwd : (byte)msgType.chat;
        SendP2P(_id, byteMsg, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Decodes a requestData packet built by SRequestData: the save key sits at bytes 1 to 4, right
    /// after the tag. The trailing index increment is followed by no further reads.
    /// </summary>
    public void SSendAllData(byte[] _bytes) {
        int _byteIndex = 1;
        int _key = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
        SSendAllData(_key);
    }

    /// <summary>
    /// Host side of a data request: if the save table has the key, that entry and every
    /// tosaveitemscript found under it call SyncAll; keys that are not present are ignored without
    /// a reply.
    /// </summary>
    public void SSendAllData(int _key) {
        if (savedatascript.d.toSaveStuff.ContainsKey(_key)) {
            savedatascript.d.toSaveStuff[_key].SyncAll();
            tosaveitemscript[] to = savedatascript.d.toSaveStuff[_key].GetComponentsInChildren<tosaveitemscript>();
            foreach (tosaveitemscript t in to) {
                t.SyncAll();
            }
        }
    }

    /// <summary>
    /// Broadcasts the local player's pose in a fixed 58-byte packet: tag 1, sender 8, sitting flag
    /// 1, three 8-byte position slots, three 4-byte rotations, seat save ID 4, seat ID 4, duck
    /// value 4. Both seat checks test the same condition, so the flag and the seat IDs always
    /// agree. RGeneralSyncMessage decodes the fields in this order.
    /// </summary>
    public void SPlayerPosUpd(Vector3 _pos, Vector3 _rot, float _duckValue) {
        
        int _byteIndex = 0;
        byte[] _bytes = new byte[58];
        _bytes[0] = (byte)msgType.playerPosUpd; _byteIndex++;
        // Sender ID as its 64-bit value; receivers use it to drop their own echoes and, on the
        // host, to compare with the transport-level sender.
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        // When seated in a saved object, the position is expressed in that object's local space
        // and the rotation as a difference of Euler angles, so the receiver can place the player
        // relative to its own copy of that object.
        if (mainscript.M.player.seat != null && mainscript.M.player.seat.tosave != null) {
            BitConverter.GetBytes(true).CopyTo(_bytes, _byteIndex); _byteIndex++;
            // InverseTransformPoint removes the seat object's position, rotation and scale from
            // the player's world position.
            Vector3 pos = mainscript.M.player.seat.tosave.transform.InverseTransformPoint(mainscript.M.player.transform.position);
            Vector3 rot = mainscript.M.player.transform.eulerAngles- mainscript.M.player.seat.tosave.transform.eulerAngles;
            BitConverter.GetBytes((double)pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes((double)pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes((double)pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes(rot.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(rot.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(rot.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        } else {
            // On foot, the world position minus mainWorld.coord is sent and the receiver adds its
            // own coord back. With coord.x = 1000 and _pos.x = 1020.5 the packet carries 20.5, and
            // a peer whose coord.x is 0 places the player at 20.5.
            BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex++;
            BitConverter.GetBytes(-mainscript.M.mainWorld.coord.x + _pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes(-mainscript.M.mainWorld.coord.y + _pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes(-mainscript.M.mainWorld.coord.z + _pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
            BitConverter.GetBytes(_rot.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(_rot.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(_rot.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        if (mainscript.M.player.seat != null && mainscript.M.player.seat.tosave != null) {
            BitConverter.GetBytes(mainscript.M.player.seat.tosave.idInSave).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(mainscript.M.player.seat.seatID).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        } else {
            // int.MaxValue in both seat slots marks the player as not seated for the receiver.
            BitConverter.GetBytes(int.MaxValue).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(int.MaxValue).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        BitConverter.GetBytes(_duckValue).CopyTo(_bytes, _byteIndex); _byteIndex += 4;


        // Unreliable, since a lost pose is soon replaced by the next one.
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Item pose update, 57 bytes: tag, sender, category, type and item ID (4 each), position
    /// offset by mainWorld.coord into three 8-byte slots, then three 4-byte Euler angles. Sent
    /// unreliably so later updates supersede lost ones. The receiver passes the position doubles to
    /// UpdOrSpawnItem as they arrive, without adding its own coord.
    /// </summary>
    public void SItemPosUpd(int _category, int _type, int _id, Vector3 _pos, Vector3 _rot) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[57];
        _bytes[0] = (byte)msgType.itemPosUpd; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_category).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_type).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.x + _pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.y + _pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.z + _pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_rot.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rot.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rot.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Pose of an item relative to a parent, 61 bytes. Position, forward and up vectors are floats
    /// in the parent's frame, so unlike the world messages no coord offset is applied. Sent
    /// reliably.
    /// </summary>
    public void SLocalPos(int _parentId, int _icategory, int _prefabid, int _iid, Vector3 _pos, Vector3 _rotForward, Vector3 _rotUp) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[61];
        _bytes[0] = (byte)msgType.localPos; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_parentId).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_icategory).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_prefabid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_iid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotForward.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotForward.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotForward.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotUp.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotUp.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rotUp.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Nine bytes, tag and requester ID. Receivers answer through RGeneralSyncMessage by calling
    /// the local outfit's SendForMulti.
    /// </summary>
    public void SAskPlayerLook() {
        byte[] _bytes = new byte[9];
        _bytes[0] = (byte)msgType.askPlayerLook;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, 1);
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Outfit packet for the character chosen in settings: tag, sender, character index, then 13
    /// bytes per segment (enabled flag plus r, g, b floats). With 10 segments the array is 9 + 4 +
    /// 130 = 143 bytes. The parameter s hides the static singleton field inside this method.
    /// </summary>
    public void SPlayerLookUpd(playermodeloutfitscript s) {
        int _selchar = settingsscript.s.player.outfitToSave.selectedCharacter;
        int _lcount = s.characters[_selchar].ch.segments.Length;
        int _byteIndex = 0;
        byte[] _bytes = new byte[9 + 4 + 13 * _lcount];
        _bytes[0] = (byte)msgType.playerLook; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_selchar).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for (int i = 0; i < _lcount;i++) {
            BitConverter.GetBytes(s.characters[_selchar].ch.segments[i].BEnabled).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
            BitConverter.GetBytes(s.characters[_selchar].ch.segments[i].Ccolor.r).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(s.characters[_selchar].ch.segments[i].Ccolor.g).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(s.characters[_selchar].ch.segments[i].Ccolor.b).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Radio channel playlists: tag, FM count, AM count, then (clip, time) pairs for FM followed by
    /// AM. No sender ID is written, so ReadMessage routes this type straight to RRadioChannel and
    /// the host does not relay it. Each time array is indexed by its clip array's positions, so it
    /// must be at least as long.
    /// </summary>
    public void SRadioChannel(int[] _fmClips, float[] _fmTimes, int[] _amClips, float[] _amTimes) {
        int _byteIndex = 0;
        // Size is the tag, two 4-byte counts, and 4 bytes per clip and per time entry; with 2 FM
        // and 1 AM entries that is 1 + 8 + 8 + 8 + 4 + 4 = 33 bytes.
        byte[] _bytes = new byte[1 + 8 + 4 * _fmClips.Length + 4 * _fmTimes.Length + 4 * _amClips.Length + 4 * _amTimes.Length];
        _bytes[0] = (byte)msgType.radioChannel; _byteIndex++;
        BitConverter.GetBytes(_fmClips.Length).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_amClips.Length).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for(int i = 0; i < _fmClips.Length; i++) {
            BitConverter.GetBytes(_fmClips[i]).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(_fmTimes[i]).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        for (int i = 0; i < _amClips.Length; i++) {
            BitConverter.GetBytes(_amClips[i]).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(_amTimes[i]).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }


    /// <summary>
    /// Looks up the Steam ID behind the given player model; if none is found nothing is sent. The
    /// 21-byte packet holds sender, target ID and damage. Every peer receives it, but only the
    /// target applies the damage.
    /// </summary>
    public void SDmgPlayer(mpplayerscript _mpplayer,float _dmg) {
        if (!syncplayer.GetSteamIDByPlayer(_mpplayer, out ulong _id)) {
            return;
        }
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 8 + 4];
        _bytes[0] = (byte)msgType.dmgPlayer; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_dmg).CopyTo(_bytes, _byteIndex); _byteIndex += 4;

        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Voice packet: tag, sender, the written count, then the whole voice buffer copied byte by
    /// byte. The array size follows _voiceBytes.Length, not _written, so the full buffer is sent
    /// and the count travels alongside it. UnreliableNoDelay favours latency over guaranteed
    /// delivery.
    /// </summary>
    public void SVoice(byte[] _voiceBytes,uint _written) {
        byte[] _bytes = new byte[1 + 8 + 4 + _voiceBytes.Length];
        int _byteIndex = 0;
        _bytes[0] = (byte)msgType.voiceChat; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_written).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        // Copies the voice bytes after the 13-byte header; i - _byteIndex walks _voiceBytes from
        // index 0.
        for(int i = _byteIndex; i<_bytes.Length; i++) {
            _bytes[i] = _voiceBytes[i - _byteIndex];
        }
        Send(_bytes, EP2PSend.k_EP2PSendUnreliableNoDelay);
    }

    
    /// <summary>
    /// 14 bytes: tag, sender, item ID and a flag, decoded on the other side into sync.Claim.
    /// </summary>
    public void SClaim(int id,bool claiming) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[14];
        _bytes[0] = (byte)msgType.claim; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(claiming).CopyTo(_bytes, _byteIndex); _byteIndex++;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Item velocity and angular velocity for one item ID, 37 bytes, sent unreliably like the pose
    /// updates.
    /// </summary>
    public void SItemVelocityUpd(int _id, Vector3 _velocity, Vector3 _angularVelocity) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[37];
        _bytes[0] = (byte)msgType.velocity; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_velocity.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_velocity.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_velocity.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_angularVelocity.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_angularVelocity.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_angularVelocity.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Part condition, 45 bytes: sender, item and part IDs, three state ints, a type int and an r,
    /// g, b colour, read back in the same order.
    /// </summary>
    public void SPartConditionUpd(int _id, int _pid, int _state,int _state2, int _state3, int _rtype, float _r, float _g, float _b) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[45];
        _bytes[0] = (byte)msgType.partcondition; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_state).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_state2).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_state3).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rtype).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_r).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_g).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_b).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Shares the partslot tag with SCrafted; the 13-byte form, with nothing after the item ID, is
    /// what makes the receiver call PartSlotUnCraft instead of PartSlotCraft.
    /// </summary>
    public void SUnCrafted(int _id) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[13];
        _bytes[0] = (byte)msgType.partslot; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Item removal by ID, 13 bytes, routed through RGeneralSyncMessage to sync.RemoveItem.
    /// </summary>
    public void SRemoveItem(int _id) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[13];
        _bytes[0] = (byte)msgType.removeItem; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Same tag as SUnCrafted but 21 bytes; the receiver finds bytes left after the item ID, reads
    /// the parent and slot IDs and starts the PartSlotCraft coroutine.
    /// </summary>
    public void SCrafted(int _id, int _slotparentid, int _slotid) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[21];
        _bytes[0] = (byte)msgType.partslot; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_slotparentid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_slotid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Usable update for a usable on an item: flag byte false, then the item ID; 30 bytes in total.
    /// </summary>
    public void SUsable(int _id, int _usableId, float _xrot, float _yrot, float _slide) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[30];
        _bytes[0] = (byte)msgType.usable; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_usableId).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_xrot).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_yrot).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_slide).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// World usable variant: flag byte true, followed by three doubles in place of the item ID, 50
    /// bytes. The receiver branches on this flag to know which layout follows and which UsableUpd
    /// overload to call. The coordinates go out as given, without the coord offset that other
    /// methods apply.
    /// </summary>
    public void SUsable(double _x, double _y, double _z, int _usableId, float _xrot, float _yrot, float _slide) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[50];
        _bytes[0] = (byte)msgType.usable; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(true).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_usableId).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_xrot).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_yrot).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_slide).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Twelve vectors of three floats each in fixed order, then a zoom flag: 1 + 8 + 144 + 1 = 154
    /// bytes. RGeneralSyncMessage reads them back in the same order into UpdAnim, so the order here
    /// and there must match.
    /// </summary>
    public void SPlayerAnim(Vector3 hh, Vector3 lh, Vector3 rh, Vector3 ll, Vector3 rl, Vector3 pp,
        Vector3 rhh, Vector3 rlh, Vector3 rrh, Vector3 rll, Vector3 rrl, Vector3 rp, bool _zooming) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 12 * 3 * 4 + 1];
        _bytes[0] = (byte)msgType.playerAnimUpd; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(hh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(hh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(hh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(lh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(lh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(lh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ll.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ll.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ll.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rl.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rl.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rl.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(pp.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(pp.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(pp.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;

        BitConverter.GetBytes(rhh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rhh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rhh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rlh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rlh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rlh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrh.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrh.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrh.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rll.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rll.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rll.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrl.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrl.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rrl.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rp.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rp.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(rp.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;

        BitConverter.GetBytes(_zooming).CopyTo(_bytes, _byteIndex); _byteIndex += 1;

        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Time value in 13 bytes, sent unreliably; only non-host peers apply it, in RTime.
    /// </summary>
    public void SendTime(float t) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4];
        _bytes[0] = (byte)msgType.time; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(t).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Tank contents for a tank on an item: flag false, item ID, tank ID, then one (fluid type int,
    /// amount float) pair per fluid. No count is written; the receiver reads pairs until the packet
    /// ends. Two fluids give 1 + 8 + 1 + 4 + 4 + 16 = 34 bytes.
    /// </summary>
    public void STank(int itemid,int tankid, List<mainscript.fluid> fluids) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1+8+1+4+4+4*fluids.Count+ 4 * fluids.Count];
        _bytes[0] = (byte)msgType.fluid; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(itemid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(tankid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for (int f=0;f<fluids.Count;f++) {
            BitConverter.GetBytes((int)fluids[f].type).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(fluids[f].amount).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// World tank variant: flag true and three doubles locate the tank instead of an item ID; fluid
    /// pairs follow to the end as in the item form.
    /// </summary>
    public void STank(double _x, double _y, double _z, int tankid, List<mainscript.fluid> fluids) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 1 + 24 + 4 + 4 * fluids.Count + 4 * fluids.Count];
        _bytes[0] = (byte)msgType.fluid; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(true).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(tankid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for (int f = 0; f < fluids.Count; f++) {
            BitConverter.GetBytes((int)fluids[f].type).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
            BitConverter.GetBytes(fluids[f].amount).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Tank cap valve for a cap on an item: flag false, item ID, cap ID and valve float; 22 bytes.
    /// </summary>
    public void STankCap(int itemid, int capid, float valve) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 1 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.tankcap; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(itemid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(capid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(valve).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// World cap variant: flag true and three doubles before the cap ID; 42 bytes.
    /// </summary>
    public void STankCap(double _x, double _y, double _z, int capid, float valve) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 1 + 24 + 4 + 4];
        _bytes[0] = (byte)msgType.tankcap; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(true).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(capid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(valve).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Car control floats for one car, 37 bytes, sent reliably. The receiver also passes the sender
    /// ID on to CarUpdate.
    /// </summary>
    public void SCarFloats(int carid, float steer, float horn, float gas, float brake, float clutch,float _bikeGas) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4 + 4 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.carfloats; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(carid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(steer).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(horn).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(gas).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(brake).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(clutch).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_bikeGas).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 17 bytes: sender, car ID and handbrake value.
    /// </summary>
    public void SCarHandbrake(int carid, float handbrake) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4];
        _bytes[0] = (byte)msgType.carhandbrake; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(carid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(handbrake).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 21 bytes: car ID followed by two lamp state ints.
    /// </summary>
    public void SCarLamp(int carid, int lamp, int interiorlamp) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.carlamps; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(carid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(lamp).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(interiorlamp).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 17 bytes: car ID and gear.
    /// </summary>
    public void SCarGear(int carid, int gear) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4];
        _bytes[0] = (byte)msgType.cargears; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(carid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(gear).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 19 bytes: car ID, two one-byte flags and rpm, in that order.
    /// </summary>
    public void SCarIgnition(int carid,bool ignition , bool start, float rpm) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 1 + 1 + 4];
        _bytes[0] = (byte)msgType.carignition; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(carid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ignition).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(start).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(rpm).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Item flashlight: flag false, item ID, on flag, then one byte per broken flag. No count is
    /// sent; the receiver treats every remaining byte as a broken flag, so 3 flags give 1 + 8 + 1 +
    /// 4 + 1 + 3 = 18 bytes.
    /// </summary>
    public void SFlashlight(int itemid,bool ON,bool[] broken ) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 1 + 4 + 1 + broken.Length];
        _bytes[0] = (byte)msgType.flashlight; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(itemid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ON).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        for (int f=0;f<broken.Length;f++) {
            BitConverter.GetBytes(broken[f]).CopyTo(_bytes, _byteIndex); _byteIndex++;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// World flashlight: flag true, three doubles and an in-building ID before the on flag; broken
    /// flags again run to the end of the packet.
    /// </summary>
    public void SFlashlight(double _x, double _y, double _z, int _idinbuilding ,bool ON,bool[] broken) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 1 + 24 + 4 + 1 + broken.Length];
        _bytes[0] = (byte)msgType.flashlight; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(true).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_idinbuilding).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(ON).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        for (int f = 0; f < broken.Length; f++) {
            BitConverter.GetBytes(broken[f]).CopyTo(_bytes, _byteIndex); _byteIndex++;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Attachment state, 36 bytes: item ID, three flags, two IDs and a float position; the receiver
    /// hands these to the UpdAttachable coroutine.
    /// </summary>
    public void SAttachable(int _id, bool _attached,bool _hasColliderOrTarget,bool _colliderOrTarget,int _colliderOrTargetId,int _attachedID, Vector3 _pos) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1+8+4+1+1+1+4+4+12];
        _bytes[0] = (byte)msgType.attachable; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_attached).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_hasColliderOrTarget).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_colliderOrTarget).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_colliderOrTargetId).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_attachedID).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Bus door states: sender, then the bus save ID and door count (the 4 + 4 bytes that make the
    /// middle 8), then two flag bytes per door. A bus with 3 doors gives 1 + 8 + 8 + 6 = 23 bytes.
    /// The receiver checks the count against the bytes left before reading.
    /// </summary>
    public void SBusDoors(busdoorscripts _bus) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 8 + 2*_bus.doors.Length];
        _bytes[0] = (byte)msgType.bus; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_bus.tosave.idInSave).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_bus.doors.Length).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for (int i = 0; i < _bus.doors.Length; i++) {
            BitConverter.GetBytes(_bus.doors[i].Bopened).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
            BitConverter.GetBytes(_bus.doors[i].Bsigned).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// License plate text: save ID, character count, then each char as two bytes. "AB-12" gives 1 +
    /// 8 + 8 + 10 = 27 bytes. The receiver drops counts that are negative or larger than half the
    /// remaining bytes.
    /// </summary>
    public void SLicensePlate(rendszamscript _plate) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 8 + 2 * _plate.S.Length];
        _bytes[0] = (byte)msgType.licenseplate; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_plate.tosave.idInSave).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_plate.S.Length).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        for (int i = 0; i < _plate.S.Length; i++) {
            BitConverter.GetBytes(_plate.S[i]).CopyTo(_bytes, _byteIndex); _byteIndex += 2;
        }
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Radio state, 23 bytes: ID, on flag, volume, frequency and an AM flag.
    /// </summary>
    public void SRadio(int _id, bool _on , float _volume, float _frequency,bool _am) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 1 + 4 + 4 + 1];
        _bytes[0] = (byte)msgType.radio; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_on).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_volume).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_frequency).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_am).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 21 bytes: item ID and two ints, read back into UpdRndType.
    /// </summary>
    public void SRndType(int _id,int _rid,int _rtype) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.rndType; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_rtype).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Food state: item ID, index, hp float and a flag, written from offset 1 and read back in the
    /// same order by the receiver.
    /// </summary>
    public void SFood(int _id, int _index , float _hp, bool _ateOnce) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[42];
        _bytes[0] = (byte)msgType.food; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_index).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_hp).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_ateOnce).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }



    /// <summary>
    /// Spawn position with no sender ID: tag, flag false, three doubles; 26 bytes. RSpawnPos adds
    /// the local coord, and with a false flag applies it only if no spawn position has been taken
    /// yet.
    /// </summary>
    public void SSpawnPos(double _x,double _y,double _z) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 1 + 3 * 8];
        _bytes[0] = (byte)msgType.spawnPos; _byteIndex++;
        BitConverter.GetBytes(false).CopyTo(_bytes, _byteIndex); _byteIndex++;
        BitConverter.GetBytes(_x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// One-byte packet; non-host receivers call RefreshDataFromServer and the host ignores it.
    /// </summary>
    public void SRefreshData() {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1];
        _bytes[0] = (byte)msgType.refreshData;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Asks the host for one save entry by key; 5 bytes, answered by SSendAllData. Sent unreliably,
    /// so a lost request gets no reply.
    /// </summary>
    public void SRequestData(int _key) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 4];
        _bytes[0] = (byte)msgType.requestData; _byteIndex++;
        BitConverter.GetBytes(_key).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// One-byte request; only the host reacts, by starting the lobby's SendStartStuff coroutine.
    /// </summary>
    public void SAskStartStuff() {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1];
        _bytes[0] = (byte)msgType.askStartstuff;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// 16 bytes: item ID and stored, equipped and picked-up flags; the receiver also passes the
    /// sender ID to UpdInventory.
    /// </summary>
    public void SInventory(int _itemid,bool _stored,bool _equipped,bool _pickedup) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1+8+ 4+1+1+1];
        _bytes[0] = (byte)msgType.inventory; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_itemid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_stored).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_equipped).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_pickedup).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// 21 bytes: item ID, an int and a float ammo value.
    /// </summary>
    public void SAmmo(int _id,int _iammo,float _fammo) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4 ];
        _bytes[0] = (byte)msgType.ammo; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_iammo).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_fammo).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Push on an item: direction and position floats, 37 bytes, sent unreliably.
    /// </summary>
    public void SPush(int _id, Vector3 _dir, Vector3 _pos) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1+8+4+12+12];
        _bytes[0] = (byte)msgType.push; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_dir.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_dir.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_dir.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Weapon state, 31 bytes, with 1-byte flags and 4-byte values interleaved: ID, reload flag, a
    /// float, magazine flag and three ints. The receiver's offsets depend on this exact mix of
    /// field widths.
    /// </summary>
    public void SWeapon(int _id,bool _nowReloading,float _fr,bool _hasmag,int _bbgunPower,int _revolverBullets, int _cylinderRotated) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 +1+4+ 1 + 4 + 4+4 ];
        _bytes[0] = (byte)msgType.weapon; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_nowReloading).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_fr).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_hasmag).CopyTo(_bytes, _byteIndex); _byteIndex += 1;
        BitConverter.GetBytes(_bbgunPower).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_revolverBullets).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_cylinderRotated).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// 21 bytes: weapon ID and two sound ints.
    /// </summary>
    public void SWeaponShot(int _id,int _soundType, int _sound) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.weaponShot; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_soundType).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_sound).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// Sound event, 53 bytes: world position offset by coord into 8-byte slots, then sound enum as
    /// int, clip, volume, pitch and priority. The byte cast limits the priority to 0–255; it is
    /// written as a two-byte short into a four-byte slot whose other bytes stay zero, and the
    /// receiver reads that slot as an Int32.
    /// </summary>
    public void SSound(Vector3 _pos, soundenum _soundenum, int _clip, float _volume, float _pitch,int _priority) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 3*8 + 4 + 4 + 4 + 4 + 4];
        _bytes[0] = (byte)msgType.soundplay; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.x + _pos.x).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.y + _pos.y).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(-mainscript.M.mainWorld.coord.z + _pos.z).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes((int)_soundenum).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_clip).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_volume).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_pitch).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes((short)(byte)_priority).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// Spray colour: ID, colour ID and r, g, b, a floats; 33 bytes.
    /// </summary>
    public void SSprayColor(int _id,int _cid, Color _color) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4 + 4 + 4 * 4];
        _bytes[0] = (byte)msgType.color; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_cid).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_color.r).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_color.g).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_color.b).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        BitConverter.GetBytes(_color.a).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }
    
    /// <summary>
    /// 13 bytes with the item ID; received by RBroke, which is called directly from ReadMessage and
    /// skips the sender ID without checking it.
    /// </summary>
    public void SBroke(int _id) {
        int _byteIndex = 0;
        byte[] _bytes = new byte[1 + 8 + 4];
        _bytes[0] = (byte)msgType.broke; _byteIndex++;
        BitConverter.GetBytes((ulong)SteamUser.GetSteamID()).CopyTo(_bytes, _byteIndex); _byteIndex += 8;
        BitConverter.GetBytes(_id).CopyTo(_bytes, _byteIndex); _byteIndex += 4;
        Send(_bytes, EP2PSend.k_EP2PSendReliable);
    }

    /// <summary>
    /// Routing rule for every broadcast: the host sends to each lobby member except itself, a
    /// client sends only to the lobby owner, who relays it through RGeneralSyncMessage or RVoice.
    /// </summary>
    public void Send(byte[] _bytes,EP2PSend sendType) {
        if (lobby.isServer) {
            // The member count is queried on every pass, so the list is read live from Steam.
            for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(lobby.lobbyID); i++) {
                CSteamID clientId = SteamMatchmaking.GetLobbyMemberByIndex(lobby.lobbyID, i);
                if (clientId != SteamUser.GetSteamID()) {
                    SteamNetworking.SendP2PPacket(clientId, _bytes, (uint)_bytes.Length, sendType);
                }
            }
        } else {
            SteamNetworking.SendP2PPacket(SteamMatchmaking.GetLobbyOwner(lobby.lobbyID), _bytes, (uint)_bytes.Length, sendType);
        }
    }

    /// <summary>
    /// Answers a ping from any peer with a pingback to that peer.
    /// </summary>
    public void RPing(CSteamID _id) {
        SPingBack(_id);
    }

    /// <summary>
    /// Ignored unless hosting or joined. Turns the seconds elapsed since SPing into milliseconds
    /// and publishes them as this member's "ping" lobby data with at least two digits: 0.0423 s
    /// becomes 42.3 ms, stored as "42"; 0.0056 s becomes "06". The player list is then refreshed.
    /// </summary>
    public void RPingBack(CSteamID _id) {
        if(!lobby.isServer && !lobby.isJoined) { return; }
        pingTime = (Time.realtimeSinceStartup - pingTime) * 1000;
        SteamMatchmaking.SetLobbyMemberData(lobby.lobbyID, "ping", pingTime.ToString("00"));
        lobby.UpdPlayersList();
    }

    /// <summary>
    /// Rebuilds the UTF-16 message from the bytes after the tag, the reverse of SChat, and passes
    /// it with the transport sender to the lobby. A 5-byte packet gives (5 - 1) / 2 = 2 characters.
    /// </summary>
    public void RChat(CSteamID _id, byte[] _bytes) {
        char[] Chars = new char[(_bytes.Length-1) / 2];
        Buffer.BlockCopy(_bytes, 1, Chars, 0, _bytes.Length - 1);

        lobby.GotMessage(_id, new string(Chars, 0, Chars.Length));
    }

    public void RChatFwd(CSteamID _id, byte[] _bytes) {
        char[] Chars = new char[(_bytes.Length - 1) / 2];
        Buffer.BlockCopy(_bytes, 1, Chars, 0, _bytes.Length - 1);

        lobby.GotMessageFwd(_id, new string(Chars, 0, Chars.Length));
    }

    /// <summary>
    /// Common receiver for messages that carry a sender ID at bytes 1–8. Own echoes are dropped. On
    /// the host, a message is also dropped if it came from the host itself or if the embedded ID
    /// differs from the Steam transport sender; accepted ones are relayed to everyone else before
    /// being applied. The type then picks a branch that reads the fields in the exact order the
    /// matching S method wrote them.
    /// </summary>
    public void RGeneralSyncMessage(CSteamID _id, byte[] _bytes,msgType _type) {
        int _byteIndex = 1;
        // Sender ID embedded by the builder; compared below with both this machine's ID and the
        // transport-level id.
        CSteamID _sid = (CSteamID)BitConverter.ToUInt64(_bytes, _byteIndex); _byteIndex += 8;
        if(_sid == SteamUser.GetSteamID()) {
            return;
        }
        if (lobby.isServer && (_id == SteamUser.GetSteamID() || _sid != _id)) {
            return;
        }
        if (lobby.isServer) {
            // Relaying comes before the loaded-world check, so a host that has no game world
            // loaded still passes messages on.
            ForwardMessageU(_sid, _bytes);
        }
        // Nothing below runs until both the main game object and save data exist.
        if (mainscript.M == null || savedatascript.d==null) {
            return;
        }
        if (_type == msgType.playerPosUpd) {
            // The sitting flag picks the frame: seated positions are seat-local and taken as they
            // are, while on-foot positions get this machine's coord added back. The doubles are
            // narrowed to float for the Vector3.
            bool _issit = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            Vector3 _pos;
            if(_issit) {
                _pos.x = (float)BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.y = (float)BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.z = (float)BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            } else {
                _pos.x = (float)(mainscript.M.mainWorld.coord.x + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
                _pos.y = (float)(mainscript.M.mainWorld.coord.y + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
                _pos.z = (float)(mainscript.M.mainWorld.coord.z + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
            }
            Vector3 _rot;
            _rot.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            _rot.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            _rot.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;

            // int.MaxValue in these two slots means not seated, as written by SPlayerPosUpd.
            int _seatsaveid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _seatid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;

            float _duck = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            syncplayer.AddOrUpdOne(_sid, _pos, _rot,_issit,_seatsaveid,_seatid,_duck);
        }  else if (_type == msgType.itemPosUpd) {
            int _category = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _type2 = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _itemId = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            doublecoord _pos;
            _pos.x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            _pos.y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            _pos.z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            Vector3 _rot;
            _rot.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            _rot.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            _rot.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.UpdOrSpawnItem(_category, _type2, _itemId, _pos, _rot);
        } else if (_type == msgType.playerLook) {
            playermodeloutfitscript _plok= syncplayer.PlayerOutfit(_sid);
            if (_plok!=null) {
                int _selchar = (int)BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
                // Rejects an out-of-range character index or a packet too short for 13 bytes per
                // segment of that character, so the loop below cannot read past the end. With 10
                // segments, at least 130 bytes must remain after the index.
                if (_selchar < 0 || _selchar >= _plok.characters.Length || _bytes.Length - _byteIndex < 13 * _plok.characters[_selchar].ch.segments.Length) {
                    return;
                }
                _plok.selectedCharacter = _selchar;
                for (int i = 0; i < _plok.characters[_selchar].ch.segments.Length; i++) {
                    _plok.characters[_selchar].ch.segments[i].BEnabled = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
                    // Starts as (1, 0, 1, 1); r, g and b are overwritten from the packet, so only
                    // the alpha of 1 carries over.
                    Color _segColor = new Color(1, 0, 1, 1);
                    _segColor.r = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
                    _segColor.g = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
                    _segColor.b = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
                    _plok.characters[_selchar].ch.segments[i].Ccolor = _segColor;
                }
                // Tags the outfit with the sender's ID before Refresh rebuilds it.
                _plok.steamID = _sid;
                _plok.Refresh(true);
            }
        } else if (_type == msgType.playerAnimUpd) {
            Vector3 hh; hh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; hh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;hh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 lh; lh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; lh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; lh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rh; rh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 ll; ll.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; ll.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; ll.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rl; rl.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rl.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rl.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 pp; pp.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; pp.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; pp.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rhh; rhh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rhh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rhh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rlh; rlh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rlh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rlh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rrh; rrh.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rrh.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rrh.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rll; rll.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rll.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rll.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rrl; rrl.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rrl.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rrl.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 rp; rp.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rp.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; rp.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;

            bool zoom = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;

            syncplayer.UpdAnim(_sid, hh, lh, rh, ll, rl, pp, rhh, rlh, rrh, rll, rrl, rp,zoom);
        } else if (_type == msgType.claim) {
            int id = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool cl = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex ++;
            sync.Claim(id, cl);
        }  else if (_type == msgType.velocity) {
            int id = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 vel; vel.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; vel.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; vel.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 angvel; angvel.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; angvel.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; angvel.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.VelocityUpd(id, vel, angvel);
        } else if (_type == msgType.partcondition) {
            int pi = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int pp = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int state = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int state2 = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int state3 = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int rt = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float r = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float g = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float b = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.PartConditionUpd(pi, pp, state, state2, state3, rt, r, g, b);
        } else if (_type == msgType.partslot) {
            int id = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            // Length decides the meaning: a 21-byte SCrafted packet has 8 bytes left here and
            // starts the craft coroutine, while a 13-byte SUnCrafted packet has none and uncrafts.
            if(_byteIndex < _bytes.Length) {
                int pid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
                int spi = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
                // PartSlotCraft is a coroutine, so it runs through StartCoroutine on this
                // component; UpdAttachable below is started the same way.
                StartCoroutine(sync.PartSlotCraft(id,pid,spi));
            } else {
                sync.PartSlotUnCraft(id);
            }
        }  else if (_type == msgType.usable) {
            // The flag written by the two SUsable overloads chooses between three doubles for a
            // world usable and an item ID; the unused one stays at its default of zero.
            bool _world = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            int itemid = 0;
            doublecoord _pos = new doublecoord();
            if(_world) {
                _pos.x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            } else {
                itemid= BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            }
            int _usableId = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float _xr = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float _yr = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float _s = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            if (_world) {
                sync.UsableUpd(_pos, _usableId,  _xr,_yr,_s);
            } else {
                sync.UsableUpd(itemid, _usableId,  _xr, _yr, _s);
            }
        } else if (_type == msgType.fluid) {
            List<mainscript.fluidenum> _fl = new List<mainscript.fluidenum>();
            List<float> _flW = new List<float>();
            bool _world = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            int itemid = 0;
            doublecoord _pos = new doublecoord();
            if (_world) {
                _pos.x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            } else {
                itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            }
            int tankid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
             // No count is sent, so fluid pairs are read until the packet ends; each pass consumes
             // 8 bytes.
             for (;_byteIndex<_bytes.Length;) {
                _fl.Add((mainscript.fluidenum)BitConverter.ToInt32(_bytes, _byteIndex)); _byteIndex += 4;
                _flW.Add(BitConverter.ToSingle(_bytes, _byteIndex)); _byteIndex += 4;
             }
            if (_world) {
                sync.FluidUpdate(_pos, tankid,_fl,_flW);
            } else {
                sync.FluidUpdate(itemid, tankid, _fl, _flW);
            }
        }  else if (_type == msgType.tankcap) {
            bool _world = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1; 
            int itemid = 0;
            doublecoord _pos = new doublecoord();
            if (_world) {
                _pos.x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
            } else {
                itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            }
            int _capid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float _valve = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            if (_world) {
                sync.TankCapUpdate(_pos, _capid, _valve);
            } else {
                sync.TankCapUpdate(itemid, _capid, _valve);
            }
        }  else if (_type == msgType.carfloats) {
            int carid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float steer = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float horn = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float gas = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float brake = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float clutch = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float _bikegas = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.CarUpdate(_sid, carid, steer, horn, gas, brake, clutch, _bikegas);
        } else if (_type == msgType.carhandbrake) {
            int carid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float handbrake = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.CarUpdateHandbrake(carid, handbrake);
        } else if (_type == msgType.carlamps) {
            int carid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int lamp = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int interiorlamp = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.CarUpdateLamps(carid, lamp, interiorlamp);
        } else if (_type == msgType.cargears) {
            int carid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int gear = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.CarUpdateGear(carid, gear);
        }  else if (_type == msgType.carignition) {
            int carid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool ignition = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            bool start = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            float rpm = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.CarUpdateIgnition(carid, ignition,start,rpm);
        } else if (_type == msgType.flashlight) {
            bool _world = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            int idinbuildingorall = 0;
            doublecoord _pos = new doublecoord();
            if (_world) {
                _pos.x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                _pos.z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8;
                // In the world form this int follows the coordinates; in the item form it is the
                // item ID, so one variable carries either.
                idinbuildingorall = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            } else {
                idinbuildingorall= BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            }
            bool ON = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            // Every remaining byte is one broken flag; the division by one just means one byte per
            // flag.
            bool[] br = new bool[(_bytes.Length - _byteIndex) / 1]; for(int i = 0; i < br.Length; i++) { br[i] = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex++; }
            if (_world) {
                sync.UpdFlashlight(_pos,idinbuildingorall,ON, br);
            } else {
                sync.UpdFlashlight(idinbuildingorall, ON, br);
            }
        } else if (_type == msgType.attachable) {
            int _itemId = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool _attached = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            bool _hasColliderOrTarget = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            bool _colliderOrTarget = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            int _colliderOrTargetId = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _attachedID = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _pos; _pos.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            StartCoroutine(sync.UpdAttachable(_itemId, _attached, _hasColliderOrTarget, _colliderOrTarget, _colliderOrTargetId, _attachedID, _pos));
        }  else if (_type == msgType.bus) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int doorscount = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            // The count is checked against the bytes left, two per door. A 23-byte packet leaves 6
            // bytes after the header, so up to 3 doors are accepted; a negative or larger count
            // drops the message.
            if (doorscount < 0 || doorscount > (_bytes.Length - _byteIndex) / 2) {
                return;
            }
            bool[] o = new bool[doorscount];
            bool[] s = new bool[doorscount];
            for (int i=0;i<doorscount;i++) {
                o[i] = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex++;
                s[i] = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex++;
            }
            sync.UpdBus(itemid, o , s);
        } else if (_type == msgType.licenseplate) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int l = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            // Each char takes two bytes, so the count may not exceed half of what remains;
            // negative counts are dropped as well.
            if (l < 0 || l > (_bytes.Length - _byteIndex) / 2) {
                return;
            }
            string str = "";
            for (int i = 0; i < l; i++) {
                str = str + BitConverter.ToChar(_bytes, _byteIndex).ToString();
                _byteIndex += 2;
            }
            sync.UpdLicensePlate(itemid, str);
        } else if (_type == msgType.radio) {
            int _idinbuilding = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool _on = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            float _volume = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float _freq = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            bool _am = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            sync.UpdRadio(_idinbuilding, _on, _volume, _freq, _am);
        }  else if (_type == msgType.rndType) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int rid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int rt = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.UpdRndType(itemid, rid, rt);
        } else if (_type == msgType.food) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int index = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float hp = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            bool ate = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            sync.UpdFood(itemid, index, hp, ate);
        } else if (_type == msgType.inventory) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool stored = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            bool equipped = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            bool pickedup = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            sync.UpdInventory(_sid, itemid, stored, equipped, pickedup);
        } else if (_type == msgType.removeItem) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.RemoveItem(itemid);
        } else if (_type == msgType.askPlayerLook) {
            // Answers an askPlayerLook by sending this player's own outfit, when a game is loaded.
            if (mainscript.M != null) {
                mainscript.M.player.outfit.SendForMulti();
            }
        } else if (_type == msgType.localPos) {
            int _parentId = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _icategory = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _prefabid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _iid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _pos; _pos.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _rotForward; _rotForward.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _rotForward.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _rotForward.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _rotUp; _rotUp.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _rotUp.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _rotUp.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.UpdLocalPos(_parentId, _icategory, _prefabid, _iid, _pos, _rotForward, _rotUp);
        }  else if (_type == msgType.ammo) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int iammo = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float fammo = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.UpdAmmo(itemid, iammo, fammo);
        } else if (_type == msgType.push) {
            int itemID = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _dir; _dir.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _dir.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _dir.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            Vector3 _pos; _pos.x = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.y = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _pos.z = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.Push(itemID, _dir, _pos);
        }  else if (_type == msgType.weapon) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            bool nowreload = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            float _fr = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            bool _hasmag= BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex += 1;
            int _bbgunpower = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _revolverbullets = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _cylinderRotated = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.Weapon(itemid, nowreload, _fr,_hasmag,_bbgunpower, _revolverbullets, _cylinderRotated);
        }  else if (_type == msgType.weaponShot) {
            int itemid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int soundType = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int sound = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            sync.WeaponShot(itemid, soundType, sound);
        }  else if (_type == msgType.color) {
            int sprayid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int cid = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            Color _c; _c.r = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _c.g = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4; _c.b = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;_c.a = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            sync.Color(sprayid,cid, _c);
        }  else if (_type == msgType.dmgPlayer) {
            ulong targetid = BitConverter.ToUInt64(_bytes, _byteIndex); _byteIndex += 8;
            // Every peer receives the damage message; only the one whose ID matches the target
            // reads the amount and applies it to the local player's survival state.
            if ((CSteamID)targetid == SteamUser.GetSteamID()) {
                float _dmg = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
                mainscript.M.player.survival.Damage(_dmg, true);
            }
        } else if (_type == msgType.soundplay) {
            Vector3 _pos;
            // Position rebuilt by adding this machine's coord to the offset written by SSound,
            // then narrowed to float.
            _pos.x = (float)(mainscript.M.mainWorld.coord.x + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
            _pos.y = (float)(mainscript.M.mainWorld.coord.y + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
            _pos.z = (float)(mainscript.M.mainWorld.coord.z + BitConverter.ToDouble(_bytes, _byteIndex)); _byteIndex += 8;
            int _type2 = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            int _clip = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            float _vol = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            float _pitch = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
            // Reads the four-byte priority slot that SSound filled with a two-byte short and two
            // zero bytes.
            int _prior = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            soundMainScript.s.PlaySound(_pos, (soundenum)_type2, _clip, _vol,_pitch, _prior);
        }
    }

    /// <summary>
    /// Spawn positions skip RGeneralSyncMessage because they carry no sender ID; ReadMessage sends
    /// them here only on non-host peers.
    /// </summary>
    public void RSpawnPos(byte[] _bytes) {
        int _byteIndex = 1;

        if (mainscript.M == null || savedatascript.d == null) {
            return;
        }
        bool _fo = BitConverter.ToBoolean(_bytes, _byteIndex); _byteIndex++;
        // A false flag from SSpawnPos is ignored once a spawn position has been set; a true flag
        // always moves the player.
        if(!_fo && gotSpawnPos) {
            return;
        }
        double _x = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8; 
        double _y = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8; 
        double _z = BitConverter.ToDouble(_bytes, _byteIndex); _byteIndex += 8; 
        // Same offset rule as the other world positions: the received values are offsets from
        // coord, so this machine's coord is added back.
        mainscript.M.player.transform.position = new Vector3(
            (float)(mainscript.M.mainWorld.coord.x + _x),
            (float)(mainscript.M.mainWorld.coord.y + _y),
            (float)(mainscript.M.mainWorld.coord.z + _z));
        gotSpawnPos = true;
    }

    /// <summary>
    /// Radio playlists from SRadioChannel; there is no sender field, so the two counts start right
    /// after the tag.
    /// </summary>
    public void RRadioChannel(byte[] _bytes) {
        int _byteIndex = 1;
        if (mainscript.M == null || savedatascript.d == null) {
            return;
        }
        int _lf = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4; 
        int _la = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
        // Counts must be non-negative and fit the remaining bytes at 8 bytes per pair. The sum is
        // widened to long so large counts cannot overflow: two counts of 2^28 would wrap in int
        // arithmetic, but as long they give 4,294,967,296 bytes and are rejected.
        if (_lf < 0 || _la < 0 || ((long)_lf + _la) * 8 > _bytes.Length - _byteIndex) {
            return;
        }
        int[] fm = new int[_lf];
        float[] fmt = new float[_lf];
        for(int i = 0; i < _lf; i++) {
            fm[i] = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            fmt[i] = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
        }
        int[] am = new int[_la];
        float[] amt = new float[_la];
        for (int i = 0; i < _la; i++) {
            am[i] = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
            amt[i] = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
        }
        mainscript.M.RadioChannelFromMultiplayerUpd(fm, fmt, am, amt);
    }

    /// <summary>
    /// Skips tag and sender ID without comparing them, then passes the item ID to sync.Broke; the
    /// host does not relay this type.
    /// </summary>
    public void RBroke(byte[] _bytes) {
        if (mainscript.M == null || savedatascript.d == null) {
            return;
        }
        int _byteIndex = 1+8;
        int id = BitConverter.ToInt32(_bytes, _byteIndex); _byteIndex += 4;
        sync.Broke(id);
    }

    /// <summary>
    /// Voice follows the same sender checks and host relaying as RGeneralSyncMessage, then hands
    /// the packet and the offset just past the sender ID, 9, to the lobby's voice playback.
    /// </summary>
    public void RVoice(CSteamID _id, byte[] _bytes) {
        int _byteIndex = 1;
        CSteamID _sid = (CSteamID)BitConverter.ToUInt64(_bytes, _byteIndex); _byteIndex += 8;
        if (_sid == SteamUser.GetSteamID()) {
            return;
        }
        if (lobby.isServer && (_id == SteamUser.GetSteamID() || _sid != _id)) {
            return;
        }
        if (lobby.isServer) {
            ForwardMessageU(_sid, _bytes);
        }
        if (mainscript.M == null || savedatascript.d == null) {
            return;
        }
        lobby.VoiceChatReceive(_sid, _bytes, _byteIndex);
    }

    /// <summary>
    /// Empty handler: itemRBUpd packets are read from the queue and discarded.
    /// </summary>
    public void RItemRBUpd(CSteamID _id, byte[] _bytes) {
    }

    public void RItemDataUpd(CSteamID _id, byte[] _bytes) {
    }

    /// <summary>
    /// Only reached on non-host peers. Adds the gap between the received time and the local
    /// napszak.t to napszak.tekeres.
    /// </summary>
    public void RTime(CSteamID _id, byte[] _bytes) {
        int _byteIndex = 1 + 8;
        float f = BitConverter.ToSingle(_bytes, _byteIndex); _byteIndex += 4;
        mainscript.M.napszak.tekeres += f - mainscript.M.napszak.t;
    }

    /// <summary>
    /// Host relay: sends the packet reliably to every lobby member except the original sender,
    /// whatever send type it arrived with.
    /// </summary>
    public void ForwardMessageU(CSteamID _id, byte[] _bytes) {
        for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(lobby.lobbyID); i++) {
            CSteamID clientId = SteamMatchmaking.GetLobbyMemberByIndex(lobby.lobbyID, i);
            if (_id != clientId) {
                SendP2P(clientId, _bytes, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Drains every queued packet each frame. A packet that fails to read is skipped; otherwise its
    /// first byte is cast to msgType and dispatched.
    /// </summary>
    public void ReadMessage() {
        uint _messageSize = 0; uint _bread = 0; CSteamID id;
        while (SteamNetworking.IsP2PPacketAvailable(out _messageSize)) {
            // Buffer sized from the size Steam reports for the next packet; ReadP2PPacket fills it
            // and reports the sender's ID.
            byte[] _bytes = new byte[_messageSize];
            if (!SteamNetworking.ReadP2PPacket(_bytes, _messageSize, out _bread, out id)) { continue; }
            msgType _type = (msgType)_bytes[0];

            // Password gate, active only on the host while its password field has text. A password
            // packet is decoded like chat and compared; a match records the sender and answers
            // with passwordOk, and a mismatch is dropped without a reply. Any other message from a
            // sender not yet recorded is dropped, including pings and chat.
            if (lobby.isServer && lobby.IF_Password.text.Length > 0) {
                if (_type == msgType.password) {
                    char[] Chars = new char[(_bytes.Length - 1) / 2];
                    Buffer.BlockCopy(_bytes, 1, Chars, 0, _bytes.Length - 1);
                    if (new string(Chars, 0, Chars.Length) == lobby.IF_Password.text) {
                        hasCorrectPassword.Add(id);
                        byte[] _bytes2 = new byte[1]; _bytes2[0] = (byte)msgType.passwordOk;
                        SendP2P(id, _bytes2, EP2PSend.k_EP2PSendReliable);
                        continue;

                    } else {
                        continue;
                    }
                }

                if (!hasCorrectPassword.Contains(id)) { continue; }
            }

            switch (_type) {
                case msgType.ping: RPing(id); break;
                case msgType.pingback: RPingBack(id); break;
                case msgType.chat: RChat(id, _bytes); break;
                case msgType.chatfwd: RChatFwd(id, _bytes); break;
                case msgType.voiceChat: RVoice(id, _bytes); break;
                case msgType.passwordOk: lobby.PasswordOK(); break;
                // Only clients react to refreshData; the host skips it.
                case msgType.refreshData: if (!lobby.isServer) { lobby.RefreshDataFromServer(); } break;
                // Only the host answers data requests.
                case msgType.requestData: if (lobby.isServer) { SSendAllData(_bytes); } break;
                case msgType.askStartstuff:if (lobby.isServer) { StartCoroutine(lobby.SendStartStuff()); } break;
                // Sender-tagged sync types all go through RGeneralSyncMessage, which relays them
                // on the host and applies them locally.
                case msgType.playerPosUpd: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.playerLook: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.askPlayerLook: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.playerAnimUpd: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                // Spawn positions apply only on clients.
                case msgType.spawnPos: if (!lobby.isServer) { RSpawnPos(_bytes); } break;
                case msgType.inventory: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.itemPosUpd: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.localPos: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.claim: RGeneralSyncMessage(id, _bytes,(msgType)_type); break;
                case msgType.velocity: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.partcondition: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.partslot: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.usable: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.fluid: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.tankcap: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.carfloats: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.carhandbrake: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.carlamps: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.cargears: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.carignition: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.flashlight: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.attachable: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.bus: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.licenseplate: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.radio: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.rndType: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.food: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.ammo: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.push: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.weapon: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.weaponShot: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.color: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.dmgPlayer: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;
                case msgType.soundplay: RGeneralSyncMessage(id, _bytes, (msgType)_type); break;

                
                // radioChannel and broke go to their own decoders, which skip the sender checks
                // and host relaying of RGeneralSyncMessage.
                case msgType.radioChannel: RRadioChannel(_bytes); break;
                case msgType.broke: RBroke(_bytes); break;
                case msgType.itemRBUpd: RItemRBUpd(id, _bytes);break;
                case msgType.itemDataUpd: RItemDataUpd(id, _bytes);break;
                case msgType.removeItem: RGeneralSyncMessage(id, _bytes, (msgType)_type);break;

                // Time packets are applied only on clients.
                case msgType.time: if (!lobby.isServer) { RTime(id, _bytes); } break;

                // Also catches password packets when the gate above is inactive, since no case
                // handles that type.
                default: Debug.Log("CLOG Unknown Message Type: " + _type); break;
            }

            }
    }

    /// <summary>
    /// Local clock formatted with a trailing space, for example "[14:05:09] ".
    /// </summary>
    public string STime() {
        return DateTime.Now.ToString("[HH:mm:ss] ");
    }

}
