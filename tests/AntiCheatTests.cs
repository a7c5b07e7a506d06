/*
 * Runs the plug-in against the stub game: Load resets the config file, the Harmony patches and the
 * static game state, Join adds a player and its peer, then a test fires RPC_Damage or
 * UpdatePlayerList and checks who is still connected or banned. Because the plug-in and game keep
 * state in statics, each test must begin with Load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using ValheimAntiCheat;
using Xunit;

// One class, so that the tests, which share the plug-in's and the game's static state, run one after another.
public class AntiCheatTests
{
    // Loads the plug-in as BepInEx does, with this config file (none when null), on a new server with graphics.
    private static void Load(string json = "{}")
    {
        // Deleting first lets Load(null) leave no file, so Awake writes the defaults.
        File.Delete(AntiCheat.configPath);
        if (json != null)
        {
            File.WriteAllText(AntiCheat.configPath, json);
        }
        // harmony is null before the first load; unpatching keeps patches from an earlier test
        // from stacking with the new ones.
        AntiCheat.harmony?.UnpatchAll(AntiCheat.pluginGUID);
        new AntiCheat().Awake();
        // A new ZNet drops the previous test's peers, bans and ZDOs.
        ZNet.instance = new ZNet { m_isServer = true, m_adminList = { "admin-host" } };
        Player.m_players.Clear();
        // Resets the Null device a theory case may have set.
        SystemInfo.graphicsDeviceType = GraphicsDeviceType.Vulkan;
    }

    private static Player Join(string name, string host = "host")
    {
        Player.m_players.Add(new Player { name = "Player(Clone)", m_playerName = name });
        ZNet.instance.OnNewConnection(new ZNetPeer
        {
            m_uid = Player.m_players.Count,
            m_playerName = name,
            m_refPos = new Vector3(1, 2, 3),
            m_rpc = new ZRpc { m_socket = new ZSocket { m_hostName = host } }
        });
        return Player.m_players.Last();
    }

    private static ZNetPeer Peer(string name) => ZNet.instance.GetPeerByPlayerName(name);

    private static string Connected() => string.Join(",", ZNet.instance.m_peers.Select(peer => peer.m_playerName));

    private static float Hit(long sender, float damage)
    {
        // A fresh boar at 100 health makes the result 100 when the hit is dropped and 100 minus
        // the damage when it lands.
        var boar = new Character();
        boar.RPC_Damage(sender, new HitData { m_damage = { m_damage = damage } });
        return boar.m_health;
    }

    [Fact]
    public void AwakeWritesTheDefaultsOrLoadsTheFile()
    {
        Load(null);
        // Awake writes the JSON without spaces around the colon.
        Assert.Contains("\"anti_god_mode\":true", File.ReadAllText(AntiCheat.configPath));
        // The single quotes load too, as this assertion shows.
        Load("{'player_settings':{'anti_god_mode':false}}");
        Assert.False(AntiCheat.config.player_settings.anti_god_mode);
    }

    [Fact]
    public void BigHitsAreDroppedUnlessAnAdminBypassesOrTheChecksAreOff()
    {
        Load("{'admins_bypass':true}");
        Join("player");
        Join("admin", "admin-host");
        Assert.Equal(90, Hit(1, 10));
        Assert.Equal(100, Hit(1, 1000));
        // Uid 2 is the admin with admins_bypass on, so 100 - 1000 = -900 lands.
        Assert.Equal(-900, Hit(2, 1000));
        // Sender 0 matches no peer, since uids start at 1, and the hit is still dropped.
        Assert.Equal(100, Hit(0, 1000));
        Load("{'player_settings':{'anti_damage_boost':false}}");
        Assert.Equal(-900, Hit(1, 1000));
    }

    [Theory]
    [InlineData("false", "walker")]
    [InlineData("true", "walker,admin")]
    public void AntiFlyKicksWhoMovesOver15UnitsAndAdminsUnlessTheyBypass(string admins_bypass, string connected)
    {
        Load("{'admins_bypass':" + admins_bypass + ",'player_settings':{'anti_fly':true}}");
        Join("walker");
        Join("flyer");
        Join("admin", "admin-host");
        ZNet.instance.UpdatePlayerList();
        // Exactly 15 units is not over the limit, so walker stays, while flyer's 16 down counts as
        // well as admin's 16 sideways.
        Peer("walker").m_refPos.z += 15;
        Peer("flyer").m_refPos.y -= 16;
        Peer("admin").m_refPos.x += 16;
        ZNet.instance.UpdatePlayerList();
        Assert.Equal(connected, Connected());
    }

    [Theory]
    [InlineData("{'player_settings':{'anti_debug_mode':true}}", GraphicsDeviceType.Vulkan, "admin")]
    [InlineData("{'player_settings':{'anti_debug_mode':true}}", GraphicsDeviceType.Null, "god,flyer,builder,admin")]
    [InlineData("{'player_settings':{'anti_god_mode':false}}", GraphicsDeviceType.Vulkan, "god,builder,admin")]
    public void HostChecksKickCheatersButNotAdminsNorOnADedicatedServer(string json, GraphicsDeviceType graphics, string connected)
    {
        Load(json);
        // Set after Load, because Load resets the device to Vulkan.
        SystemInfo.graphicsDeviceType = graphics;
        Join("god").m_godMode = true;
        Join("flyer").m_debugFly = true;
        Join("builder").m_noPlacementCost = true;
        // With admins_bypass unset, the admin still stays in every case here.
        Join("admin", "admin-host").m_godMode = true;
        ZNet.instance.UpdatePlayerList();
        Assert.Equal(connected, Connected());
    }

    [Fact]
    public void DebugFlyFlagInTheCharactersZdoKicksAllButAdmins()
    {
        Load();
        Join("cheater");
        Join("admin", "admin-host");
        var zdo = new ZDO();
        zdo.Set("DebugFly", true);
        // Both peers point at id 7, so the same DebugFly flag applies to each and only the admin
        // is spared.
        ZNet.instance.m_zdoMan.m_objectsByID[new ZDOID { m_id = 7 }] = zdo;
        ZNet.instance.m_peers.ForEach(peer => peer.m_characterID = new ZDOID { m_id = 7 });
        ZNet.instance.UpdatePlayerList();
        Assert.Equal("admin", Connected());
    }

    [Fact]
    public void BanOnTriggerBansTheCaughtPlayer()
    {
        Load("{'ban_on_trigger':true}");
        Join("god").m_godMode = true;
        ZNet.instance.UpdatePlayerList();
        Assert.Equal("", Connected());
        // The ban list records the player name, and Ban also kicks, leaving no one connected.
        Assert.Equal(new[] { "god" }, ZNet.instance.m_bannedList);
    }
}
