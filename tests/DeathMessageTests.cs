using System.Linq;
using UnityEngine;
using Xunit;

// The mod's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DeathMessageTests
{
    /// <summary>
    /// A sideways hit, unlike the Vector3.down used by the drowning and falling cases.
    /// </summary>
    static readonly Vector3 Side = new Vector3(1f, 0f, 0f);

    static DeathMessageTests()
    {
        // Started as the game does it, so Awake applies the patches.
        new GameObject().AddComponent<ValkyrieDeathMessages.ValkyrieDeathMessages>();
        // Localize looks words up by token alone and ignores the selected language, so these
        // Spanish words come back even while English is set.
        Localization.instance.AddWord("enemy_leech", "Sanguijuela");
        Localization.instance.AddWord("enemy_eikthyr", "Eikthyr");
        Localization.instance.AddWord("se_freezing_name", "Congelado");
    }

    public DeathMessageTests() => Localization.instance.SetupLanguage("English");

    static Player NewPlayer() => new GameObject().AddComponent<Player>();

    static Character Creature(string name)
    {
        Character creature = new GameObject().AddComponent<Humanoid>();
        creature.m_name = name;
        return creature;
    }

    /// <summary>
    /// The attacker may be null. 10 damage leaves the player alive at 90 health, while 1000 takes
    /// health below zero, so ApplyDamage calls OnDeath.
    /// </summary>
    static void Hit(Character character, Vector3 direction, float damage, Character attacker = null)
    {
        HitData hit = new HitData { m_dir = direction };
        hit.m_damage.m_damage = damage;
        hit.SetAttacker(attacker);
        character.ApplyDamage(hit, true, true, HitData.DamageModifier.Normal);
    }

    // The one line shouted while the action runs.
    static string Shout(System.Action action)
    {
        int sent = Chat.instance.m_chatBuffer.Count;
        action();
        // Single throws unless exactly one line was added during the action, so every assertion
        // also proves a death shouts exactly once.
        return Chat.instance.m_chatBuffer.Skip(sent).Single();
    }

    // Kills the player with one hit.
    static string Die(Player player, Vector3 direction, Character attacker = null) => Shout(() => Hit(player, direction, 1000f, attacker));

    /// <summary>
    /// TreeLog is added before ImpactEffect only when tree is true. The collision targets the
    /// player's game object, so the player's own Character component takes the damage.
    /// </summary>
    static void Collide(Player player, float damage, bool tree, Vector3 point)
    {
        GameObject log = new GameObject();
        if (tree)
        {
            log.AddComponent<TreeLog>();
        }
        ImpactEffect impact = log.AddComponent<ImpactEffect>();
        impact.m_damages.m_damage = damage;
        impact.OnCollisionEnter(new Collision(player.gameObject, point));
    }

    /// <summary>
    /// The German row expects English wording with no article. The Spanish rows expect tokens
    /// resolved through the words added above: Sanguijuela takes una and Eikthyr takes none.
    /// </summary>
    [Theory]
    [InlineData("English", "Troll", "I was slain by a Troll!")]
    [InlineData("English", "ogre", "I was slain by an ogre!")]
    [InlineData("English", "", "I was slain by !")]
    [InlineData("Spanish", "$enemy_leech", "¡Me mató una Sanguijuela!")]
    [InlineData("Spanish", "$enemy_eikthyr", "¡Me mató Eikthyr!")]
    [InlineData("Spanish", "Troll", "¡Me mató un Troll!")]
    [InlineData("German", "Troll", "I was slain by Troll!")]
    public void SlainByCreatureTakesTheArticleOfTheLanguage(string language, string name, string expected)
    {
        Localization.instance.SetupLanguage(language);
        Assert.Equal(expected, Die(NewPlayer(), Side, Creature(name)));
    }

    [Fact]
    public void DrownedOnlyInWaterWhenHitStraightDown()
    {
        Player swimmer = NewPlayer();
        swimmer.m_inWater = true;
        // The same downward hit gives drowning only with m_inWater set; a fresh player on land
        // gets the unknown cause.
        Assert.Equal("I drowned!", Die(swimmer, Vector3.down));
        Assert.Equal("I died of unknown causes!", Die(NewPlayer(), Vector3.down));
    }

    [Fact]
    public void StatusEffectsNameOneCauseOrCombineSeveral()
    {
        Player player = NewPlayer();
        player.GetSEMan().AddStatusEffect(new SE_Burning());
        player.GetSEMan().AddStatusEffect(new SE_Poison());
        player.GetSEMan().AddStatusEffect(new SE_Smoke());
        // The effects are added as burning, poison, smoke, but the expected line names them smoke,
        // poison, then fire.
        Assert.Equal("I succumbed to a mix of smoke, poison, and finally fire!", Die(player, Vector3.zero));

        // Found by its token, whatever the language.
        Localization.instance.SetupLanguage("Spanish");
        Player frozen = NewPlayer();
        frozen.GetSEMan().AddStatusEffect(new StatusEffect { m_name = "$se_freezing_name" });
        Assert.Equal("¡Morí por frío!", Die(frozen, Vector3.zero));
    }

    [Fact]
    public void FallingGivesGravity()
    {
        Player player = NewPlayer();
        player.m_zanim.m_animator.SetBool(Animator.StringToHash("falling"), true);
        Assert.Equal("I fell to my death!", Die(player, Vector3.down));
    }

    [Fact]
    public void ImpactNamesATreeLogAndIgnoresHarmlessOnes()
    {
        Assert.Equal("I was crushed by a falling tree!", Shout(() => Collide(NewPlayer(), 1000f, true, new Vector3(1f, 2f, 3f))));
        Assert.Equal("I was struck down by an impact!", Shout(() => Collide(NewPlayer(), 1000f, false, new Vector3(4f, 5f, 6f))));

        // The harmless impact is not kept, so its own hit does not match the last impact.
        Player player = NewPlayer();
        Assert.Equal("I died of unknown causes!", Shout(() =>
        {
            Collide(player, 0f, false, new Vector3(7f, 8f, 9f));
            // OnDeath is called directly because a zero-damage hit never lowers health enough for
            // ApplyDamage to call it.
            player.OnDeath();
        }));
    }

    [Fact]
    public void OnlyTheLastHitCountsAndAnUnknownOneSaysSo()
    {
        Player player = NewPlayer();
        Hit(player, Side, 10f, Creature("Troll"));
        // The Troll's 10 damage leaves the player alive. The killing hit has no attacker, and the
        // expected unknown cause shows the earlier attacker is not reused.
        Assert.Equal("I died of unknown causes!", Die(player, Side));
    }

    [Fact]
    public void ShoutsOnceOnDeathAndOnlyForPlayers()
    {
        Player player = NewPlayer();
        Hit(player, Side, 10f, Creature("Troll"));
        // The boar is a Humanoid, not a Player. Its lethal hit comes after the Troll's, yet the
        // player's death must still name the Troll.
        Hit(Creature("Boar"), Side, 1000f);
        Assert.Equal("I was slain by a Troll!", Shout(() =>
        {
            // Two OnDeath calls run inside one Shout, so Single fails if the second call shouts
            // again.
            player.OnDeath();
            player.OnDeath();
        }));
    }
}
