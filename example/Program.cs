// Plays the host's part: loads the plug-in as BepInEx does, then lets one player die of each cause.
using System;
using System.Reflection;
using BepInEx;
using UnityEngine;

// The first command-line argument picks the language; with none, English is used.
string language = args.Length > 0 ? args[0] : "English";
Localization.instance.SetupLanguage(language);
Localization.instance.AddWord("enemy_troll", "Troll");

// BepInEx adds each plug-in class of the assembly to a GameObject, and Unity then calls its Awake.
foreach (Type type in Assembly.Load("ValkyrieDeathMessages").GetTypes())
{
    // Only classes that derive from BaseUnityPlugin and carry BepInPlugin get a GameObject; every
    // other type in the assembly is skipped.
    if (type.IsSubclassOf(typeof(BaseUnityPlugin)) && type.GetCustomAttribute<BepInPlugin>() != null)
    {
        new GameObject().AddComponent(type);
    }
}

Vector3 side = new Vector3(1f, 0f, 0f);
Character troll = new GameObject().AddComponent<Humanoid>();
troll.m_name = "$enemy_troll";
Die(side, null, troll);
Die(Vector3.down, player => player.m_inWater = true);
Die(Vector3.zero, player => player.GetSEMan().AddStatusEffect(new SE_Burning()));
Die(Vector3.zero, player =>
{
    player.GetSEMan().AddStatusEffect(new SE_Burning());
    player.GetSEMan().AddStatusEffect(new SE_Poison());
});
Die(Vector3.down, player => player.m_zanim.m_animator.SetBool(Animator.StringToHash("falling"), true));
// The same 1000-damage impact runs twice, once from an object with a TreeLog and once from a bare
// one.
foreach (bool tree in new[] { true, false })
{
    GameObject log = new GameObject();
    if (tree)
    {
        log.AddComponent<TreeLog>();
    }
    ImpactEffect impact = log.AddComponent<ImpactEffect>();
    impact.m_damages.m_damage = 1000f;
    impact.OnCollisionEnter(new Collision(new GameObject().AddComponent<Player>().gameObject, new Vector3(5f, 0f, 5f)));
}
Die(side);

// Each call makes a fresh player, lets setUp change it, then applies a 1000-damage hit from
// direction, by attacker or nobody.
static void Die(Vector3 direction, Action<Player> setUp = null, Character attacker = null)
{
    Player player = new GameObject().AddComponent<Player>();
    // Runs before the hit, so water, burning or falling state is already set when the damage
    // lands.
    setUp?.Invoke(player);
    HitData hit = new HitData { m_dir = direction };
    hit.m_damage.m_damage = 1000f;
    hit.SetAttacker(attacker);
    player.ApplyDamage(hit, true, true, HitData.DamageModifier.Normal);
}
