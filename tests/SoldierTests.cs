// Tests of the soldier on the example's scene (Demo.Build). One class: the stand-in's scene is
// static, so the tests run one after another.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Demo.Build clears Scene.objects, but Time.time keeps running from test to test, so every test
/// measures time from its own start.
/// </summary>
public class SoldierTests
{
    /// <summary>
    /// The value 1/32 is exact in binary, so frame times such as 32 * dt = 1 compare exactly.
    /// </summary>
    const float dt = 1 / 32f;

    // The example's scene in the given mode, the soldier at x 10 facing left toward the player at playerX.
    static Enemy Soldier(string mode, float playerX, bool calm = false)
    {
        var enemy = Demo.Build(mode);
        enemy.calm = calm;
        enemy.transform.localScale = new Vector3(1, 1, 1);
        enemy.target.transform.position = new Vector3(playerX, 0, 0);
        return enemy;
    }

    static void Run(float seconds)
    {
        // Makes ceil(seconds * 32) frames: Run(1) makes 32 frames, and Run(0.2f) makes 7, because
        // 6/32 is below 0.2 but 7/32 is not.
        for (float t = 0; t < seconds; t += dt) Scene.Frame(dt);
    }

    static int Bullets() => Scene.objects.Count(o => o.tag == "Bullet");

    class Victim : MonoBehaviour
    {
        /// <summary>
        /// Receives the argument of a Die message through Scene.Call, which also finds non-public
        /// methods; -1 means no message has arrived.
        /// </summary>
        public int died = -1;
        void Die(int i) { died = i; }
    }

    /// <summary>
    /// The mask covers layers 8 and 10, so every row is within reach of the ray; the tag makes no
    /// difference, and only the layer-10 rows raise the alarm, with speed 4 and an Alarm child.
    /// </summary>
    [Theory]
    [InlineData("Player", 10, true)]
    [InlineData("Bullet", 10, true)]
    [InlineData("Player", 8, false)]
    public void Sight_raises_the_alarm_only_on_layer_10(string tag, int layer, bool alarmed)
    {
        var enemy = Soldier("stayMod", 5, calm: true);
        enemy.target.tag = tag;
        enemy.target.layer = layer;
        enemy.Mask = 1 << 10 | 1 << 8;
        Scene.Frame(dt);
        Assert.Equal(!alarmed, enemy.calm);
        Assert.Equal(alarmed ? enemy.fastspeed : 2, enemy.speed);
        Assert.Equal(alarmed, Scene.objects.Any(o => o.tag == "Alarm" && o.transform.parent == enemy.transform));
    }

    [Fact]
    public void Guard_turns_every_wait_seconds()
    {
        // The player is far away at x 100; each flip is logged at its frame time i * dt, and 11 s
        // gives at least two flips for any wait up to 5 s.
        var enemy = Soldier("defendMod", 100, calm: true);
        var flips = new List<float>();
        for (int i = 1; i <= 11 * 32; i++)
        {
            var before = enemy.transform.localScale.x;
            Scene.Frame(dt);
            if (enemy.transform.localScale.x != before) flips.Add(i * dt);
        }
        float wait = flips[0];
        Assert.InRange(wait, 1, 5);
        Assert.Equal(System.MathF.Round(wait), wait);
        // With a wait of 3 s, the flips must fall at exactly 3, 6 and 9 s.
        Assert.Equal(Enumerable.Range(1, flips.Count).Select(k => k * wait), flips);
    }

    [Fact]
    public void Patrol_walks_each_point_and_starts_again_at_the_first()
    {
        var enemy = Soldier("wayMod", 100, calm: true);
        var reached = new List<float>();
        // The points lie at x 13 and x 6; the legs of 3, 7 and 7 units at speed 2 take 8.5 s,
        // within the 10 s run.
        for (int i = 0, way = 0; i < 10 * 32; i++, Scene.Frame(dt))
            if (enemy.wayNow != way) { way = enemy.wayNow; reached.Add(enemy.transform.position.x); }
        Assert.True(enemy.calm);
        Assert.InRange(reached[0], 12.5f, 13);
        Assert.InRange(reached[1], 6, 6.5f);
        Assert.InRange(reached[2], 12.5f, 13);
    }

    [Theory]
    [InlineData("wayMod", 4)]
    [InlineData("walkMod", 1)]
    public void Chase_closes_in_to_distFire_or_1_in_walkMod(string mode, float stop)
    {
        // The player at x 4 is 6 units from the soldier; the vertical velocity of 0.5 checks that
        // the chase changes only the x part.
        var enemy = Soldier(mode, 4);
        enemy.Mask = 0;
        var body = enemy.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, 0.5f);
        Scene.Frame(dt);
        Assert.Equal(-enemy.speed, body.velocity.x);
        Assert.Equal(0.5f, body.velocity.y);
        Assert.True(enemy.m_Anim.GetBool("run"));
        Run(5);
        // The soldier stops within one frame's step (2 * dt = 0.0625) short of the distance: in
        // wayMod, x ends between 7.9375 and 8.
        Assert.InRange(enemy.transform.position.x - 4, stop - enemy.speed * dt, stop);
        Assert.Equal(0, body.velocity.x);
        Assert.False(enemy.m_Anim.GetBool("run"));
    }

    [Fact]
    public void Shooting_fires_a_bullet_every_rate_seconds()
    {
        // The player is 3 units away, inside distFire 4; with a rate of 0.125, the 32 frames of
        // Run(1) give 8 bullets.
        var enemy = Soldier("stayMod", 7);
        var ai = enemy.GetComponent<AI_control>();
        ai.rate = 0.125f;
        Run(1);
        Assert.True(ai.fire);
        Assert.Equal(8, Bullets());
        Assert.True(ai.Muzzle.active);
        Assert.Same(ai.Sound_fire, ai.Sound.clip);
        Assert.InRange(ai.Sound.pitch, 0.95f, 1.05f);
        foreach (var bullet in Scene.objects.Where(o => o.tag == "Bullet"))
        {
            Assert.Equal(-1, bullet.transform.localScale.x);
            Assert.InRange(bullet.transform.rotation.z, -ai.accuraty, ai.accuraty);
        }
    }

    [Fact]
    public void Shooting_stops_and_calms_at_once_when_the_player_is_on_another_layer_and_a_new_alarm_gets_its_own_12_s()
    {
        // The steps are 6 s alarmed, then 0.5 s in sight on layer 10, one frame on layer 8, and
        // one frame back on layer 10.
        var enemy = Soldier("stayMod", 7);
        enemy.Mask = 0;
        Run(6);
        enemy.Mask = 1 << 10 | 1 << 8;
        Run(0.5f);
        enemy.target.layer = 8;
        Scene.Frame(dt);
        Assert.False(enemy.GetComponent<AI_control>().fire);
        Assert.True(enemy.calm);
        enemy.target.layer = 10;
        Scene.Frame(dt);
        enemy.Mask = 0;
        // About 13 s have passed since the first alarm, so the soldier staying alarmed shows that
        // the new alarm restarted its count.
        Run(6.5f);
        Assert.False(enemy.calm);
    }

    [Fact]
    public void Calms_after_12_s_without_a_hit_and_a_new_alarm_gets_its_own_12_s()
    {
        var enemy = Soldier("stayMod", 4);
        enemy.speed = enemy.fastspeed;
        enemy.Mask = 0;
        // These are 381 frames, about 11.906 s, and the 7 frames that follow bring the total to
        // about 12.125 s.
        Run(11.9f);
        Assert.False(enemy.calm);
        Run(0.2f);
        Assert.True(enemy.calm);
        Assert.Equal(2.5f, enemy.speed);
        enemy.Mask = 1 << 10;
        enemy.stayMod = false;
        Scene.Frame(dt);
        for (int i = 0; i < 5; i++, Scene.Frame(dt)) Assert.False(enemy.calm);
        // The player at x 4 is left of the soldier at x 10.
        Assert.True(enemy.left);
    }

    [Fact]
    public void Knife_sends_Die_to_the_target()
    {
        var enemy = Soldier("knifeMod", 7);
        var victim = enemy.target.AddComponent<Victim>();
        Scene.Frame(dt);
        Assert.True(enemy.m_Anim.GetBool("knife"));
        Assert.Equal(0, victim.died);
    }

    [Fact]
    public void Area_fire_shoots_with_nothing_in_sight()
    {
        // The player is 100 units away and the mask is 0, yet the 7 frames of Run(0.2f) must still
        // fire.
        var enemy = Soldier("allFireMod", 100);
        enemy.Mask = 0;
        Run(0.2f);
        Assert.True(enemy.GetComponent<AI_control>().fire);
        Assert.True(Bullets() > 0);
    }

    [Fact]
    public void Jump_sets_vertical_velocity_and_keeps_horizontal()
    {
        var enemy = Soldier("stayMod", 100);
        var body = enemy.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(3, 0);
        // SendMessage calls synchronously, so the velocity is already set when the next line runs.
        enemy.gameObject.SendMessage("Jamp");
        Assert.Equal(new Vector2(3, enemy.jump), body.velocity);
    }

    [Fact]
    public void Death_stops_everything_and_removes_the_soldier_2_s_later()
    {
        var enemy = Soldier("stayMod", 7);
        var ai = enemy.GetComponent<AI_control>();
        Run(0.5f);
        enemy.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 1);
        enemy.gameObject.SendMessage("Die", 0);
        Assert.False(ai.fire);
        Assert.Contains(ai.Sound.clip, ai.Sound_die);
        Assert.Equal(0.3f, ai.Sound.volume);
        Assert.True(ai.m_Anim.GetBool("die"));
        Assert.False(enemy.enabled || ai.collider0.enabled || ai.collider1.enabled);
        Assert.Equal(new Vector2(0, 0), enemy.GetComponent<Rigidbody2D>().velocity);
        int bullets = Bullets();
        // These 61 frames last about 1.906 s, and the 7 frames after them reach about 2.125 s; the
        // Muzzle goes with the soldier because Destroy recurses into children.
        Run(1.9f);
        Assert.Contains(enemy.gameObject, Scene.objects);
        Assert.Equal(bullets, Bullets());
        Run(0.2f);
        Assert.DoesNotContain(enemy.gameObject, Scene.objects);
        Assert.DoesNotContain(ai.Muzzle, Scene.objects);
    }
}
