// The example: does the host's part. Builds one scene in code on the engine stand-in (stubs/), runs frames and
// prints what happens. Argument: the Enemy mode field to switch on (defendMod, wayMod, stayMod, walkMod,
// knifeMod, allFireMod); none means wayMod.
using System;
using System.Linq;
using UnityEngine;

public static class Demo
{
    static GameObject Make(float x, int layer = 0, Transform parent = null)
    {
        var g = new GameObject { layer = layer };
        g.transform.position = new Vector3(x, 0, 0);
        g.transform.parent = parent;
        return g;
    }

    // A prefab is an asset: it is not in the scene, only its copies are.
    static GameObject Prefab(string tag)
    {
        var g = new GameObject { tag = tag };
        Scene.objects.Remove(g);
        return g;
    }

    // The player at x 0; the soldier at x 10, calm, facing away from the player, its fields set as in the inspector.
    public static Enemy Build(string mode)
    {
        Scene.objects.Clear();
        var player = Make(0, 10);
        player.tag = "Player";
        player.AddComponent<Collider2D>().size = new Vector2(1, 2);
        var soldier = Make(10, 9);
        soldier.transform.localScale = new Vector3(-1, 1, 1);
        soldier.AddComponent<Rigidbody2D>();
        var body = soldier.AddComponent<Collider2D>();
        body.size = new Vector2(1, 2);
        var head = soldier.AddComponent<Collider2D>();
        head.size = new Vector2(0.5f, 0.5f);
        var anim = soldier.AddComponent<Animator>();
        var enemy = soldier.AddComponent<Enemy>();
        var ai = soldier.AddComponent<AI_control>();
        soldier.AddComponent<control>();
        enemy.target = player;
        enemy.speed = 2;
        enemy.fastspeed = 4;
        enemy.jump = 5;
        enemy.distLook = 11;
        enemy.distFire = 4;
        enemy.calm = true;
        enemy.point = new[] { Make(13).transform, Make(6).transform };
        enemy.Mask = 1 << 10;
        enemy.m_Anim = anim;
        typeof(Enemy).GetField(mode).SetValue(enemy, true);
        ai.launchPosition = Make(9.5f, 0, soldier.transform).transform;
        ai.Bullet = Prefab("Bullet").AddComponent<Rigidbody2D>();
        ai.Muzzle = Make(9.4f, 0, soldier.transform);
        ai.Muzzle.active = false;
        ai.alarm = Prefab("Alarm");
        ai.m_Anim = anim;
        ai.controller = enemy;
        ai.collider0 = body;
        ai.collider1 = head;
        ai.Sound = soldier.AddComponent<AudioSource>();
        ai.Sound_fire = new AudioClip();
        ai.Sound_die = new[] { new AudioClip(), new AudioClip() };
        return enemy;
    }

    static void Main(string[] args)
    {
        var enemy = Build(args.Length > 0 ? args[0] : "wayMod");
        var soldier = enemy.gameObject;
        for (int frame = 0; frame <= 550; frame++)
        {
            // As a player's shot would.
            if (frame == 400) soldier.SendMessage("Die", 0);
            if (frame % 25 == 0)
                Console.WriteLine($"t={Time.time:0.0} x={soldier.transform.position.x:0.00} calm={enemy.calm} fire={soldier.GetComponent<AI_control>().fire}"
                    + $" bullets={Scene.objects.Count(o => o.tag == "Bullet")} alarm={Scene.objects.Any(o => o.tag == "Alarm")}"
                    + $" run={enemy.m_Anim.GetBool("run")} knife={enemy.m_Anim.GetBool("knife")} die={enemy.m_Anim.GetBool("die")}"
                    + $" inScene={Scene.objects.Contains(soldier)}");
            Scene.Frame(0.02f);
        }
    }
}
