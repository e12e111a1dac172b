/*
 * Builds a chat message naming what killed the local player, using three Harmony prefixes that
 * share static state. The ImpactEffect prefix records the last damaging collision and whether it
 * came from a tree log. The Character.ApplyDamage prefix runs on every damage application to a
 * player, sorts the hit into a cause and overwrites deathMessage. The Player.OnDeath prefix shouts
 * that message and clears it, so the text always describes the last hit taken before death.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace ValkyrieDeathMessages
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [Jotunn.Utils.NetworkCompatibility(CompatibilityLevel.NotEnforced, VersionStrictness.None)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    internal class ValkyrieDeathMessages : BaseUnityPlugin
    {
        /// <summary>
        /// BepInEx identifies the plugin by this GUID, and the dependency attribute below makes
        /// Jotunn load first.
        /// </summary>
        public const string PluginGUID = "com.jotunn.jotunnmodstub.valkyrie_death_messages";
        public const string PluginName = "ValkyrieDeathMessages";
        public const string PluginVersion = "0.3.6";
        
        // Use this class to add your own localization to the game
        // https://valheim-modding.github.io/Jotunn/tutorials/localization.html
        public static CustomLocalization CustomLocalization = LocalizationManager.Instance.GetLocalization();
        
        // Harmony patch to run your code
        // https://harmony.pardeike.net/articles/basics.html
        private static readonly Harmony Harmony = new Harmony("mod.valkyrie_death_messages");
        //If ImpactEffect was the last thing you were near before dying, something you stepped on dealing damage is probably what killed you
        private static readonly int Falling = Animator.StringToHash("falling");
        /// <summary>
        /// Assigned only by the ImpactEffect prefix, so it stays set until a later damaging impact
        /// replaces it.
        /// </summary>
        private static Collision lastImpact = null;
        /// <summary>
        /// Goes with lastImpact and is overwritten in the same step, so the two always describe the
        /// same collision.
        /// </summary>
        private static bool wasTree = false;

        /// <summary>
        /// Written by the ApplyDamage prefix and read by the OnDeath prefix; an empty value means
        /// there is nothing to send.
        /// </summary>
        private static string deathMessage = "";
        
        // Called when the mod is first loaded.
        private void Awake()
        {
            // Applies every [HarmonyPatch] nested class below; no message can be built for damage
            // that happens before this runs.
            Harmony.PatchAll();
            Jotunn.Logger.LogInfo("Valkyrie death messages has loaded.");
        }

        [HarmonyPatch(typeof(ImpactEffect), nameof(ImpactEffect.OnCollisionEnter))]
        public static class PatchImpactEffect
        {
            [HarmonyPrefix]
            static void Prefix(ImpactEffect __instance, Collision info)
            {
                // Collisions that deal no damage return early so they cannot replace the recorded
                // impact.
                if (!__instance.m_damages.HaveDamage()) return;
                lastImpact = info;
                wasTree = __instance.GetComponent<TreeLog>() != null;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
        public static class PatchApplyDamage
        {
            /// <summary>
            /// Takes the raw name token rather than the localized text, so the article depends on
            /// the creature and not on the translation. Example: "$enemy_tick" gives "una ", any
            /// unlisted token such as a troll gives "un ", and bosses get no article.
            /// </summary>
            static string GetSpanishArticle(string word)
            {
                switch (word)
                {
                    case "$enemy_abomination":
                    case "$enemy_leech":
                    case "$enemy_serpent":
                    case "$enemy_tick":
                    case "$enemy_root":
                    case "root":
                    case "Root":
                        return "una ";
                    case "$enemy_eikthyr":
                    case "$enemy_gdking":
                    case "$enemy_bonemass":
                    case "$enemy_dragon":
                    case "$enemy_goblinking":
                    case "$enemy_seekerqueen":
                        return "";
                    default:
                        return "un ";
                }
            }

            /// <summary>
            /// Looks only at the first character of the localized name: "Abomination" gives "an "
            /// and "Troll" gives "a ".
            /// </summary>
            static string GetEnglishArticle(string localizedWord)
            {
                // A creature name that localizes to "" gets no article.
                if (localizedWord.Length == 0) return "";
                char first = localizedWord[0];
                
                if (first == 'A' || first == 'a' || first == 'E' || first == 'e' || first == 'I' || first == 'i' || first == 'O' || first == 'o' || first == 'U' || first == 'u')
                {
                    return "an ";
                }
                
                return "a ";
            }

            [HarmonyPrefix]
            static void Prefix(Character __instance, HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod)
            {
                // Damage to non-player characters is ignored, and the pattern binding supplies the
                // player used below.
                if (!(__instance is Player player)) return;
                // Clears the text left by the previous hit, so only the latest hit decides the
                // cause.
                deathMessage = "";

                //Damage last inflicted by another character
                Character attacker = hit.GetAttacker();
                // The branches are checked in priority order: attacker, drowning, status effects,
                // falling, then a recorded impact.
                if (attacker != null)
                {
                    string attackerName = Localization.instance.Localize(attacker.m_name);
                    deathMessage = CustomLocalization.TryTranslate("$slain_by");

                    // In any other language no article is inserted.
                    switch (Localization.instance.GetSelectedLanguage())
                    {
                        case "English":
                            deathMessage += GetEnglishArticle(attackerName);
                            break;
                        case "Spanish":
                            deathMessage += GetSpanishArticle(attacker.m_name);
                            break;
                    }

                    // English example: the "$slain_by" text, then "a ", then "Troll", then "!".
                    deathMessage += attackerName + "!";
                }
                //Damage last inflicted by water
                else if (player.InWater() && hit.m_dir.Equals(Vector3.down))
                {
                    // This counts as drowning when the player is in water and the hit direction is
                    // exactly straight down.
                    deathMessage = CustomLocalization.TryTranslate("$drowned");
                }
                //Damage last inflicted by status effects with no impact
                else if (hit.m_dir.Equals(Vector3.zero))
                {
                    List<string> statusEffectCauses = new List<string>();
                    foreach (StatusEffect statusEffect in player.GetSEMan().GetStatusEffects())
                    {
                        if (statusEffect.GetType() == typeof(SE_Burning))
                        {
                            statusEffectCauses.Add(CustomLocalization.TryTranslate("$fire"));
                        }
                        else if (statusEffect.GetType() == typeof(SE_Poison))
                        {
                            statusEffectCauses.Add(CustomLocalization.TryTranslate("$poison"));
                        }
                        else if (statusEffect.m_name.Equals("$se_freezing_name"))
                        {
                            // Freezing is matched by its name token, while the other effects are
                            // matched by their exact type.
                            statusEffectCauses.Add(CustomLocalization.TryTranslate("$freezing"));
                        }
                        else if (statusEffect.GetType() == typeof(SE_Smoke))
                        {
                            statusEffectCauses.Add(CustomLocalization.TryTranslate("$smoke"));
                        }
                    }

                    // With causes [fire, poison, smoke] the loop adds "smoke, poison, ", and then
                    // the combiner and "fire!" follow. If no known effect is active, the message
                    // stays empty and falls through to "$unknown".
                    if (statusEffectCauses.Count > 1)
                    {
                        deathMessage = CustomLocalization.TryTranslate("$combination");
                        for (int i = statusEffectCauses.Count - 1; i >= 1; i--)
                        {
                            deathMessage += statusEffectCauses[i] + ", ";
                        }
                        deathMessage += CustomLocalization.TryTranslate("$combination_combiner") + statusEffectCauses[0] + "!";
                    }
                    else if (statusEffectCauses.Count > 0)
                    {
                        deathMessage = CustomLocalization.TryTranslate("$status_effect") + statusEffectCauses[0] + "!";
                    }
                }
                //Falling because of gravity
                else if (player.m_zanim.m_animator.GetBool(Falling))
                {
                    // Reads the "falling" animator bool, hashed once into Falling.
                    deathMessage = CustomLocalization.TryTranslate("$gravity");
                }
                //Some ImpactEffect developed damage perhaps
                else if (lastImpact != null && hit.m_point.Equals(lastImpact.contacts[0].point))
                {
                    // This is reached only when the hit point equals the first contact point of
                    // the last recorded damaging collision.
                    deathMessage = wasTree ? CustomLocalization.TryTranslate("$tree") : CustomLocalization.TryTranslate("$impact");
                }

                if (!string.IsNullOrEmpty(deathMessage)) return;

                // Fallback, so any damage to a player leaves a non-empty message.
                deathMessage = CustomLocalization.TryTranslate("$unknown");
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.OnDeath))]
        public static class PatchOnDeath
        {
            [HarmonyPrefix]
            static void Prefix()
            {
                // Returns when no player damage has been classified since the last death.
                if (deathMessage.Length <= 0) return;

                // Sent as a Shout through the chat.
                Chat.instance.SendText(Talker.Type.Shout, deathMessage);
                // Cleared so a later death without new damage does not repeat the old message.
                deathMessage = "";
            }
        }
    }
}
