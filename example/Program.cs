// Does the host's part: BepInEx loads the plug-in, then a Valheim server runs with a few players.
using System;
using System.Linq;
using UnityEngine;
using ValheimAntiCheat;

// Awake runs before ZNet.instance is set, so it loads or writes the config file before any peer
// exists.
new AntiCheat().Awake();
Console.WriteLine($"Config: {System.IO.Path.GetFullPath(AntiCheat.configPath)}, graphics: {SystemInfo.graphicsDeviceType}");

// The admin list holds host names, not player names, so only the peer given the host name
// admin-host below counts as an admin.
ZNet.instance = new ZNet { m_isServer = true, m_adminList = { "admin-host" } };
var names = new[] { "alice", "bob", "carol", "dave", "erin", "frank", "admin" };
foreach (var name in names)
{
    // Uids run 1 to 7, so none is 0 and IsReady holds for each peer; alice at uid 1 starts at x
    // 100, bob at 200.
    var uid = Player.m_players.Count + 1;
    Player.m_players.Add(new Player { name = "Player(Clone)", m_playerName = name });
    ZNet.instance.OnNewConnection(new ZNetPeer
    {
        m_uid = uid,
        m_playerName = name,
        m_refPos = new Vector3(uid * 100, 30, 0),
        m_rpc = new ZRpc { m_socket = new ZSocket { m_hostName = name + "-host" } }
    });
}
Player Get(string name) => Player.m_players.Find(player => player.GetPlayerName() == name);
ZNetPeer Peer(string name) => ZNet.instance.GetPeerByPlayerName(name);

var boar = new Character { name = "boar", m_health = 100 };
boar.RPC_Damage(Peer("alice").m_uid, new HitData { m_damage = { m_damage = 20 } });
Console.WriteLine($"alice hits the boar for 20: health {boar.m_health}");
// The stub alone would leave -920 after both hits, so any other figure printed here comes from the
// plug-in's damage check.
boar.RPC_Damage(Peer("alice").m_uid, new HitData { m_damage = { m_damage = 1000 } });
Console.WriteLine($"alice hits the boar for 1000: health {boar.m_health}");

// This first call gives the plug-in the start positions that the second call compares against.
ZNet.instance.UpdatePlayerList();
Peer("alice").m_refPos.x += 5;
Peer("bob").m_refPos.y += 50;
Get("carol").m_godMode = true;
Get("dave").m_debugFly = true;
Get("erin").m_noPlacementCost = true;
var zdo = new ZDO();
zdo.Set("DebugFly", true);
// Id 6 is not 0, so IsNone is false and the lookup in m_objectsByID finds the ZDO flagged
// DebugFly.
Peer("frank").m_characterID = new ZDOID { m_id = 6 };
ZNet.instance.m_zdoMan.m_objectsByID[Peer("frank").m_characterID] = zdo;
Get("admin").m_godMode = true;
Console.WriteLine("alice moves 5, bob jumps 50, carol: god mode, dave: debug fly, erin: free building, frank: DebugFly flag, admin: god mode");
ZNet.instance.UpdatePlayerList();

Console.WriteLine("Connected: " + string.Join(", ", ZNet.instance.m_peers.Select(peer => peer.m_playerName)));
Console.WriteLine("Banned: " + string.Join(", ", ZNet.instance.m_bannedList));
