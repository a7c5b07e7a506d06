/*
 * Harmony patches that police connected clients from the host. Each player-list update checks
 * local Player flags, jumps in each peer's position and the DebugFly value on its character ZDO.
 * Offenders are queued in AntiCheat.toKick, then kicked or banned and the queue emptied.
 * Separately, oversized incoming damage hits are dropped.
 */
using HarmonyLib;
using UnityEngine;

namespace ValheimAntiCheat.Patches
{
    [HarmonyPatch(typeof(Character), nameof(Character.RPC_Damage))]
    public class Damage_Patch
    {
        /// <summary>
        /// Returning false from a Harmony prefix skips the original RPC_Damage, so the hit is never
        /// applied; true lets it run.
        /// </summary>
        private static bool Prefix(ref Character __instance, ref long sender, ref HitData hit)
        {
            if (AntiCheat.config.player_settings.anti_debug_mode || AntiCheat.config.player_settings.anti_damage_boost)
            {
                var peer = ZNet.instance.GetPeer(sender);

                // Admins skip the cap only when admins_bypass is set and the sender resolves to a
                // connected peer.
                if (AntiCheat.config.admins_bypass && peer != null && ZNet.instance.m_adminList.Contains(peer.m_rpc.GetSocket().GetHostName()))
                {
                    return true;
                }

                // Only the base m_damage field is compared: a hit of 999 passes, 1000 or more is
                // discarded.
                if (hit.m_damage.m_damage >= 1000)
                {
                    return false;
                }
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(ZNet), nameof(ZNet.OnNewConnection))]
    public class AddPlayer_Patch
    {
        public static void Postfix(ZNet __instance, ZNetPeer peer)
        {
            if (!AntiCheat.posMap.ContainsKey(peer))
            {
                // Zero is the placeholder that the update patch replaces with the peer's first
                // reported position.
                AntiCheat.posMap.Add(peer, Vector3.zero);
            }
        }
    }

    [HarmonyPatch(typeof(ZNet), "UpdatePlayerList")]
    public class UpdatePlayerList_Patch
    {
        private static void Postfix()
        {
            if (ZNet.instance != null)
            {
                // A Null graphics device means Unity is running headless, so this Player scan
                // happens only on a host that also renders the game.
                if (ZNet.instance.IsServer() && SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Null && Player.m_players != null && Player.m_players.Count > 0)
                {
                    foreach (var player in Player.m_players)
                    {
                        var peer = ZNet.instance.GetPeerByPlayerName(player.GetPlayerName());

                        if(player.m_debugFly || (player.m_noPlacementCost && AntiCheat.config.player_settings.anti_debug_mode))
                        {
                            // Hosts on the admin list are never queued by these checks, whatever
                            // admins_bypass says.
                            if (peer != null && !ZNet.instance.m_adminList.Contains(peer.m_rpc.GetSocket().GetHostName()))
                            {
                                AntiCheat.toKick.Add(peer);
                            }
                        }

                        if(player.m_godMode && AntiCheat.config.player_settings.anti_god_mode)
                        {
                            if (peer != null && !ZNet.instance.m_adminList.Contains(peer.m_rpc.GetSocket().GetHostName()))
                            {
                                AntiCheat.toKick.Add(peer);
                            }
                        }
                    }
                }

                if(ZNet.instance.m_peers.Count > 0)
                {
                    foreach(var peer in ZNet.instance.m_peers)
                    {
                        // The first update only records the position, so the spawn point is not
                        // measured against zero.
                        if (AntiCheat.posMap[peer] == Vector3.zero)
                        {
                            AntiCheat.posMap[peer] = peer.m_refPos;
                        }
                        else
                        {
                            if(AntiCheat.config.player_settings.anti_fly)
                            {
                                // Each axis is tested separately: stored (100,20,50) and new
                                // (110,36,50) give a y change of 16, above 15, so the peer is
                                // queued.
                                if (System.Math.Abs(peer.m_refPos.x - AntiCheat.posMap[peer].x) > 15 ||
                                    System.Math.Abs(peer.m_refPos.y - AntiCheat.posMap[peer].y) > 15 ||
                                    System.Math.Abs(peer.m_refPos.z - AntiCheat.posMap[peer].z) > 15)
                                {
                                    // The stored position stays unchanged, so later updates are
                                    // measured from the last accepted point.
                                    AntiCheat.toKick.Add(peer);
                                }
                                else
                                {
                                    AntiCheat.posMap[peer] = peer.m_refPos;
                                }
                            }
                        }

                        // Only ready peers with a character ZDO are checked; the flag is read from
                        // that ZDO's synced data.
                        if(peer.IsReady() && !peer.m_characterID.IsNone())
                        {
                            if (ZNet.instance.m_zdoMan.GetZDO(peer.m_characterID).GetBool("DebugFly") && !ZNet.instance.m_adminList.Contains(peer.m_rpc.GetSocket().GetHostName()))
                            {
                                AntiCheat.toKick.Add(peer);
                            }
                        }
                    }
                }

                if(AntiCheat.toKick.Count > 0)
                {
                    // A peer flagged by several checks appears more than once and gets one Kick or
                    // Ban call per entry.
                    foreach(var peer in AntiCheat.toKick)
                    {
                        if (AntiCheat.config.admins_bypass && ZNet.instance.m_adminList.Contains(peer.m_rpc.GetSocket().GetHostName()))
                        {
                            // skip and do nothing here :)
                        }
                        else
                        {
                            if (AntiCheat.config.ban_on_trigger)
                            {
                                ZNet.instance.Ban(peer.m_playerName);
                            }
                            else
                            {
                                ZNet.instance.Kick(peer.m_playerName);
                            }
                        }
                    }

                    // Clearing after the loop keeps handled peers from being processed again on
                    // the next update.
                    AntiCheat.toKick.Clear();
                }
            }
        }
    }
}
