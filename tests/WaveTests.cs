/*
 * Plays stage waves and asserts on bug positions, on-screen texts, saved data and the time scale,
 * often by stepping frames one at a time. Continue saves a chosen DBData and reboots, so a test
 * can begin at any wave with any flowers, and it runs StartRun only once per test. PlayWave steps
 * frames until the Play button returns or the game-over panel shows. Bugs lists the active enemies
 * for counts and per-frame checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids2;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using EVENT_TYPE = ZennoVia.EnumList.EVENT_TYPE;
using KIND = ZennoVia.EnumList.CANNON_KIND;

// A wave in the stage (combat, pause and fast, game over, restart), and the wave, kill and price rules it rests on.
public class WaveTests : GameTest {
    /// <summary>
    /// Per instance; xUnit makes a new instance for each test, so StartRun happens once per test
    /// even when Continue is called twice, as in the wave-size test.
    /// </summary>
    bool started;

    // A run saved as a cleared wave leaves it, then the game started again on it.
    void Continue(DBData run) {
        if (!started) {
            StartRun();
            started = true;
        }
        // Order matters: the run is saved, the have-data flag is raised, then the boot starts from
        // that save, and the three-second wait lets the stage load.
        M_DataManager.Instance.OnDataSave(run);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, null, true);
        Game.Boot();
        Run("wait 3");
    }

    /// <summary>
    /// hp defaults to 5 unless a test needs a weak flower, like the aggro one at hp 1.
    /// </summary>
    static flowerInfo Flower(KIND kind, int x, int y, int hp = 5) => new flowerInfo { kind = kind, grid = new GridPoint2(x, y), hp = hp };

    /// <summary>
    /// Only active objects tagged Enemy are taken, as O_Enemy; inactive ones are left out.
    /// </summary>
    static List<O_Enemy> Bugs() => Engine.AllGameObjects().Where(g => g.CompareTag("Enemy") && g.activeInHierarchy).Select(g => g.GetComponent<O_Enemy>()).ToList();

    // Frames until the wave is over (Play shown again) or the game is; onFrame runs after each frame.
    static void PlayWave(Action onFrame = null) {
        // At most 3600 frames, so a wave that never ends cannot keep the loop running.
        for (int f = 0; f < 60 * 60 && Game.Find("PlayButton") == null && Game.Find("GameOverPanel") == null; f++) {
            Engine.Frame();
            onFrame?.Invoke();
        }
    }

    [Fact]
    public void AWaveOfBugsFromTheEdgesIsClearedForWaterAndSaved() {
        StartRun();
        Run("press PossiblePanel", "press CreateFastButton", "cell 3 5", "press CreateBackButton", "cell 3 3",
            "press CreateSplashButton", "cell 2 4", "press BottomBackButton", "press PlayButton");
        Transform bug = Game.Find("Enemy").transform, mother = Game.Find("O_Hill").transform;
        Vector3 at = Camera.main.WorldToScreenPoint(bug.position);
        // The first bug must spawn at or beyond a screen edge: x outside 1..719 or y outside
        // 1..1167 pixels.
        Assert.True(at.x < 1 || at.x > 719 || at.y < 1 || at.y > 1167, "spawned at " + at);
        float far = Vector3.Distance(bug.position, mother.position);
        Run("wait 0.5");
        // Within half a second it must close at least 0.3 world units on the mother hill.
        Assert.True(Vector3.Distance(bug.position, mother.position) < far - 0.3f);
        PlayWave();
        Assert.Equal("Wave Clear", Text("WaveClearText"));
        Assert.Equal("Wave 2", Text("WaveText"));
        Assert.Equal("50", Text("WaterText"));
        Assert.Equal(2, M_DataManager.Instance.dbUser.bestScore);
        var saved = M_DataManager.Instance.dbData;
        Assert.Equal((2, 50, 3), (saved.wave, saved.water, saved.flowerList.Count));
    }

    [Fact]
    public void FlowersOfEachKindFightAWave() {
        // Starts at wave 6 with two BACK, one POISON, one SPLASH and an AGGRO flower at hp 1, so
        // the lured bug can break it.
        Continue(new DBData { wave = 6, flowerList = { Flower(KIND.BACK, 3, 5), Flower(KIND.BACK, 3, 3), Flower(KIND.POISON, 4, 4),
            Flower(KIND.SPLASH, 2, 4), Flower(KIND.AGGRO, 3, 7, hp: 1) } });
        bool knocked = false, bombed = false, poisoned = false, lured = false;
        Run("press PlayButton");
        // Each flag is set once its effect is seen on any frame, since the effects come and go
        // during the wave.
        PlayWave(() => {
            var bugs = Bugs();
            // Knock-back is read as any bug's rigidbody speed above 0.1.
            knocked |= bugs.Any(b => b.GetComponent<Rigidbody2D>().velocity.magnitude > 0.1f);
            poisoned |= bugs.Any(b => b.isPoisonState);
            lured |= bugs.Any(b => b.isAggroState && b.AggroLine.enabled);
            var bomb = Game.Find("Bomb(Clone)");
            // A bomb counts only when its scale matches the level-0 splash size within 0.01.
            bombed |= bomb != null && Math.Abs(bomb.transform.localScale.x - SettingVar.CANNON_SPLASH_LEVEL[0]) < 0.01f;
        });
        Assert.True(knocked, "BACK knock-back");
        Assert.True(bombed, "SPLASH bomb");
        Assert.True(poisoned, "POISON");
        Assert.True(lured, "AGGRO lure and line");
        Assert.Equal(4, Flowers().Length);   // the lured bug broke the aggro flower it was drawn to
        Assert.Equal("Wave 7", Text("WaveText"));
        Assert.Equal("450", Text("WaterText"));   // six kills
        Assert.Equal(3, M_DataManager.Instance.dbData.motherHp);
    }

    [Fact]
    public void PauseFreezesTheWaveAndFastDoublesTime() {
        StartRun();
        Run("press PlayButton", "wait 1", "press Pause", "wait 0.5");
        Transform bug = Game.Find("Enemy").transform;
        Vector3 held = bug.position;
        Assert.Equal(360.5f, Game.Find("GiveUpButton").transform.position.x, 1);   // the panel's buttons slid in
        Run("wait 1");
        // Exact equality: a full second of paused waiting must not move the bug at all.
        Assert.Equal(held, bug.position);
        Run("press ResumeButton", "wait 0.5");
        Assert.Null(Game.Find("PausePanel"));
        Vector3 from = bug.position;
        Run("wait 0.25");
        // Distance covered in 0.25 s at normal speed, the baseline for the fast check.
        float normal = Vector3.Distance(from, bug.position), time = Time.time;
        from = bug.position;
        Run("press FastButton", "wait 0.25");
        // Over the fast press and a 0.25-second wait, game time must advance 0.5 + 2/60 s, about
        // 0.533, to two decimals: double the waited time plus 2/60.
        Assert.Equal(0.5f + 2 / 60f, Time.time - time, 2);
        Assert.True(Vector3.Distance(from, bug.position) > 2 * normal);
        Run("press FastButton");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AWaveClearedOnFast_IsFollowedByAWaveAtNormalSpeed() {
        // Three FAST flowers clear wave 1 while fast is on.
        Continue(new DBData { flowerList = { Flower(KIND.FAST, 3, 5), Flower(KIND.FAST, 3, 3), Flower(KIND.FAST, 2, 4) } });
        Run("press PlayButton", "press FastButton");
        PlayWave();
        Assert.Equal("Wave 2", Text("WaveText"));
        Run("press PlayButton", "wait 0.5");
        Transform bug = Game.Find("Enemy").transform;
        Vector3 from = bug.position;
        Run("wait 0.25");
        float normal = Vector3.Distance(from, bug.position);
        from = bug.position;
        Run("press FastButton", "wait 0.25");
        // A single press reaching FAST_SPEED, with the bug then more than doubling its normal
        // pace, shows the new wave began with fast off.
        Assert.Equal(SettingVar.FAST_SPEED, Time.timeScale);
        Assert.True(Vector3.Distance(from, bug.position) > 2 * normal);
    }

    [Fact]
    public void AReusedBullet_HoldsStillDuringAPause() {
        Continue(new DBData { wave = 3, flowerList = { Flower(KIND.FAST, 3, 5), Flower(KIND.BACK, 3, 3) } });
        Run("press PlayButton");
        // Every bullet object, active or not, is listed once so its activity can be followed frame
        // by frame.
        var bullets = Engine.AllGameObjects().Where(g => g.GetComponent<O_Bullet>() != null).ToList();
        var flying = new HashSet<GameObject>();
        var used = new HashSet<GameObject>();
        GameObject again = null;
        // A bullet joins flying when seen active and used when it goes inactive after flying; it
        // is the reused one when it turns active again after being used. At most 1800 frames.
        for (int f = 0; f < 60 * 30 && again == null; f++) {
            Engine.Frame();
            foreach (var b in bullets) {
                if (b.activeSelf && used.Contains(b)) again = b;   // launched this frame: its force not yet applied
                else if (b.activeSelf) flying.Add(b);
                else if (flying.Remove(b)) used.Add(b);
            }
        }
        Run("press Pause", "wait 0.1");
        // Pausing as the reused bullet launches; after the short wait its position must not change
        // over half a second.
        Vector3 held = again.transform.position;
        Run("wait 0.5");
        Assert.Equal(held, again.transform.position);
    }

    [Fact]
    public void ABulletResumedOnFastKeepsItsFastSpeed() {
        Continue(new DBData { flowerList = { Flower(KIND.FAST, 3, 5) } });
        Run("press PlayButton", "press FastButton");
        Rigidbody2D bullet = null;
        // At most 1200 frames, looking for the first active bullet that is actually moving.
        for (int f = 0; f < 60 * 20 && bullet == null; f++) {
            Engine.Frame();
            bullet = Engine.AllGameObjects().Where(g => g.activeInHierarchy && g.GetComponent<O_Bullet>() != null)
                .Select(g => g.GetComponent<Rigidbody2D>()).FirstOrDefault(b => b.velocity.magnitude > 0);
        }
        float speed = bullet.velocity.magnitude;
        Run("press Pause", "wait 0.1", "press ResumeButton", "wait 0.05");
        // After a pause and resume under fast, the bullet's speed must match its earlier fast
        // speed to one decimal.
        Assert.Equal(speed, bullet.velocity.magnitude, 1);
    }

    [Fact]
    public void AFlowerFindingItsBulletPoolEmptyFiresOnceABulletIsFree_AndHitsWithNoBloodFree() {
        Continue(new DBData { flowerList = { Flower(KIND.FAST, 3, 5) } });
        var pool = GameObject.Find("O_BulletFast").GetComponent<EZObjectPools.EZObjectPool>();
        var blood = GameObject.Find("O_BloodPool").GetComponent<EZObjectPools.EZObjectPool>();
        var held = new List<GameObject>();
        while (pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out GameObject b)) held.Add(b);
        // The blood pool is drained too and its objects are not kept, so none is free when the bug
        // is hit.
        while (blood.TryGetNextObject(Vector3.zero, Quaternion.identity, out GameObject b)) { }
        Run("press PlayButton");
        Transform flower = Flowers()[0].transform, bug = Bugs()[0].transform;
        // Steps frames until the first bug is within 2.5 units of the flower, at most 1200.
        for (int f = 0; f < 60 * 20 && Vector3.Distance(flower.position, bug.position) > 2.5f; f++) Engine.Frame();
        Run("wait 0.5");
        // Deactivating the held bullets frees them; the flower, waiting on its empty pool, must
        // then fire.
        held.ForEach(b => b.SetActive(false));
        Run("wait 0.5");
        Assert.Equal("200", Text("WaterText"));   // the bug shot
    }

    [Fact]
    public void AnUndefendedMotherEndsTheRun() {
        // Wave 12 with mother hp 1 and a single FAST flower in cell 0 8, so the bugs reach the
        // mother and the run ends.
        Continue(new DBData { wave = 12, motherHp = 1, flowerList = { Flower(KIND.FAST, 0, 8) } });
        Run("press PlayButton");
        PlayWave();
        Run("wait 1");
        Assert.NotNull(Game.Find("GameOverPanel"));
        // On game over the remaining flower is drawn black.
        Assert.Equal(Color.black, Game.Find("FastFlower(Clone)").GetComponent<SpriteRenderer>().color);
        Assert.Equal("12", Text("WaveResultScore"));
        Assert.Equal("Best 12", Text("BestResultScore"));
        // Reaching wave 12 reports the score and the over-10-wave achievement, both seen in the
        // log.
        Assert.Contains("score 12 reported", log.ToString());
        Assert.Contains("achievement YOUR_ACHIEVEMENT_ID_OVER_10_WAVE", log.ToString());
        Game.Boot();
        Run("wait 3");
        Assert.NotNull(Game.Find("TitlePanel"));   // the run was wiped
        // The title shows the best wave, 12, from the ended run.
        Assert.Equal("Wave 12", Text("TitleWaveText"));
    }

    [Fact]
    public void RestartStartsWaveOneAndHomeReturnsToTheTitle() {
        StartRun();
        Run("press PossiblePanel", "press CreateFastButton", "cell 3 5", "press BottomBackButton", "press PlayButton", "wait 0.5",
            "press Pause", "press GiveUpButton", "wait 1");
        Assert.NotNull(Game.Find("GameOverPanel"));
        Run("press RestartButton", "wait 2");
        Assert.Equal("Wave 1", Text("WaveText"));
        Assert.Equal("150", Text("WaterText"));
        // Restart clears the field: no flowers and no active bugs, with 150 water at Wave 1.
        Assert.Empty(Flowers());
        Assert.Empty(Bugs());
        Run("press Pause", "press GiveUpButton", "wait 1", "press HomeButton", "wait 2");
        Assert.NotNull(Game.Find("TitlePanel"));
        Assert.Null(Game.Find("InGamePanel"));
        // Press returns true here, so Start can be pressed again from the title.
        Assert.True(Game.Press("TitleStartButton"));
    }

    [Fact]
    public void WaveSizes_BatchesOfFiveAndFourBossesEveryTenthWave() {
        Continue(new DBData { wave = 7 });
        Run("press PlayButton");
        // Wave 7 starts with five bugs; after 3.2 seconds a second batch brings the count to
        // seven.
        Assert.Equal(5, Bugs().Count);
        Run("wait 3.2");
        Assert.Equal(7, Bugs().Count);
        Continue(new DBData { wave = 10 });
        Run("press PlayButton");
        var bosses = Bugs();
        // On wave 10 every bug is a boss with count 8, the same starting count the poison test
        // below ticks down.
        Assert.All(bosses, b => Assert.Equal(8, b.count));
        var at = bosses.Select(b => Camera.main.WorldToScreenPoint(b.transform.position)).ToList();
        Assert.Equal(4, at.Count);
        // One boss off each edge: left, right, bottom and top, the top taken here as y above 1279.
        Assert.Contains(at, p => p.x < 1);
        Assert.Contains(at, p => p.x > 719);
        Assert.Contains(at, p => p.y < 1);
        Assert.Contains(at, p => p.y > 1279);
    }

    [Fact]
    public void BugsReachingTheMother_CountTowardTheClearWithoutWaterThenEndTheRun() {
        Continue(new DBData { wave = 2 });
        Run("press PlayButton");
        bool oneLeft = false, early = false;
        PlayWave(() => {
            // When one bug is left the wave text must still read Wave 2: the clear waits for the
            // last bug even though no flower kills any.
            if (Bugs().Count == 1) {
                oneLeft = true;
                early |= Text("WaveText") != "Wave 2";
            }
        });
        Assert.True(oneLeft && !early);
        Assert.Equal("Wave Clear", Text("WaveClearText"));
        Assert.Equal("Wave 3", Text("WaveText"));
        // Water stays at 150, since bugs reaching the mother give none, and mother hp drops to 1.
        Assert.Equal("150", Text("WaterText"));
        Assert.Equal(1, M_DataManager.Instance.dbData.motherHp);
        // The next wave's bugs reach the mother again and end the run, scored 3.
        Run("press PlayButton");
        PlayWave();
        Run("wait 1");
        Assert.Equal("3", Text("WaveResultScore"));
        Assert.Equal("Best 3", Text("BestResultScore"));   // the best raised by the clear before
    }

    [Fact]
    public void PoisonTicksKeepTheirPaceAcrossAPause() {
        Continue(new DBData { wave = 10, flowerList = { Flower(KIND.POISON, 3, 8) } });
        Run("press PlayButton");
        O_Enemy bug = null;
        for (int f = 0; f < 600 && bug == null; f++) {
            Engine.Frame();
            bug = Bugs().FirstOrDefault(b => b.isPoisonState);
        }
        // Steps frames until the bug's count leaves the given value or the bug goes inactive, and
        // returns the game time at that point.
        float TickAfter(int count) {
            while (bug.count == count && bug.gameObject.activeInHierarchy) Engine.Frame();
            return Time.time;
        }
        // The time of the first poison tick, when count drops from 8.
        float first = TickAfter(8);
        Run("wait 0.5", "press Pause", "wait 1", "press ResumeButton");
        Assert.Equal(first + SettingVar.CANNON_POISON_LEVEL[0] + 1, TickAfter(7), 1);   // two seconds of play plus the paused one
        // Two ticks in all: count 8 down to 6.
        Assert.Equal(6, bug.count);
    }

    [Fact]
    public void Prices_CreateRisesByTheCountBuiltAndASaleRollsItBack() {
        Continue(new DBData { water = 2000 });
        Run("press PossiblePanel");
        // FAST prices double with each one built: from 2000 water the three cost 50, 100 and 200,
        // leaving 1950, 1850 and 1650, while the shown price goes 100, 200, 400.
        foreach (var (cell, water, price) in new[] { ("3 5", "1950", "100"), ("2 5", "1850", "200"), ("4 5", "1650", "400") }) {
            Run("press CreateFastButton", "cell " + cell);
            Assert.Equal((water, price), (Text("WaterText"), Text("CreateFastWaterText")));
        }
        // Each sale here gives back 50 water (1650 to 1700, 1750, 1800) and halves the shown price
        // to 200, 100, 50, rolling it back one step per sale.
        foreach (var (cell, water, price) in new[] { ("3 5", "1700", "200"), ("2 5", "1750", "100"), ("4 5", "1800", "50") }) {
            Run("cell " + cell, "press FlowerSellButton", "press SellYesButton");
            Assert.Equal((water, price), (Text("WaterText"), Text("CreateFastWaterText")));
        }
    }
}
