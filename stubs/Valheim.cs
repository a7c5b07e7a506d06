// Stand-in for Valheim and its server: only the members the plug-in uses, public, each doing the plainest thing the game does.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public float m_health = 100;

    /// <summary>
    /// Subtracts the raw damage with no resistances, ownership or death handling, which the game
    /// applies.
    /// </summary>
    public void RPC_Damage(long sender, HitData hit) => m_health -= hit.m_damage.m_damage;
}

public class Player : Character
{
    public static List<Player> m_players = new List<Player>();
    public bool m_debugFly;
    public bool m_noPlacementCost;
    public bool m_godMode;
    public string m_playerName;

    public string GetPlayerName() => m_playerName;
}

public class HitData
{
    public DamageTypes m_damage;
}

public struct DamageTypes
{
    public float m_damage;
}

public class ZNet
{
    public static ZNet instance;
    public bool m_isServer;
    public List<ZNetPeer> m_peers = new List<ZNetPeer>();
    public List<string> m_adminList = new List<string>();
    public List<string> m_bannedList = new List<string>();
    public ZDOMan m_zdoMan = new ZDOMan();

    public bool IsServer() => m_isServer;

    public ZNetPeer GetPeer(long uid) => m_peers.Find(peer => peer.m_uid == uid);

    public ZNetPeer GetPeerByPlayerName(string name) => m_peers.Find(peer => peer.m_playerName == name);

    public void OnNewConnection(ZNetPeer peer) => m_peers.Add(peer);

    // The server sends its player list to the clients here; nothing in this stand-in reads it.
    public void UpdatePlayerList() { }

    public void Kick(string user) => m_peers.RemoveAll(peer => peer.m_playerName == user);

    public void Ban(string user)
    {
        m_bannedList.Add(user);
        Kick(user);
    }
}

public class ZNetPeer
{
    public ZRpc m_rpc;
    public long m_uid;
    public string m_playerName;
    public Vector3 m_refPos;
    public ZDOID m_characterID;

    public bool IsReady() => m_uid != 0;
}

public class ZRpc
{
    public ZSocket m_socket;

    public ZSocket GetSocket() => m_socket;
}

public class ZSocket
{
    public string m_hostName;

    public string GetHostName() => m_hostName;
}

public struct ZDOID
{
    public long m_id;

    public bool IsNone() => m_id == 0;
}

public class ZDO
{
    public Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

    public void Set(string name, bool value) => m_bools[name] = value;

    public bool GetBool(string name) => m_bools.TryGetValue(name, out var value) && value;
}

public class ZDOMan
{
    public Dictionary<ZDOID, ZDO> m_objectsByID = new Dictionary<ZDOID, ZDO>();

    /// <summary>
    /// An unknown id throws KeyNotFoundException in this stub, while the game returns null.
    /// </summary>
    public ZDO GetZDO(ZDOID id) => m_objectsByID[id];
}
