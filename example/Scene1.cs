// Scene 1 (stage) as the host builds it: grid, creator with its prefabs and pools, mother flower, bullet pools,
// camera, player cannons, touch panel and drag seeds. World units: 100 px each, camera 6.4 high, mother at (0, 0).
using UnityEngine;
using EZObjectPools;
using Gamelogic.Grids2;
using static Host;

public static class Scene1
{
    /// <summary>
    /// Same order as in Scene0. The flower prefab at index k is tagged "Cannon" plus Kinds[k], so
    /// index 0 gives CannonFast and index 5, the line flower, gives CannonLine.
    /// </summary>
    static readonly string[] Kinds = { "Fast", "Back", "Poison", "Splash", "Aggro", "Line" };

    public static void Build()
    {
        var cam = Make("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera), typeof(O_MainCamera));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 6.4f;
        Sprite("BackgroundSprite", null, Vector3.zero);

        // Game.Run's "cell" command finds this object by the name O_SetGrid and reads its O_Sets
        // grid.
        var sets = Make("O_SetGrid", null, Vector3.zero, typeof(O_Sets), typeof(GridEventTrigger)).GetComponent<O_Sets>();
        sets.cellSprite = Blank("Cell");
        sets.flowerTopSprite = Blanks("FlowerTop", 30);
        sets.flowerBottomSprite = Blanks("FlowerBottom", 30);

        // Mother flower: bugs that touch the hill (tag Player) hurt it.
        var hill = Sprite("O_Hill", null, Vector3.zero);
        hill.tag = "Player";
        // At 100 px per unit, a radius of 0.4 gives a hit circle 40 px in radius.
        hill.AddComponent<CircleCollider2D>().radius = 0.4f;
        Sprite("MotherBottom", null, Vector3.zero);
        Make("MotherGrid", null, Vector3.zero);

        // The inactive shelf keeps every stage template out of play. Copies made from these
        // templates come out active.
        var shelf = Shelf("StagePrefabs");
        var creator = Make("O_Creator", null, Vector3.zero, typeof(O_Creator)).GetComponent<O_Creator>();
        creator.dieMotherFlower = Blank("DieMother");
        creator.dieMotherFlowerBottom = Blank("DieMotherBottom");
        creator.pinkBlood = Blanks("PinkBlood", 4);
        creator.blueBlood = Blanks("BlueBlood", 4);
        creator.purpleBlood = Blanks("PurpleBlood", 4);
        creator.yellowBlood = Blanks("YellowBlood", 4);
        creator.greenBlood = Blanks("GreenBlood", 4);
        creator.blackBlood = Blanks("BlackBlood", 2);
        creator.poisonGas = Sprite("PoisonGas", shelf, Vector3.zero);
        creator.particlePrefab = Sprite("Particle", shelf, Vector3.zero);
        creator.bloodObject = Sprite("Blood", shelf, Vector3.zero);
        var bomb = Sprite("Bomb", shelf, Vector3.zero);
        bomb.tag = "Bomb";
        // Collider radii scale with the object, so radius 1 at scale 0.1 reaches 0.1 units, which
        // is 10 px.
        bomb.AddComponent<CircleCollider2D>().radius = 1;
        bomb.transform.localScale = Vector3.one * 0.1f;
        creator.bombPrefab = bomb;
        var bug = Bug(shelf);
        // One bug template fills all four bug slots and the single block slot.
        creator.bugPrefab = new[] { bug, bug, bug, bug };
        creator.blockPrefab = new[] { bug };
        creator.flowerPrefab = new GameObject[6];
        // Flowers 0 to 4 use the round-flower builder. Slot 5 gets the line flower, matching
        // Kinds[5] = "Line".
        for (int k = 0; k < 5; k++)
        {
            creator.flowerPrefab[k] = Flower(shelf, k);
        }
        creator.flowerPrefab[5] = LineFlower(shelf);

        // Pooled bugs live under O_BugParent, whose children O_Creator walks on a revive.
        creator.bugPool = Pool("O_BugParent", bug, 60);
        creator.bloodPool = Pool("O_BloodPool", creator.bloodObject, 80);
        foreach (string kind in new[] { "Fast", "Back", "Splash" })
        {
            // Only three bullet kinds exist. Each is tagged and pooled under its kind, for example
            // tag BulletFast with pool O_BulletFast.
            var bullet = Sprite("Bullet" + kind, shelf, Vector3.zero);
            bullet.tag = "Bullet" + kind;
            bullet.AddComponent<Rigidbody2D>();
            bullet.AddComponent<CircleCollider2D>().radius = 0.15f;
            bullet.AddComponent<O_Bullet>();
            Pool("O_Bullet" + kind, bullet, 30);
        }

        var player = Make("O_Player", null, Vector3.zero, typeof(O_Player)).transform;
        // The six cannon sprites hang under O_Player. Their names (Lazer, Stun) differ from the
        // flower kinds.
        foreach (string name in new[] { "Fast", "Back", "Poison", "Splash", "Lazer", "Stun" })
        {
            Sprite("O_Cannon" + name, player, Vector3.zero);
        }
        foreach (string name in new[] { "O_FirstLine", "O_SecondLine" })
        {
            var line = Sprite(name, null, Vector3.zero);
            line.AddComponent<LineRenderer>();
            line.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 1);
        }
        for (int i = 1; i <= 3; i++)
        {
            Sprite("O_ClickPosition" + i, null, Vector3.zero);
        }

        var canvas = Ui("StageCanvas", null, new Vector2(360, 640), new Vector2(720, 1280)).transform;
        var touch = Img("O_TouchPanel", canvas, new Vector2(360, 640), new Vector2(720, 1280));
        touch.color = new Color(1, 1, 1, 0);
        var panel = touch.gameObject.AddComponent<O_TouchPanel>();
        panel.clickPositionYellow = Blank("ClickYellow");
        panel.clickPositionRed = Blank("ClickRed");
        panel.clickPositionBlue = Blank("ClickBlue");
        panel.clickPositionGreen = Blank("ClickGreen");
        panel.clickPositionPurple = Blank("ClickPurple");
        for (int k = 0; k < 5; k++)   // a drop plants one-cell flowers only: no LINE seed
        {
            // Five drag seeds at x 60, 180, 300, 420 and 540, at y 30, below the create buttons.
            // Seed k carries flower kind k.
            Img("DragObject" + k, canvas, new Vector2(60 + 120 * k, 30), new Vector2(60, 60)).gameObject.AddComponent<O_DragObject>().flowerKind = k;
        }
    }

    static GameObject Sprite(string name, Transform parent, Vector3 pos)
    {
        var go = Make(name, parent, pos, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = Blank(name);
        return go;
    }

    /// <summary>
    /// Each pool is a root named as given. It is given its template and size and nothing else.
    /// </summary>
    static EZObjectPool Pool(string name, GameObject template, int size)
    {
        var pool = Make(name, null, Vector3.zero, typeof(EZObjectPool)).GetComponent<EZObjectPool>();
        pool.Template = template;
        pool.PoolSize = size;
        return pool;
    }

    // Root with the Animator; child 0 the bug itself (tag Enemy), whose children are the poison sprite and the aggro line.
    static GameObject Bug(Transform shelf)
    {
        var root = Make("Bug", shelf, Vector3.zero, typeof(Animator));
        var enemy = Sprite("Enemy", root.transform, Vector3.zero);
        enemy.tag = "Enemy";
        enemy.AddComponent<Rigidbody2D>().drag = 3;
        // The box is 3 x 3 units, 300 px across, on an unscaled bug.
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
        Sprite("Poison", enemy.transform, Vector3.zero);
        Make("AggroLine", enemy.transform, Vector3.zero, typeof(LineRenderer));
        enemy.AddComponent<O_Enemy>();
        return root;
    }

    // Root: bottom sprite, range trigger and O_Flower (kind from the tag); child 0 the cannon, child 1 the hit box.
    static GameObject Flower(Transform shelf, int kind)
    {
        var root = Sprite(Kinds[kind] + "Flower", shelf, Vector3.zero);
        root.tag = "Cannon" + Kinds[kind];
        // At scale 0.3, the range circle of radius 3 reaches 0.9 units (90 px). The child hit box
        // is scaled too, so its 0.6 box covers 0.18 units (18 px).
        root.transform.localScale = Vector3.one * 0.3f;
        root.AddComponent<CircleCollider2D>().radius = 3;
        Sprite("Cannon", root.transform, Vector3.zero);
        var hitBox = Make("HitBox", root.transform, Vector3.zero, typeof(BoxCollider2D));
        hitBox.tag = "FlowerHitBox";
        hitBox.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        root.AddComponent<O_Flower>();
        return root;
    }

    // The line flower: a wall between its two end children, sized by O_Creator when the second end is placed.
    static GameObject LineFlower(Transform shelf)
    {
        // The root is unscaled. Only the two end sprites are shrunk to 0.3.
        var root = Make("LineFlower", shelf, Vector3.zero, typeof(LineRenderer), typeof(BoxCollider2D), typeof(EdgeCollider2D));
        root.tag = "CannonLine";
        for (int i = 0; i < 2; i++)
        {
            Sprite("LineEnd" + i, root.transform, Vector3.zero).transform.localScale = Vector3.one * 0.3f;
        }
        root.AddComponent<O_Flower>();
        root.AddComponent<O_WhiteFlowerDamage>();
        return root;
    }
}
