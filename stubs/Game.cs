// Plain stand-in for the game: what the mod patches and reads, enough to kill a player and chat.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Damage is plain subtraction: ApplyDamage takes the hit's total from m_health and calls OnDeath
/// whenever health ends at zero or below, so every later hit calls it again. ImpactEffect turns a
/// collision into such a hit at the first contact point, always pointing sideways. Chat.SendText
/// prints each line and keeps it in m_chatBuffer.
/// </summary>
public class Character : MonoBehaviour
{
    public string m_name = "";
    public float m_health = 100f;
    public bool m_inWater;
    public ZSyncAnimation m_zanim = new ZSyncAnimation();
    private readonly SEMan m_seman = new SEMan();

    public bool InWater() => m_inWater;
    public SEMan GetSEMan() => m_seman;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod)
    {
        m_health -= hit.m_damage.GetTotalDamage();
        if (m_health <= 0f)
        {
            OnDeath();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeath()
    {
    }
}

public class Humanoid : Character
{
}

public class Player : Humanoid
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDeath()
    {
    }
}

public class HitData
{
    public enum DamageModifier
    {
        Normal
    }

    public struct DamageTypes
    {
        public float m_damage;

        public bool HaveDamage() => m_damage > 0f;
        public float GetTotalDamage() => m_damage;
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    private Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;
    public Character GetAttacker() => m_attacker;
}

public class ImpactEffect : MonoBehaviour
{
    public HitData.DamageTypes m_damages;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCollisionEnter(Collision info)
    {
        HitData hit = new HitData { m_damage = m_damages, m_point = info.contacts[0].point, m_dir = new Vector3(1f, 0f, 0f) };
        info.gameObject.GetComponent<Character>().ApplyDamage(hit, true, true, HitData.DamageModifier.Normal);
    }
}

public class TreeLog : MonoBehaviour
{
}

public class StatusEffect
{
    public string m_name = "";
}

public class SE_Burning : StatusEffect
{
}

public class SE_Poison : StatusEffect
{
}

public class SE_Smoke : StatusEffect
{
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public void AddStatusEffect(StatusEffect statusEffect) => m_statusEffects.Add(statusEffect);
    public List<StatusEffect> GetStatusEffects() => m_statusEffects;
}

public class ZSyncAnimation
{
    public Animator m_animator = new Animator();
}

public class Localization
{
    public static Localization instance = new Localization();
    private readonly Dictionary<string, string> m_words = new Dictionary<string, string>();
    private string m_language = "English";

    public void SetupLanguage(string language) => m_language = language;
    public string GetSelectedLanguage() => m_language;
    public void AddWord(string key, string word) => m_words[key] = word;

    // A "$token" becomes its word; anything else stays as it is.
    public string Localize(string text) => text.StartsWith("$") && m_words.TryGetValue(text.Substring(1), out string word) ? word : text;
}

public class Talker
{
    public enum Type
    {
        Shout
    }
}

public class Chat
{
    public static Chat instance = new Chat();
    public List<string> m_chatBuffer = new List<string>();

    public void SendText(Talker.Type type, string text)
    {
        Console.WriteLine(type + ": " + text);
        m_chatBuffer.Add(text);
    }
}
