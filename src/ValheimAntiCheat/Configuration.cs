/*
 * JSON-backed settings: each property maps to a snake_case key, and keys missing from the file
 * keep the defaults set here.
 */
using Newtonsoft.Json;
using System.IO;
namespace ValheimAntiCheat.Configuration
{
    public class Configuration
    {
        [JsonProperty("ban_on_trigger")]
        public bool ban_on_trigger { get; set; } = false;


        [JsonProperty("admins_bypass")]
        public bool admins_bypass { get; set; } = false;


        [JsonProperty("player_settings")]
        public PlayerSettings player_settings { get; set; } = new PlayerSettings();

        /// <summary>
        /// Nested block under player_settings; god mode and damage boost checks default on, fly and
        /// debug checks off.
        /// </summary>
        public class PlayerSettings
        {
            [JsonProperty("anti_fly")]
            public bool anti_fly { get; set; } = false;

            [JsonProperty("anti_debug_mode")]
            public bool anti_debug_mode { get; set; } = false;

            [JsonProperty("anti_god_mode")]
            public bool anti_god_mode { get; set; } = true;

            [JsonProperty("anti_damage_boost")]
            public bool anti_damage_boost { get; set; } = true;
        }

        /// <summary>
        /// Awake calls this only when no file exists, so the first run writes out every default.
        /// </summary>
        public void Save()
        {
            File.WriteAllText(AntiCheat.configPath, JsonConvert.SerializeObject(this));
        }
    }
}
