/*
 * Drives the Steam lobby, chat and voice overlay for multiplayer. FStart registers the Steamworks
 * callbacks, and from then on lobby creation, listing, entry and membership changes arrive through
 * OnCreatedLobby, OnListedLobbies, OnLobbyEnter and OnLobbyChange. The shared flags isServer,
 * isJoined, lobbyID and the password-state booleans connect these callbacks to the UI handlers.
 * Update reads those flags each frame while Steam is up to show or hide panels, buttons and the
 * password dialog. Chat text and voice packets pass through sns.s in both directions, and the host
 * relays client messages to everyone. Player options live in a multiplayerSettings object that is
 * saved to and loaded from a JSON file.
 */
using System;
using static ls;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class snl : MonoBehaviour
{
    // Main screen related
    public Canvas mpcanv;

    // Lobbies
    public GameObject PrefabLobby;
    public List<GameObject> GLobbies;
    public RectTransform PrefabLobbyRectTransform;
    public RectTransform LobbyContent;

    /// <summary>
    /// Only PressedSpawnType assigns this, so it starts as nearHost, the first enum value.
    /// </summary>
    startSpawnType startSpawn;
    public GameObject GServerStuff;
    public bool isServer;
    /// <summary>
    /// Lobby visibility chosen in the UI. FStart sets it to public and PressedLobbyType cycles it;
    /// CreateLobby and SetLobbyType use it.
    /// </summary>
    public ELobbyType LobbyType;
    public Text TLobbyType;
    public Text TSpawnType;
    public InputField IF_MaxPlayers;
    public InputField IF_LobbyName;
    public InputField IF_Password;

    // Players
    public GameObject PrefabPlayer;
    public List<GameObject> GPlayers;
    public RectTransform PrefabPlayersRectTransform;
    public RectTransform PlayersContent;
    public bool isJoined;
    public Text TPlayersList;
    public Text TPlayersListChat;

    // Client version
    public Text TLobbyName;
    public Text TSpawnTypeClient;
    public Text TMaxPlayers;
    public Text TCLobbyType;

    public GameObject GPassword;
    public GameObject GPasswordOkButton;
    public GameObject GPasswordWaiting;
    public GameObject GPasswordWrong;
    public bool hasSelectedLobby;
    /// <summary>
    /// Set by PressedJoin on a locked lobby. While it is true, OnLobbyEnter sends a password
    /// instead of joining, and Update shows the password dialog.
    /// </summary>
    public bool clickedJoinToPasswordLobby;
    /// <summary>
    /// True from the moment the password is sent until it is accepted or the 5-second wait ends.
    /// </summary>
    public bool sentPassword;
    public bool wrongpassword;
    public bool acceptedPassword;

    /// <summary>
    /// Returns without doing anything until SteamManager reports initialization; started is only
    /// set once Steam is available. The Callback objects are kept in fields because Steamworks.NET
    /// unregisters a callback once its Callback object is garbage-collected. When isServer is
    /// false, ChangedMaxPlayers only normalises the field value here.
    /// </summary>
    public void FStart()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        started = true;
        IF_LobbyName.text = SteamFriends.GetPersonaName();
        LobbyType = ELobbyType.k_ELobbyTypePublic;
        TLobbyType.text = l.g(w.xpublic);

        CallbackLobbyCreated = Callback<LobbyCreated_t>.Create(OnCreatedLobby);
        CallbackLobbyListed = Callback<LobbyMatchList_t>.Create(OnListedLobbies);
        CallbackLobbyChanged = Callback<LobbyChatUpdate_t>.Create(OnLobbyChange);
        CallbackLobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEnter);
        ChangedMaxPlayers();

        StartCoroutine(DoCheckPing());

        LoadSettings();
    }
    /// <summary>
    /// Endless loop that calls sns.s.SPing every 5 seconds of real time, unaffected by
    /// Time.timeScale. It ends only when Unity stops the coroutine along with this component.
    /// </summary>
    IEnumerator DoCheckPing()
    {
        while (true)
        {
            sns.s.SPing();
            yield return new WaitForSecondsRealtime(5f);
        }
    }

    /// <summary>
    /// Member count seen at the previous OnLobbyChange. It is compared with the new count to choose
    /// between the left and joined chat lines.
    /// </summary>
    int lastPlayers;
    /// <summary>
    /// Value clamped by ChangedMaxPlayers to 2..250 and passed to CreateLobby.
    /// </summary>
    int maxPlayers;
    private Callback<LobbyEnter_t> CallbackLobbyEnter;

    public bool joining;
    private Callback<LobbyMatchList_t> CallbackLobbyListed;
    /// <summary>
    /// Lobby currently hosted or joined. OnCreatedLobby and OnReallyJoin set it, and it keeps its
    /// last value after PressedDisconnect.
    /// </summary>
    public CSteamID lobbyID;
    private Callback<LobbyCreated_t> CallbackLobbyCreated;
    private Callback<LobbyChatUpdate_t> CallbackLobbyChanged;
    public GameObject BJoin;
    public GameObject BDisconnect;
    public GameObject BCreate;
    public GameObject GMainScreen;
    public GameObject GChatScreen;
    public GameObject GSettingsScreen;
    public GameObject GLobbyMainScreen;
    public GameObject GLobbyServerScreen;
    public GameObject GLobbyCLientScreen;
    public GameObject GMessage;
    public GameObject GChatRed;
    public GameObject GMicrophone;

    // Settings
    public Toggle TNotification;
    public Toggle TAutoShow;
    public Toggle TAutoHide;
    public Toggle TShowNames;
    public Toggle TVoiceChat;
    public Slider SSize;
    public RectTransform mainRect;
    public bool newMessage;
    public bool mainOpen;
    public bool chatOpen;
    public bool windowFocused;
    public bool voiceChatting;
    public bool lastVoiceChatting;
    public Color CFocused;
    public Color CDeFocused;
    public Image IFocus;
    public InputField IF_Chat;

    // Chat
    public float lastNewTime;
    /// <summary>
    /// Runs on any lobby membership update. If Steam now reports this user as owner, the client
    /// promotes itself to server and starts publishing the player count. Example: lastPlayers 3
    /// with 2 members now writes the left line; 3 with 4 writes the joined line; equal counts write
    /// nothing.
    /// </summary>
    public void OnLobbyChange(LobbyChatUpdate_t _upd)
    {
        Debug.Log("CLOG OnLobbyChange");
        if (!isServer && SteamMatchmaking.GetLobbyOwner(lobbyID) == SteamUser.GetSteamID())
        {
            isServer = true;
        }
        if (isServer)
        {
            // OnListedLobbies shows the "players" value in other users' lobby lists, so the host
            // refreshes it on every membership change.
            SteamMatchmaking.SetLobbyData(lobbyID, "players", SteamMatchmaking.GetNumLobbyMembers(lobbyID) + "");
            // Pulls the stored name back into the name field, so a newly promoted host edits the
            // existing name rather than its own persona name.
            IF_LobbyName.text = SteamMatchmaking.GetLobbyData(lobbyID, "name");
        }
        if (lastPlayers > SteamMatchmaking.GetNumLobbyMembers(lobbyID))
        {
            WriteToChat(l.g(w.xsomeoneleft));
        }
        else if (lastPlayers < SteamMatchmaking.GetNumLobbyMembers(lobbyID))
        {
            WriteToChat(l.g(w.xsomeonejoined));
        }
        UpdPlayersList();
        // Updated only after the comparison above, so the next call compares against this count.
        lastPlayers = SteamMatchmaking.GetNumLobbyMembers(lobbyID);
    }

    /// <summary>
    /// Where joining players are placed: SendStartStuff sends either the host's own position or
    /// playerSpawnStartPos.
    /// </summary>
    public enum startSpawnType
    {
        nearHost, atStart
    }
    /// <summary>
    /// Coroutine that pushes the host's world state out through sns.s; it does nothing when
    /// mainscript.M is null. Item positions, craft state and usable state each get their own pass
    /// followed by half a second of real time, so these batches go out about 0.5 s apart. The later
    /// passes run back to back in one frame, and the spawn position is sent last.
    /// </summary>
    public IEnumerator SendStartStuff()
    {
        if (mainscript.M != null)
        {
            sns.s.SAskPlayerLook();
            mainscript.M.player.outfit.SendForMulti();
            sns.s.SendTime(mainscript.M.napszak.t);

            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForcePosUpd(true);
            }
            yield return new WaitForSecondsRealtime(0.5f);

            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForceCraftUpd();
            }
            yield return new WaitForSecondsRealtime(0.5f);
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForceUsableUpd();
            }
            yield return new WaitForSecondsRealtime(0.5f);
            foreach (buildingscript build in savedatascript.d.buildings)
            {
                build.MultiSendAll();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForceAttachableUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForcePartConditionUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForceTanksUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ForceTankCapsUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.CarUpdMultiSendAll();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.FlashLightUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.BusDoorUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.LicensePlateUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.RadioUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.FoodUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.AmmoUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.WeaponUpd();
            }
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.ColorUpd();
            }
            mainscript.M.RadioChannelMultiplayerUpd();
            foreach (KeyValuePair<int, tosaveitemscript> item in savedatascript.d.toSaveStuff)
            {
                item.Value.RandomTypesUpd();
            }
            // nearHost sends the host's position minus mainWorld.coord. For example, a player at
            // (1010, 5, 20) with coord (1000, 0, 0) sends (10, 5, 20). atStart sends
            // playerSpawnStartPos unchanged.
            switch (startSpawn)
            {
                case startSpawnType.nearHost:
                    sns.s.SSpawnPos(mainscript.M.player.transform.position.x - mainscript.M.mainWorld.coord.x, mainscript.M.player.transform.position.y - mainscript.M.mainWorld.coord.y, mainscript.M.player.transform.position.z - mainscript.M.mainWorld.coord.z);
                    break;
                case startSpawnType.atStart:
                    sns.s.SSpawnPos(mainscript.M.playerSpawnStartPos.x, mainscript.M.playerSpawnStartPos.y, mainscript.M.playerSpawnStartPos.z);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Destroys each row GameObject before removing its list entry, then empties both text lists.
    /// UpdPlayersList calls this before rebuilding.
    /// </summary>
    public void ClearPlayersList()
    {
        while (GPlayers.Count > 0)
        {
            Destroy(GPlayers[0]);
            GPlayers.RemoveAt(0);
        }
        GPlayers.Clear();
        TPlayersList.text = "";
        TPlayersListChat.text = "";
    }
    
    /// <summary>
    /// The host rebuilds clickable rows from the prefab, one per lobby member, each showing the
    /// name and that member's "ping" data. A joined client instead refreshes the read-only text
    /// panel through RefreshDataFromServer. Both then rewrite the chat-side name list. With neither
    /// flag set, nothing changes.
    /// </summary>
    public void UpdPlayersList()
    {
        if (isServer)
        {
            GameObject GLobby;
            int i = 0;
            ClearPlayersList();
            for (int a = 0; a < SteamMatchmaking.GetNumLobbyMembers(lobbyID); a++)
            {
                GLobby = Instantiate(PrefabPlayer);
                GLobby.SetActive(true);
                GLobby.GetComponentInChildren<Text>().text = SteamFriends.GetFriendPersonaName(SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, a)) + " " + SteamMatchmaking.GetLobbyMemberData(lobbyID, SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, a), "ping") + "ms";
                GPlayers.Add(GLobby);
                RectTransform RekLobby = GLobby.GetComponent<RectTransform>();
                RekLobby.SetParent(PrefabPlayersRectTransform.parent, false);
                // Each clone starts at the prefab's position and moves down one row height per
                // index. With a 30-unit row and three members the offsets are 0, -30 and -60.
                RekLobby.localPosition += new Vector3(0f, -i * PrefabPlayersRectTransform.sizeDelta.y, 0f);
                // Copying the index into b gives each listener its own value. Capturing i, which
                // is declared outside the loop, would make every row report the final count.
                int b = i;
                GLobby.GetComponent<Button>().onClick.AddListener(delegate { PressedSelectPlayer(b); });
                i += 1;
            }
            // The content height leaves one spare row: three members at 30 units each give 120.
            PlayersContent.sizeDelta = new Vector2(PlayersContent.sizeDelta.x, (i + 1) * PrefabPlayersRectTransform.rect.height);
        }
        else if (isJoined)
        {
            RefreshDataFromServer();
        }
        if (isServer || isJoined)
        {
            TPlayersListChat.text = "";
            for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(lobbyID); i++)
            {
                TPlayersListChat.text += SteamFriends.GetFriendPersonaName(SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, i)) + "\n";
            }
        }
    }
    /// <summary>
    /// Non-numeric input falls back to 8, and the result is clamped to 2..250. The value is written
    /// back so the field shows what is actually used: "abc" gives 8, "1" gives 2, "300" gives 250.
    /// The host also applies it to the live lobby.
    /// </summary>
    public void ChangedMaxPlayers()
    {
        try
        {
            maxPlayers = int.Parse(IF_MaxPlayers.text);
        }
        catch
        {
            maxPlayers = 8;
        }
        if (maxPlayers < 2)
        {
            maxPlayers = 2;
        }
        if (maxPlayers > 250)
        {
            maxPlayers = 250;
        }
        IF_MaxPlayers.text = maxPlayers + "";
        Debug.Log("CLOG ChangedMaxPlayers: " + maxPlayers);
        if (isServer)
        {
            SteamMatchmaking.SetLobbyMemberLimit(lobbyID, maxPlayers);
            sns.s.SRefreshData();
        }
    }
    /// <summary>
    /// Only a 1 or 0 flag goes into lobby data, never the password text. OnListedLobbies and
    /// PressedJoin read that flag to decide whether to ask for a password.
    /// </summary>
    public void ChangedPassword()
    {
        if (isServer)
        {
            if (IF_Password.text.Length > 0)
            {
                SteamMatchmaking.SetLobbyData(lobbyID, "password", "1");
            }
            else
            {
                SteamMatchmaking.SetLobbyData(lobbyID, "password", "0");
            }
            sns.s.SRefreshData();
        }
    }
    /// <summary>
    /// Steam has already placed the user in the lobby when this runs. For a password lobby, the
    /// typed password goes to the owner by reliable P2P and the real join waits in
    /// WaitForPasswordAccept. Otherwise OnReallyJoin runs at once.
    /// </summary>
    public void OnLobbyEnter(LobbyEnter_t enter)
    {
        Debug.Log("CLOG OnLobbyEnter");
        if (clickedJoinToPasswordLobby)
        {
            // One leading byte is followed by two bytes per char. For example, "ab" gives a 5-byte
            // array: the value 5, then four bytes of character data.
            byte[] pass = new byte[1 + IF_Password.text.Length * 2];
            pass[0] = 5;
            Buffer.BlockCopy(IF_Password.text.ToCharArray(), 0, pass, 1, pass.Length - 1);//char = 2 byte
            // If the send itself fails, the join is reported as failed right away.
            if (sns.s.SendP2P(SteamMatchmaking.GetLobbyOwner((CSteamID)enter.m_ulSteamIDLobby), pass, EP2PSend.k_EP2PSendReliable))
            {
                sentPassword = true;
                acceptedPassword = false;
                StartCoroutine(WaitForPasswordAccept(enter));
            }
            else
            {
                CouldntJoin(enter);
            }
        }
        else
        {
            OnReallyJoin(enter);
        }
    }

    public bool started;

    /// <summary>
    /// Sets the flag that WaitForPasswordAccept polls. It is ignored unless this client is neither
    /// joined nor hosting and still has a password pending.
    /// </summary>
    public void PasswordOK()
    {
        if (!isJoined && !isServer && sentPassword)
        {
            acceptedPassword = true;
        }
    }

    /// <summary>
    /// Polls every frame for up to 5 seconds of unscaled time. Acceptance runs OnReallyJoin and
    /// ends the wait. A timeout, or cancel clearing clickedJoinToPasswordLobby, sets wrongpassword,
    /// which Update shows through GPasswordWrong.
    /// </summary>
    IEnumerator WaitForPasswordAccept(LobbyEnter_t enter)
    {
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime < 5f && clickedJoinToPasswordLobby)
        {
            if (acceptedPassword)
            {
                sentPassword = false;
                wrongpassword = false;
                OnReallyJoin(enter);
                yield break;
            }
            yield return null;
        }
        sentPassword = false;
        wrongpassword = true;
    }

    /// <summary>
    /// A successful enter counts only if the lobby's "seed" data parses as an int. Otherwise the
    /// failure goes to chat and isJoined stays false. A client passes the seed to mainmenuscript;
    /// the host only switches mainscript.M.multi on.
    /// </summary>
    public void OnReallyJoin(LobbyEnter_t enter)
    {
        joining = false;
        sentPassword = false;
        sns.s.gotSpawnPos = false;
        if (enter.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
        {
            lobbyID = (CSteamID)enter.m_ulSteamIDLobby;
            int seed;
            if (int.TryParse(SteamMatchmaking.GetLobbyData(lobbyID, "seed"), out seed))
            {
                Debug.Log("CLOG OnLobbyEnter Success");
                isJoined = true;
                WriteToChat(l.g(w.xsuccesjoinedlobby) + ": " + SteamMatchmaking.GetLobbyData(lobbyID, "name") + ", seed: " + seed);
                // Marks this member's "ping" as "--". UpdPlayersList prints it followed by "ms".
                SteamMatchmaking.SetLobbyMemberData(lobbyID, "ping", "--");
                if (!isServer)
                {
                    mainmenuscript.mainmenu.PressedJoinLobby(seed);
                }
                else
                {
                    mainscript.M.multi = true;
                }
            }
            else
            {
                Debug.Log("CLOG OnLobbyEnter Failed, couldn't get seed");
                WriteToChat(l.g(w.xcouldntjoinlobby) + ": " + SteamMatchmaking.GetLobbyData((CSteamID)enter.m_ulSteamIDLobby, "name") + ", reason: Couldn't Get Seed");
            }
        }
        else
        {
            CouldntJoin(enter);
        }
        // Runs on every outcome, so the lists reflect whatever state the flags now hold.
        UpdPlayersList();
    }

    /// <summary>
    /// Clears joining and writes the lobby name plus the raw enter response code to chat.
    /// </summary>
    public void CouldntJoin(LobbyEnter_t enter)
    {
        joining = false;
        Debug.Log("CLOG OnLobbyEnter Failed");
        WriteToChat(l.g(w.xcouldntjoinlobby) + ": " + SteamMatchmaking.GetLobbyData((CSteamID)enter.m_ulSteamIDLobby, "name") + ", reason: " + enter.m_EChatRoomEnterResponse);
    }
    /// <summary>
    /// Results come back later through OnListedLobbies; the worldwide distance filter applies to
    /// this request. The selection is dropped because lobby indices refer to the newest list.
    /// </summary>
    public void ListLobbies()
    {
        Debug.Log("CLOG ListLobbies");
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterWorldwide);
        SteamMatchmaking.RequestLobbyList();
        hasSelectedLobby = false;
    }
    /// <summary>
    /// Rebuilds the lobby rows from scratch. Each row shows the name, the host-published "players"
    /// count and the member limit, e.g. "Camp 3/8". The Lock child is enabled when "password" is
    /// "1", and clicking a row selects it by index through PressedSelectLobby.
    /// </summary>
    public void OnListedLobbies(LobbyMatchList_t lobbies)
    {
        Debug.Log("CLOG OnListedLobbies");
        CSteamID clobby;
        GameObject GLobby;
        int i = 0;
        while (GLobbies.Count > 0)
        {
            Destroy(GLobbies[0]);
            GLobbies.RemoveAt(0);
        }
        GLobbies.Clear();
        // m_nLobbiesMatching is a uint. The casts compare it with the int counter as a signed
        // 64-bit value.
        for (int a = 0; a < (long)(ulong)lobbies.m_nLobbiesMatching; a++)
        {
            clobby = SteamMatchmaking.GetLobbyByIndex(a);
            GLobby = Instantiate(PrefabLobby);
            GLobby.SetActive(true);
            GLobby.GetComponentInChildren<Text>().text = SteamMatchmaking.GetLobbyData(clobby, "name") + " " + SteamMatchmaking.GetLobbyData(clobby, "players") + "/" + SteamMatchmaking.GetLobbyMemberLimit(clobby);
            GLobbies.Add(GLobby);
            if (SteamMatchmaking.GetLobbyData(clobby, "password") == "1")
            {
                GLobby.transform.Find("Lock").gameObject.SetActive(true);
            }
            RectTransform RekLobby = GLobby.GetComponent<RectTransform>();
            RekLobby.SetParent(PrefabLobbyRectTransform.parent, false);
            RekLobby.localPosition += new Vector3(0f, -i * PrefabLobbyRectTransform.sizeDelta.y, 0f);
            int b = i;
            GLobby.GetComponent<Button>().onClick.AddListener(delegate { PressedSelectLobby(b); });
            i += 1;
        }
        LobbyContent.sizeDelta = new Vector2(LobbyContent.sizeDelta.x, (i + 1) * PrefabLobbyRectTransform.rect.height);
    }
    /// <summary>
    /// On success the user becomes host and publishes the data other users read: name, player
    /// count, the type and spawn-type display texts, seed, physics lock and password flag. isServer
    /// must be set before OnRenameLobby and ChangedPassword, because both write nothing unless it
    /// is true.
    /// </summary>
    public void OnCreatedLobby(LobbyCreated_t lobby)
    {
        if (lobby.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log("CLOG Created lobby");
            isServer = true;
            lobbyID = (CSteamID)lobby.m_ulSteamIDLobby;
            OnRenameLobby();
            SteamMatchmaking.SetLobbyData(lobbyID, "players", SteamMatchmaking.GetNumLobbyMembers(lobbyID) + "");
            SteamMatchmaking.SetLobbyData(lobbyID, "type", TLobbyType.text);
            SteamMatchmaking.SetLobbyData(lobbyID, "spawntype", TSpawnType.text);
            SteamMatchmaking.SetLobbyData(lobbyID, "seed", mainscript.M.seed + "");
            UpdPhysicsLockServer();
            ChangedPassword();
            WriteToChat(l.g(w.xcreatedlobby) + ": " + SteamMatchmaking.GetLobbyData(lobbyID, "name") + ", " + l.g(w.mseed) + ": " + SteamMatchmaking.GetLobbyData(lobbyID, "seed"));
        }
        else
        {
            Debug.Log("CLOG couldn't create lobby: " + lobby.m_eResult);
            WriteToChat(l.g(w.xcouldntcreatelobby) + ": " + lobby.m_eResult);
        }
        UpdPlayersList();
    }
    /// <summary>
    /// Stores the host's IPhysicsLock setting as decimal text under "physicslock".
    /// </summary>
    public void UpdPhysicsLockServer()
    {
        SteamMatchmaking.SetLobbyData(lobbyID, "physicslock", mainscript.M.SettingObj.S.IPhysicsLock + "");
    }
    /// <summary>
    /// int.Parse throws when "physicslock" is missing or not a number, so this needs the owner to
    /// have published it first.
    /// </summary>
    public int GetPhysicsLock()
    {
        return int.Parse(SteamMatchmaking.GetLobbyData(lobbyID, "physicslock"));
    }
    /// <summary>
    /// Applies only on the host; a client's edits to the name field stay local.
    /// </summary>
    public void OnRenameLobby()
    {
        if (isServer)
        {
            SteamMatchmaking.SetLobbyData(lobbyID, "name", IF_LobbyName.text);
            sns.s.SRefreshData();
        }
    }

    // Functions
    public bool InMainMenu()
    {
        // The menu scene is identified only by its name, "SceneMenu".
        return SceneManager.GetActiveScene().name == "SceneMenu";
    }
    public bool Expected(CSteamID _ID)//Returns if given SteamID is has been acceped from the server
    {
        // The host accepts any current lobby member, itself included. A client accepts only the
        // lobby owner. In neither state, nothing is accepted.
        if (isServer)
        {
            for (int a = 0; a < SteamMatchmaking.GetNumLobbyMembers(lobbyID); a++)
            {
                if (SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, a) == _ID)
                {
                    return true;
                }
            }
        }
        else if (isJoined && SteamMatchmaking.GetLobbyOwner(lobbyID) == _ID)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every panel starts hidden and unfocused; nothing appears until the T key or a menu handler
    /// sets mainOpen.
    /// </summary>
    private void Start()
    {
        GSettingsScreen.SetActive(false);
        GLobbyMainScreen.SetActive(false);
        GChatScreen.SetActive(false);
        GPassword.SetActive(false);
        GMicrophone.SetActive(false);
        GMessage.SetActive(false);
        GMainScreen.SetActive(false);
        windowFocused = false;
        mainOpen = false;
    }
    /// <summary>
    /// Waits 0.1 s of real time before focusing the chat field, so this also works while
    /// Time.timeScale is 0.
    /// </summary>
    IEnumerator DoActivateInputField()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        IF_Chat.ActivateInputField();
    }

    /// <summary>
    /// Per-frame driver for the overlay. While Steam is not initialized or multiplayer is disabled,
    /// it only clears focus and skips everything else, including voice and the password dialog.
    /// Otherwise it handles, in order: the T and Cancel keys, chat sending and auto-hide, the
    /// unread markers, panel and button visibility, auto-show, voice chat and the password dialog.
    /// </summary>
    private void Update()
    {
        if (!SteamManager.Initialized || mainScript2.s.disableMultiplayer)
        {
            windowFocused = false;
            return;
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            // T closes the window only when it is open, focused and no input field has focus.
            // Pressing T while typing in a field takes the open branch instead, so the window
            // stays open.
            if (mainOpen && windowFocused && !noInput())
            {
                windowFocused = false;
                mainOpen = false;
            }
            else
            {
                Debug.Log("ActivateInputField");
                windowFocused = true;
                mainOpen = true;
                if (UnityEngine.XR.XRSettings.enabled)//Mimic to VR UI
                {
                    mainScript2.s.mpcanvasmimic.MimicToMain(mpcanv);
                }
                StartCoroutine(DoActivateInputField());
            }
        }
        if (Input.GetButtonDown("Cancel"))//Override the escape key from the game
        {
            windowFocused = false;
            mainOpen = false;
        }
        if (mainOpen)
        {
            IFocus.color = (windowFocused ? CFocused : CDeFocused);
            if (chatOpen)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    PressedSend();
                }
                // Example: with the last line at t=10.0 s, the window unfocused and auto-hide on,
                // the chat closes on the first frame after t=12.5 s.
                if (settings.BAutoHide && !windowFocused && (Time.realtimeSinceStartup - lastNewTime) > 2.5f)//Hide after 2.5seconds if we dont have the window focused
                {
                    mainOpen = false;
                }
                // While the chat panel is visible, new lines count as read, which clears GChatRed
                // and the notification below.
                newMessage = false;
            }
            if (IF_Chat.isFocused)
            {
                windowFocused = true;
            }
        }
        else
        {
            windowFocused = false;
        }
        GChatRed.SetActive(newMessage);
        if (settings.BNotification)
        {
            GMessage.SetActive(!mainOpen && newMessage && mainscript.ShowStuff());
        }
        if (mainOpen)
        {
            GMainScreen.SetActive(true);
            if (GLobbyMainScreen.activeSelf)
            {
                // The server panel shows for the host or for someone not in a lobby; the client
                // panel shows only for a joined non-host; both are hidden in the menu scene.
                // Create appears only outside a lobby, Join only with a selected lobby, Disconnect
                // only inside one.
                GLobbyServerScreen.SetActive((!isJoined || isServer) && !InMainMenu());
                GLobbyCLientScreen.SetActive(!isServer && isJoined && !InMainMenu());
                BCreate.SetActive(!isServer && !isJoined);
                BJoin.SetActive(hasSelectedLobby);
                BDisconnect.SetActive(isServer || isJoined);
            }
        }
        else
        {
            GMainScreen.SetActive(false);
        }
        // Auto-show opens the chat without setting windowFocused, so auto-hide can close it again.
        if (newMessage && settings.BAutoShow && !mainOpen && mainscript.ShowStuff())
        {
            PressedChat2();
        }
        VoiceChatUpdate();

        // The password dialog follows these flags alone. It is shown after Join on a locked lobby,
        // and its waiting, OK and wrong-password parts depend on the send state and whether any
        // text is typed.
        GPassword.SetActive(clickedJoinToPasswordLobby);//Password Screen
        GPasswordWaiting.SetActive(sentPassword);
        GPasswordOkButton.SetActive(!sentPassword && IF_Password.text.Length > 0 && !wrongpassword);
        GPasswordWrong.SetActive(wrongpassword);
    }
    /// <summary>
    /// Closes the password dialog and clears the whole password state, including the lobby
    /// selection.
    /// </summary>
    public void PressedPasswordCancel()
    {
        hasSelectedLobby = false;
        clickedJoinToPasswordLobby = false;
        sentPassword = false;
        wrongpassword = false;
    }
    /// <summary>
    /// Leaves any current lobby first, then asks Steam to join SelectedLobbyID; the outcome arrives
    /// in OnLobbyEnter. PressedJoin also uses this as the join path for lobbies without a password.
    /// </summary>
    public void PressedPasswordOk()
    {
        PressedDisconnect();
        Debug.Log("CLOG JoinLobby");
        SteamMatchmaking.JoinLobby(SelectedLobbyID);
        joining = true;
        sns.s.gotSpawnPos = false;
    }
    public void PressedChat()
    {
        windowFocused = true;
        PressedChat2();
    }
    /// <summary>
    /// Shows the chat panel and schedules a scroll without touching windowFocused. PressedChat
    /// focuses first, while auto-show in Update calls this directly.
    /// </summary>
    public void PressedChat2()
    {
        mainOpen = true;
        chatOpen = true;
        GChatScreen.SetActive(true);
        GLobbyMainScreen.SetActive(false);
        GSettingsScreen.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Opening the lobby panel also requests a fresh lobby list.
    /// </summary>
    public void PressedLobby()
    {
        mainOpen = true;
        chatOpen = false;
        windowFocused = true;
        GChatScreen.SetActive(false);
        GLobbyMainScreen.SetActive(true);
        GSettingsScreen.SetActive(false);
        ListLobbies();
        if (UnityEngine.XR.XRSettings.enabled)//Mimic to VR screen
        {
            mainScript2.s.mpcanvasmimic.MimicToMain(mpcanv);
        }
    }
    public void PressedSettings()
    {
        mainOpen = true;
        chatOpen = false;
        windowFocused = true;
        GChatScreen.SetActive(false);
        GLobbyMainScreen.SetActive(false);
        GSettingsScreen.SetActive(true);
    }
    public void PressedHide()
    {
        mainOpen = false;
        windowFocused = false;
    }
    /// <summary>
    /// Cycles Public, FriendsOnly, Private and back to Public; any other value also resets to
    /// Public. The host applies the new type to the live lobby and stores its display text under
    /// "type", which clients show as-is in RefreshDataFromServer.
    /// </summary>
    public void PressedLobbyType()
    {
        windowFocused = true;
        Debug.Log("CLOG PressedLobbyType");
        switch (LobbyType)
        {
            case ELobbyType.k_ELobbyTypePublic:
                LobbyType = ELobbyType.k_ELobbyTypeFriendsOnly;
                break;
            case ELobbyType.k_ELobbyTypeFriendsOnly:
                LobbyType = ELobbyType.k_ELobbyTypePrivate;
                break;
            default:
                LobbyType = ELobbyType.k_ELobbyTypePublic;
                break;
        }
        UpdLobbyTypeText();
        if (isServer)
        {
            SteamMatchmaking.SetLobbyType(lobbyID, LobbyType);
            SteamMatchmaking.SetLobbyData(lobbyID, "type", TLobbyType.text);
            sns.s.SRefreshData();
        }
    }
    public void UpdLobbyTypeText()
    {
        switch (LobbyType)
        {
            case ELobbyType.k_ELobbyTypePublic:
                TLobbyType.text = l.g(w.xpublic);
                break;
            case ELobbyType.k_ELobbyTypeFriendsOnly:
                TLobbyType.text = l.g(w.xfriendsonly);
                break;
            case ELobbyType.k_ELobbyTypePrivate:
                TLobbyType.text = l.g(w.xinviteonly);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Flips between nearHost and atStart; the host publishes the display text as "spawntype".
    /// </summary>
    public void PressedSpawnType()
    {
        windowFocused = true;
        Debug.Log("CLOG PressedSpawnType");
        switch (startSpawn)
        {
            case startSpawnType.nearHost:
                startSpawn = startSpawnType.atStart;
                break;
            case startSpawnType.atStart:
                startSpawn = startSpawnType.nearHost;
                break;
            default:
                startSpawn = startSpawnType.nearHost;
                break;
        }
        UpdSpawnTypeText();
        if (isServer)
        {
            SteamMatchmaking.SetLobbyData(lobbyID, "spawntype", TSpawnType.text);
            sns.s.SRefreshData();
        }
    }
    public void UpdSpawnTypeText()
    {
        switch (startSpawn)
        {
            case startSpawnType.nearHost:
                TSpawnType.text = l.g(w.xnearhost);
                break;
            case startSpawnType.atStart:
                TSpawnType.text = l.g(w.xatstart);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Client-side view of the host's settings, read straight from lobby data. Type and spawn type
    /// are the display strings the host stored.
    /// </summary>
    public void RefreshDataFromServer()
    {
        TMaxPlayers.text = SteamMatchmaking.GetLobbyMemberLimit(lobbyID) + "";
        TLobbyName.text = SteamMatchmaking.GetLobbyData(lobbyID, "name");
        TCLobbyType.text = SteamMatchmaking.GetLobbyData(lobbyID, "type");
        TSpawnTypeClient.text = SteamMatchmaking.GetLobbyData(lobbyID, "spawntype");
        TPlayersList.text = "";
        // Each line holds the name, the member's "ping" data and the l.g(w.xms) text.
        for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(lobbyID); i++)
        {
            TPlayersList.text += SteamFriends.GetFriendPersonaName(SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, i)) + " " + SteamMatchmaking.GetLobbyMemberData(lobbyID, SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, i), "ping") + l.g(w.xms) + "\n";
        }
    }
    /// <summary>
    /// Creation finishes later, when OnCreatedLobby receives the result. maxPlayers is whatever
    /// ChangedMaxPlayers last clamped.
    /// </summary>
    public void PressedCreate()
    {
        windowFocused = true;
        Debug.Log("CLOG CreateLobby");
        if (!isServer)
        {
            SteamMatchmaking.CreateLobby(LobbyType, maxPlayers);
        }
        else
        {
            Debug.Log("CLOG Already Server");
        }
    }
    public void PressedRefresh()
    {
        windowFocused = true;
        ListLobbies();
    }
    /// <summary>
    /// A locked lobby only opens the password dialog here, and the join waits for
    /// PressedPasswordOk. An unlocked lobby joins immediately. Either way the selection is cleared,
    /// so the Join button hides.
    /// </summary>
    public void PressedJoin()
    {
        windowFocused = true;
        if (hasSelectedLobby)
        {
            if (SteamMatchmaking.GetLobbyData(SelectedLobbyID, "password") == "1")
            {
                clickedJoinToPasswordLobby = true;
            }
            else
            {
                clickedJoinToPasswordLobby = false;
                PressedPasswordOk();
            }
        }
        wrongpassword = false;
        hasSelectedLobby = false;
    }
    /// <summary>
    /// Before leaving, a host hands ownership to the first member that is not itself and announces
    /// it to the others. With no other member, the lobby is simply left. All local lobby flags and
    /// player rows are then reset, and mainscript.M.multi is switched off when mainscript.M exists.
    /// </summary>
    public void PressedDisconnect()
    {
        windowFocused = true;
        Debug.Log("CLOG LeaveLobby");
        if (isServer)//Happens only when server
        {
            for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(lobbyID); i++)
            {
                CSteamID nextLobbyOwner = SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, i);
                if (nextLobbyOwner != SteamUser.GetSteamID())
                {
                    SteamMatchmaking.SetLobbyOwner(lobbyID, nextLobbyOwner);
                    SendToEveryone(SteamFriends.GetFriendPersonaName(nextLobbyOwner) + " " + l.g(w.xsettolobbyowner), false, false);
                    break;
                }
            }
        }
        if (isJoined)
        {
            WriteToChat(l.g(w.xleftlobby) + ": " + SteamMatchmaking.GetLobbyData(lobbyID, "name"));
        }
        SteamMatchmaking.LeaveLobby(lobbyID);
        sns.s.gotSpawnPos = false;
        isServer = false;
        hasSelectedLobby = false;
        isJoined = false;
        if (mainscript.M != null)
        {
            mainscript.M.multi = false;
        }
        ClearPlayersList();
    }
    public void PressedSelectPlayer(int i)
    {
        windowFocused = true;
        Debug.Log("CLOG selected player: " + i);
    }
    /// <summary>
    /// Set from a row index in the latest lobby list; PressedPasswordOk joins it.
    /// </summary>
    CSteamID SelectedLobbyID;
    /// <summary>
    /// GetLobbyByIndex resolves i against the latest lobby list result, the same list
    /// OnListedLobbies built the rows from.
    /// </summary>
    public void PressedSelectLobby(int i)
    {
        windowFocused = true;
        Debug.Log("CLOG selected lobby: " + i);
        SelectedLobbyID = SteamMatchmaking.GetLobbyByIndex(i);
        hasSelectedLobby = true;
    }
    /// <summary>
    /// Enter with text sends it; Enter on an empty field drops focus instead. Either way
    /// lastNewTime restarts the auto-hide countdown.
    /// </summary>
    public void PressedSend()
    {
        lastNewTime = Time.realtimeSinceStartup;
        if (IF_Chat.text.Length > 0)
        {
            Send(IF_Chat.text);
        }
        else
        {
            windowFocused = false;
        }
    }


    // Options UI
    public void PressedMenuOpen()
    {
        // Acts as a toggle: it closes the window when open and otherwise opens the lobby panel,
        // but only when Steam is initialized.
        if (mainOpen)
        {
            PressedHide();
        }
        else if (SteamManager.Initialized)
        {
            PressedLobby();
        }
    }

    /// <summary>
    /// Each Changed handler copies its control into settings and rewrites the whole settings file.
    /// </summary>
    public void ChangedNotifications()
    {
        windowFocused = true;
        settings.BNotification = TNotification.isOn;
        SaveSettings();
    }
    public void ChangedAutoShow()
    {
        windowFocused = true;
        settings.BAutoShow = TAutoShow.isOn;
        SaveSettings();
    }
    public void ChangedAutoHide()
    {
        windowFocused = true;
        settings.BAutoHide = TAutoHide.isOn;
        SaveSettings();
    }
    public void ChangedShowNames()
    {
        windowFocused = true;
        settings.BShowNames = TShowNames.isOn;
        SaveSettings();
        // After saving, this also calls sns.s.syncplayer.RefreshNameState.
        sns.s.syncplayer.RefreshNameState();
    }
    public void ChangedSize()
    {
        windowFocused = true;
        settings.FSize = SSize.value;
        SaveSettings();
        // A size change resizes the window at once through RefreshMainSize.
        RefreshMainSize();
    }



    /// Chat, and voice chat
    public void Send(string msg)
    {
        // The host sends to every member, itself included; a client sends only to the owner, who
        // relays the message. Outside a lobby nothing is sent and the typed text stays in the
        // field.
        if (isServer)
        {
            SendToEveryone(msg, true, false);
            SentMessage();
        }
        else if (isJoined)
        {
            SendToServer(msg);
            SentMessage();
        }
    }
    /// <summary>
    /// Appends a line prefixed by sns.s.STime() and marks it unread for the red marker and
    /// notification. It also restarts the auto-hide timer and schedules a scroll.
    /// </summary>
    public void WriteToChat(string msg)
    {
        TChat.text += "\n" + sns.s.STime() + msg;
        newMessage = true;
        lastNewTime = Time.realtimeSinceStartup;
        Refresh();
    }
    public void SentMessage()
    {
        IF_Chat.text = "";
        IF_Chat.ActivateInputField();
    }
    /// <summary>
    /// Loops over the members of sns.s.lobby.lobbyID. With toself false it skips this user's own
    /// ID; fwd is passed unchanged to sns.s.SChat.
    /// </summary>
    public void SendToEveryone(string msg, bool toself, bool fwd)//Server
    {
        Debug.Log("CLOG SendToEveryone: " + SteamMatchmaking.GetNumLobbyMembers(sns.s.lobby.lobbyID));
        for (int i = 0; i < SteamMatchmaking.GetNumLobbyMembers(sns.s.lobby.lobbyID); i++)
        {
            if (toself || SteamMatchmaking.GetLobbyMemberByIndex(sns.s.lobby.lobbyID, i) != SteamUser.GetSteamID())
            {
                sns.s.SChat(SteamMatchmaking.GetLobbyMemberByIndex(sns.s.lobby.lobbyID, i), msg, fwd);
            }
        }
    }
    public void SendToServer(string msg)//Client
    {
        Debug.Log("CLOG SendToServer");
        sns.s.SChat(SteamMatchmaking.GetLobbyOwner(sns.s.lobby.lobbyID), msg, false);
    }
    /// <summary>
    /// Builds "name: msg" from the sender's persona name. The host relays a client's line to
    /// everyone else with fwd true, skips the relay for its own messages, and writes the line
    /// locally. A joined client only writes it. Messages arriving in neither state are dropped.
    /// </summary>
    public void GotMessage(CSteamID id, string msg)
    {
        string send = SteamFriends.GetFriendPersonaName(id) + ": " + msg;//Server gets message from client

        Debug.Log("CLOG GotMessage: " + send);
        if (isServer)
        {
            if (id != SteamUser.GetSteamID())
            {
                SendToEveryone(send, false, true);
            }
            WriteToChat(send);
        }
        else if (isJoined)//Client gets message from server
        {
            WriteToChat(send);
        }
    }
    /// <summary>
    /// Writes msg as-is with no name prefix, because the relay in GotMessage has already added one.
    /// id is not used.
    /// </summary>
    public void GotMessageFwd(CSteamID id, string msg)
    {
        WriteToChat(msg);
    }


    public RectTransform MessageContent;
    public Text TChat;
    /// <summary>
    /// The scroll is deferred by 0.1 s of real time through DoDownScroll.
    /// </summary>
    public void Refresh()
    {
        StartCoroutine(DoDownScroll());
    }
    public void DownScroll()
    {
        // Sets x and z to 0 and y to the content's height.
        MessageContent.localPosition = new Vector3(0f, MessageContent.sizeDelta.y);
    }
    IEnumerator DoDownScroll()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        DownScroll();
    }

    public AudioSource SVoice;
    public Text TextVoiceChat;
    /// <summary>
    /// Voice is active only with voice enabled in settings, outside the menu scene and with
    /// mainscript.M.multi true. Continuous mode is always on, push-to-talk follows the held key,
    /// and toggle flips on each key press. Keys are ignored while an input field has focus.
    /// Recording starts inside VoiceChatSend on the frame voice turns on, and StopVoiceRecording is
    /// called on every frame it is off.
    /// </summary>
    public void VoiceChatUpdate()
    {
        if (settings.BVoiceChat && !InMainMenu() && mainscript.M.multi)
        {
            switch (settings.voiceChat)
            {
                case voiceChatSetting.continous:
                    voiceChatting = true;
                    break;
                case voiceChatSetting.pushToTalk:
                    voiceChatting = (!noInput() && inputscript.i.GetKey(inputscript.IN.voicechat));
                    break;
                case voiceChatSetting.toggle:
                    if (inputscript.i.GetKeyDown(inputscript.IN.voicechat) && !noInput())
                    {
                        voiceChatting = !voiceChatting;
                    }
                    break;
                default:
                    break;
            }
            GMicrophone.SetActive(voiceChatting && mainscript.ShowStuff());
        }
        else
        {
            GMicrophone.SetActive(false);
            voiceChatting = false;
        }
        if (voiceChatting)
        {
            VoiceChatSend();
        }
        else
        {
            SteamUser.StopVoiceRecording();
        }
        lastVoiceChatting = voiceChatting;
    }
    /// <summary>
    /// Reads whatever compressed voice Steam has buffered, up to 1024 bytes per frame, and passes
    /// the written byte count to sns.s.SVoice. NoData is the empty case and is not logged.
    /// </summary>
    public void VoiceChatSend()
    {
        if (!lastVoiceChatting)
        {
            SteamUser.StartVoiceRecording();
        }
        EVoiceResult voiceResult;
        uint availableVoice;
        voiceResult = SteamUser.GetAvailableVoice(out availableVoice);
        if (voiceResult == EVoiceResult.k_EVoiceResultOK)
        {
            EVoiceResult voiceResult2;
            uint written;
            voiceResult2 = SteamUser.GetVoice(true, voiceBytes, (uint)voiceBytes.Length, out written);
            if (voiceResult2 == EVoiceResult.k_EVoiceResultOK)
            {
                if (voiceChatting)
                {
                    sns.s.SVoice(voiceBytes, written);
                }
            }
            else if (voiceResult2 != EVoiceResult.k_EVoiceResultNoData)
            {
                Debug.Log("Voice Chat Error: " + voiceResult2);
            }
        }
        else if (voiceResult != EVoiceResult.k_EVoiceResultNoData)
        {
            Debug.Log("Voice Chat Error0: " + voiceResult);
        }
    }

    /// <summary>
    /// A single receive buffer for GetVoice, shared by every instance and reused every frame.
    /// </summary>
    static byte[] voiceBytes = new byte[1024];
    /// <summary>
    /// Used both to size the decompression buffer and to create the playback clip.
    /// </summary>
    static uint sampleRate = 22050;
    /// <summary>
    /// Decompresses one voice packet into a one-second mono clip and restarts playback from the
    /// start. A written count larger than the array is clamped to its length. The buffer holds
    /// 22050 × 2 = 44100 bytes of 16-bit little-endian samples. Each pair becomes a float: for
    /// example, bytes 0x00 and 0x40 give 16384 / 32768 = 0.5. All 22050 slots are converted, and
    /// the previous clip is destroyed before the new one replaces it.
    /// </summary>
    public void AudioFromBytes(AudioSource SSource, byte[] _compressedBytes, uint _written)
    {
        if (_compressedBytes == null)
        {
            return;
        }
        if (_written > (uint)_compressedBytes.Length)
        {
            _written = (uint)_compressedBytes.Length;
        }
        byte[] decompressed = new byte[(int)sampleRate * 2];
        uint newBytesWritten;
        SteamUser.DecompressVoice(_compressedBytes, _written, decompressed, (uint)decompressed.Length, out newBytesWritten, sampleRate);
        if (SSource.clip != null)
        {
            Destroy(SSource.clip);
        }
        // Length and frequency are both sampleRate, so the clip lasts exactly one second.
        SSource.clip = AudioClip.Create(UnityEngine.Random.Range(100, 1000000).ToString(), (int)sampleRate, 1, (int)sampleRate, false);
        float[] barr = new float[(int)sampleRate];
        for (int i = 0; i < barr.Length; i++)
        {
            barr[i] = ((short)(decompressed[i * 2] | (decompressed[i * 2 + 1] << 8))) / 32768.0f;
        }
        SSource.clip.SetData(barr, 0);
        if (!SSource.isPlaying)
        {
            SSource.Play();
        }
        SSource.time = 0;
    }
    /// <summary>
    /// _currentSize is the offset in _bytes of a 4-byte written count, followed by the compressed
    /// voice. Example: a 100-byte packet with offset 10 reads the count from bytes 10 to 13 and
    /// copies the 86 bytes from 14 onward; a count above 86 drops the packet. A null array, or an
    /// offset that leaves fewer than 4 bytes, is dropped before reading.
    /// </summary>
    public void VoiceChatReceive(CSteamID _id, byte[] _bytes, int _currentSize)
    {
        // Incoming voice is ignored entirely when this user has voice chat off.
        if (!settings.BVoiceChat)
        {
            return;
        }
        if (_bytes == null || _currentSize < 0 || _currentSize > _bytes.Length - 4)
        {
            return;
        }
        uint writtenVoice = BitConverter.ToUInt32(_bytes, _currentSize);
        _currentSize += 4;
        byte[] voice = new byte[_bytes.Length - _currentSize];
        for (int i = _currentSize; i < _bytes.Length; i++)
        {
            voice[i - _currentSize] = _bytes[i];
        }
        if (writtenVoice > (uint)voice.Length)
        {
            return;
        }
        sns.s.syncplayer.Voice(_id, voice, writtenVoice);
    }
    public void ChangedVoiceChat()
    {
        windowFocused = true;
        settings.BVoiceChat = TVoiceChat.isOn;
        SaveSettings();
    }
    /// <summary>
    /// Cycles pushToTalk, toggle, continous and back to pushToTalk, then updates the label and
    /// saves.
    /// </summary>
    public void ChangedVoiceChatType()
    {
        windowFocused = true;
        switch (settings.voiceChat)
        {
            case voiceChatSetting.pushToTalk:
                settings.voiceChat = voiceChatSetting.toggle;
                break;
            case voiceChatSetting.toggle:
                settings.voiceChat = voiceChatSetting.continous;
                break;
            default:
                settings.voiceChat = voiceChatSetting.pushToTalk;
                break;
        }
        UpdVoiceChatText();
        SaveSettings();
    }
    public void UpdVoiceChatText()
    {
        switch (settings.voiceChat)
        {
            case voiceChatSetting.continous:
                TextVoiceChat.text = l.g(w.xvoicecontinous);
                break;
            case voiceChatSetting.pushToTalk:
                TextVoiceChat.text = l.g(w.xvoicepushtotalk);
                break;
            case voiceChatSetting.toggle:
                TextVoiceChat.text = l.g(w.xvoicetoggle);
                break;
            default:
                break;
        }
    }

    /// SaveLoad
    string filename = "multiplayerSettings";
    /// <summary>
    /// The settings file path is pathscript.path() + "/multiplayerSettings.tldc", and the file
    /// holds JSON.
    /// </summary>
    string kit = ".tldc";
    /// <summary>
    /// Serialized to JSON as a whole. LoadSettings replaces the instance, while ResetSettings
    /// writes into the existing one.
    /// </summary>
    public multiplayerSettings settings;
    /// <summary>
    /// A write failure is logged and otherwise ignored; the in-memory settings still apply.
    /// </summary>
    public void SaveSettings()
    {
        string path = pathscript.path() + "/" + filename + kit;
        try
        {
            File.WriteAllText(path, JsonUtility.ToJson(settings));
            Debug.Log("CLOG snl SaveSettings (multiplayerSettings saved): " + path);
        }
        catch
        {
            Debug.Log("CLOG snl SaveSettings ERROR (multiplayerSettings couldn't save): " + path);
        }
    }
    /// <summary>
    /// A missing file or JSON that fails to parse both fall back to ResetSettings. The toggles and
    /// slider are then set from settings, and the voice label and window size refreshed. FStart
    /// calls this, so it runs only once Steam is initialized.
    /// </summary>
    private void LoadSettings()
    {
        string path = pathscript.path() + "/" + filename + kit;
        Debug.Log("CLOG snl LoadSettings: " + path);
        if (File.Exists(path))
        {
            Debug.Log("CLOG multiplayerSettings exists");
            try
            {
                settings = JsonUtility.FromJson<multiplayerSettings>(File.ReadAllText(path));
            }
            catch
            {
                Debug.Log("CLOG snl multiplayerSettings catch");
                ResetSettings();
            }
        }
        else
        {
            Debug.Log("multiplayerSettings file not exists: " + path);
            ResetSettings();
        }
        //Inits settings, weather needs to load or not
        TNotification.isOn = settings.BNotification;
        TAutoShow.isOn = settings.BAutoShow;
        TAutoHide.isOn = settings.BAutoHide;
        TShowNames.isOn = settings.BShowNames;
        SSize.value = settings.FSize;
        TVoiceChat.isOn = settings.BVoiceChat;
        UpdVoiceChatText();
        RefreshMainSize();
    }
    /// <summary>
    /// Defaults: notifications and show-names on, auto-show and auto-hide off, size 0.5, voice on
    /// in push-to-talk mode. Nothing is saved here; the file is written by the next Changed
    /// handler.
    /// </summary>
    public void ResetSettings()
    {
        settings.BNotification = true;
        settings.BAutoShow = false;
        settings.BAutoHide = false;
        settings.BShowNames = true;
        SSize.value = 0.5f;
        settings.FSize = 0.5f;
        settings.BVoiceChat = true;
        settings.voiceChat = voiceChatSetting.pushToTalk;
        UpdVoiceChatText();
    }
    public void RefreshMainSize()
    {
        // Width is 520 + 1000·FSize and height is −700 + 600·FSize. The default 0.5 gives 1020 by
        // −400; 1.0 gives 1520 by −100.
        mainRect.sizeDelta = new Vector2(520f + settings.FSize *1000, -700f + settings.FSize*600);
    }
    public bool noInput()//Something is focused that has input, maybe modstuff
    {
        // Update's T-key check and the voice key handling use this, so typing in a field does not
        // trigger them.
        return IF_Chat.isFocused || IF_LobbyName.isFocused || IF_MaxPlayers.isFocused || IF_Password.isFocused;
    }

    /// <summary>
    /// Plain serializable holder, so JsonUtility writes and reads every public field.
    /// </summary>
    [Serializable]
    public class multiplayerSettings
    {
        public bool BNotification;
        public bool BAutoShow;
        public bool BAutoHide;
        public bool BShowNames;
        public float FSize;

        public bool BVoiceChat;
        public voiceChatSetting voiceChat;
    }
    /// <summary>
    /// JsonUtility stores this enum as its underlying int, so reordering the members would change
    /// what saved files mean.
    /// </summary>
    public enum voiceChatSetting
    {
        pushToTalk, continous, toggle
    }
}
