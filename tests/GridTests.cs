/*
 * Plays the stage through the player's own commands (panel presses, taps on cells by grid
 * coordinates, seed drags to screen pixels) and checks the outcome in O_Sets's grid, the flowers'
 * fields, the UI texts and the gauge panel. Water sums are traced from the run's starting water:
 * 150 after StartRun, or the amount StartRunWith writes. Tests that need a bug reseed Random with
 * 13 just before PlayButton, so the wave plays the same way every time. Saving is checked by
 * booting again in the same save folder and comparing what comes back.
 */
using System;
using System.Linq;
using Gamelogic.Grids2;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZennoVia;
using static ZennoVia.EnumList;

// The grid manager O_Sets: planting, the selected flower, the mother, saving and loading.
public class GridTests : GameTest {
    /// <summary>
    /// Looked up on each use, so it follows the grid rebuilt after a restart or a new boot.
    /// </summary>
    static O_Sets Sets => GameObject.Find("O_SetGrid").GetComponent<O_Sets>();
    static O_SetCell Cell(int x, int y) => Sets.Grid[new GridPoint2(x, y)];
    /// <summary>
    /// Sorted as strings, which matches coordinate order because every coordinate is a single digit
    /// (the grid is 7 by 9).
    /// </summary>
    static string Settable() => string.Join(" ", Sets.Grid.Where(p => p.Value.IsSettable)
        .Select(p => p.Key.X + "," + p.Key.Y).OrderBy(s => s));
    /// <summary>
    /// Keeps the flower's own order, which starts at its anchor end: after a leftward upgrade it
    /// reads 4,1 3,1 2,1 1,1 0,1.
    /// </summary>
    static string Cells(O_Flower f) => string.Join(" ", f.whiteFlowerGrid.Select(p => p.X + "," + p.Y));
    /// <summary>
    /// World distance between the flower and the cell's centre; under 0.5 counts as standing on
    /// that cell.
    /// </summary>
    static float Near(O_Flower f, int x, int y) => Vector2.Distance(f.transform.position, Cell(x, y).transform.position);
    // The gauge whose bar shows that sprite (GaugeColor0..5 for the kinds, MotherHp for the mother).
    static Transform Gauge(string bar) {
        var panel = Game.Find("GaugeParentPanel").transform;
        return Enumerable.Range(0, panel.childCount).Select(panel.GetChild).First(g => g.GetChild(1).GetComponent<Image>().sprite.name == bar);
    }

    // A normal run at wave 1 (as StartRun) whose saved run holds that much water and mother hp.
    void StartRunWith(int water, int motherHp = 3) {
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 2");
        // Written after the title start and before Skip, so the stage that Skip opens starts from
        // these values.
        M_DataManager.Instance.dbData.water = water;
        M_DataManager.Instance.dbData.motherHp = motherHp;
        Run("press SkipButton", "wait 3");
    }

    [Fact]
    public void PickedKindIsPlantedOnTheTappedCellForItsPrice() {
        StartRun();
        // Counted first: planting adds one gauge.
        int gauges = Game.Find("GaugeParentPanel").transform.childCount;
        // PossiblePanel enters editing, the button picks the kind, and the tap plants it.
        Run("press PossiblePanel", "press CreateFastButton", "cell 1 1");
        var flower = Flowers().Single();
        Assert.Equal(CANNON_KIND.FAST, flower.kind);
        Assert.Equal(new GridPoint2(1, 1), flower.grid);
        Assert.True(Near(flower, 1, 1) < 0.5f);
        Assert.Equal(gauges + 1, Game.Find("GaugeParentPanel").transform.childCount);
        // 150 − 50 = 100 water left, and the next FAST now costs 100.
        Assert.Equal("100", Text("WaterText"));
        Assert.Equal("100", Text("CreateFastWaterText"));

        // The second FAST costs 100 and leaves 0; with no water the create button turns grey and
        // CreateBackButton cannot be pressed.
        Run("press CreateFastButton", "cell 5 1");
        Assert.Equal("0", Text("WaterText"));
        Assert.Equal(Color.gray, Game.Find("BackFlowerCreateButton").GetComponent<Image>().color);
        Assert.False(Game.Press("CreateBackButton"));
    }

    [Fact]
    public void LineFlowerIsAWallThatBugsDetourAroundAndHurt() {
        StartRun();
        Run("press PossiblePanel", "press CreateLineButton", "cell 2 3", "cell 4 3", "press BottomBackButton");
        var line = Flowers().Single();
        // The two tapped ends plus the cell between them.
        Assert.Equal("2,3 3,3 4,3", Cells(line));
        Assert.Equal(Cell(4, 3).transform.position, line.GetComponent<LineRenderer>().GetPosition(1));
        Assert.True(line.GetComponent<BoxCollider2D>().enabled);

        // With this seed the wave's one bug comes from the bottom edge, straight at the wall below the mother.
        UnityEngine.Random.InitState(13);
        Run("press PlayButton", "press FastButton");
        var bug = Engine.AllGameObjects().Single(g => g.CompareTag("Enemy") && g.activeInHierarchy).transform;
        // Below y −6: the bug starts at the bottom edge.
        Assert.True(bug.position.y < -6);
        // Stays NaN until the bug first climbs past y −0.9; the loop stops then or after 600
        // frames.
        float crossX = float.NaN;
        for (int i = 0; i < 600 && float.IsNaN(crossX); i++) {
            float y = bug.position.y;
            Engine.Frame();
            if (y < -0.9f && bug.position.y >= -0.9f) {
                crossX = bug.position.x;
            }
        }
        // A NaN fails this check, so a bug that never crossed fails the test too; a crossing
        // within 0.9 of x 0 counts as going through the wall.
        Assert.True(Math.Abs(crossX) > 0.9f, "the bug passed the wall's row at x " + crossX);
        // Taking the detour still costs the wall hp.
        Assert.True(line.hp < SettingVar.FIRST_FLOWER_HP);
    }

    // An edit paused the wave before the bug reached the wall: the wall is hurt once per delay.
    [Fact]
    public void ALineFlowerResumedFromAnEditIsHurtOncePerDelay() {
        StartRun();
        Run("press PossiblePanel", "press CreateLineButton", "cell 2 3", "cell 4 3", "press BottomBackButton");
        var line = Flowers().Single();
        UnityEngine.Random.InitState(13);
        // The PossiblePanel press 3 s in pauses the wave for an edit; PlayButton resumes it, and 9
        // s later exactly one hp is gone.
        Run("press PlayButton", "wait 3", "press PossiblePanel", "press PlayButton", "wait 9");
        Assert.Equal(SettingVar.FIRST_FLOWER_HP - 1, line.hp);
    }

    [Fact]
    public void SeedDroppedAboveTheBottomPanelPlantsOneDroppedOnItDoesNot() {
        StartRunWith(2000);
        // Drag points are screen pixels from the bottom-left; (180, 820) falls on cell (1, 6).
        // SPLASH costs 50, so 2000 − 50 = 1950.
        Run("drag DragObject3 180 820");
        var flower = Flowers().Single();
        Assert.Equal(CANNON_KIND.SPLASH, flower.kind);
        Assert.Equal(new GridPoint2(1, 6), flower.grid);
        Assert.True(Near(flower, 1, 6) < 0.5f);
        Assert.Equal("1950", Text("WaterText"));

        // y 100 lies on the bottom panel: nothing is planted and no water is taken.
        Run("drag DragObject0 360 100");
        Assert.Single(Flowers());
        Assert.Equal("1950", Text("WaterText"));

        // A seed dropped on a taken cell takes the nearest free one.
        Run("drag DragObject1 180 820");
        Assert.Equal(2, Flowers().Select(f => f.grid).Distinct().Count());

        // Drops just inside a cell's edge (columns 4 and 1 start at x 405 and 135) land on that cell.
        foreach (var (x, y, cell) in new[] { (410, 910, new GridPoint2(4, 7)), (410, 460, new GridPoint2(4, 2)), (215, 460, new GridPoint2(1, 2)), (138, 280, new GridPoint2(1, 0)) }) {
            Run("drag DragObject2 " + x + " " + y);
            Assert.Contains(Flowers(), f => f.grid == cell);
        }

        // A drop while FAST is picked ends the pick: a tap on the dropped cell selects the flower there.
        Run("press PossiblePanel", "press CreateFastButton", "drag DragObject1 180 370", "cell 1 1");
        Assert.Single(Flowers(), f => f.grid == new GridPoint2(1, 1));
        Assert.NotNull(Game.Find("FlowerSelectPanel"));
        // The FAST price is still 50, so no FAST was planted.
        Assert.Equal("50", Text("CreateFastWaterText"));
    }

    [Fact]
    public void TappedFlowerPanelUpgradesHealsMovesAndSells() {
        StartRunWith(2000);
        // Plants a FAST on (1, 1) for 50, leaving 1950, then reopens editing and taps the flower
        // to select it.
        Run("press PossiblePanel", "press CreateFastButton", "cell 1 1", "press PossiblePanel", "cell 1 1");
        var flower = Flowers().Single();
        Assert.NotNull(Game.Find("FlowerSelectPanel"));
        Assert.Equal("200", Text("FlowerUpgradeText"));
        // Upgrades cost 200, 250, 300 and 350; after the fourth the text reads Max.
        foreach (string next in new[] { "250", "300", "350", "Max" }) {
            Run("press FlowerUpgradeButton");
            Assert.Equal(next, Text("FlowerUpgradeText"));
        }
        Assert.Equal(4, flower.lv);
        Assert.Equal("Lv4", Gauge("GaugeColor0").GetChild(2).GetComponent<Image>().sprite.name);
        // 1950 − (200 + 250 + 300 + 350) = 850.
        Assert.Equal("850", Text("WaterText"));
        Assert.False(Game.Press("FlowerUpgradeButton"));
        // Bringing this FAST to its top level sets this flag in the user data.
        Assert.True(M_DataManager.Instance.dbUser.isCompletePurpleFlower);

        flower.hp = 3;
        Run("press PossiblePanel", "cell 1 1");
        // At hp 3 the heal costs 80; 850 − 80 = 770.
        Assert.Equal("80", Text("FlowerHealText"));
        Run("press FlowerHealButton");
        Assert.Equal(SettingVar.FIRST_FLOWER_HP, flower.hp);
        Assert.Equal("770", Text("WaterText"));

        Run("press PossiblePanel", "cell 1 1", "press FlowerMoveButton", "cell 5 6");
        Assert.Equal(new GridPoint2(5, 6), flower.grid);
        Assert.True(Near(flower, 5, 6) < 0.5f);

        Run("press PossiblePanel", "cell 5 6", "press FlowerSellButton");
        // Sold for 1150, so 770 + 1150 = 1920; with no FAST left, its price falls back to 50.
        Assert.Equal("1150", Text("SellPriceText"));
        Run("press SellYesButton", "wait 0.1");
        Assert.Empty(Flowers());
        Assert.Equal("1920", Text("WaterText"));
        Assert.Equal("50", Text("CreateFastWaterText"));
    }

    [Fact]
    public void MotherPanelHealsTheMotherAndAllFlowersForWater() {
        StartRunWith(700, motherHp: 2);
        Run("press PossiblePanel", "press CreateFastButton", "cell 1 1");
        var flower = Flowers().Single();
        // The FAST cost 50, leaving 650; its hp is lowered so the all-heal has something to
        // restore.
        flower.hp = 2;
        // (3, 4) is the mother's cell, so the tap opens her panel instead of planting.
        Run("cell 3 4");
        Assert.NotNull(Game.Find("MotherSelectPanel"));
        Assert.Equal("500", Text("MotherHealText"));
        Assert.Equal("120", Text("AllHealText"));

        // 650 − 500 = 150; the mother gauge is full again, and a second heal is refused.
        Run("press MotherHealButton");
        Assert.Equal(1f, Gauge("MotherHp").GetChild(1).localScale.x, 3);
        Assert.Equal("150", Text("WaterText"));
        Assert.False(Game.Press("MotherHealButton"));
        // 150 − 120 = 30.
        Run("press AllHealButton");
        Assert.Equal(SettingVar.FIRST_FLOWER_HP, flower.hp);
        Assert.Equal("30", Text("WaterText"));
        Assert.False(Game.Press("AllHealButton"));
    }

    [Fact]
    public void ANewStartAfterAWaveClearContinuesTheSavedRun() {
        StartRunWith(1000, motherHp: 2);
        Run("press PossiblePanel", "press CreateFastButton", "cell 3 3", "press FlowerUpgradeButton",
            "press CreateLineButton", "cell 0 8", "cell 2 8", "press BottomBackButton");
        Flowers().Single(f => f.kind == CANNON_KIND.LINE).hp = 3;
        UnityEngine.Random.InitState(13);
        Run("press PlayButton", "press FastButton");
        // At most 40 half-second waits, 20 s of game time, for the wave to clear.
        for (int i = 0; i < 40 && Text("WaveText") != "Wave 2"; i++) {
            Run("wait 0.5");
        }
        Assert.Equal("Wave 2", Text("WaveText"));
        string saved = Snapshot();

        Game.Boot();
        Run("wait 1.5");
        // With a saved run the boot skips the title and opens the stage.
        Assert.Null(Game.Find("TitlePanel"));
        Assert.Equal(saved, Snapshot());
        // The one upgrade shows as lv1, and the line keeps its hp 3 and both ends.
        Assert.Contains("FAST (3, 3) lv1", saved);
        Assert.Contains("LINE (0, 8) lv0 hp3 ends (0, 8) (2, 8)", saved);
    }

    // A Restart left the old run's flowers in the UI's maps, so every later wave clear failed before saving.
    [Fact]
    public void AWaveClearAfterARestartStillSavesTheRun() {
        StartRun();
        Run("press PossiblePanel", "press CreateFastButton", "cell 3 3", "press BottomBackButton",
            "press Pause", "wait 0.5", "press PauseRestartButton", "wait 2",
            "press PossiblePanel", "press CreateFastButton", "cell 3 3", "press BottomBackButton");
        UnityEngine.Random.InitState(13);
        // With the same seed as the wall test, the single bug's wave clears within 8 s at fast
        // speed.
        Run("press PlayButton", "press FastButton", "wait 8");
        Game.Boot();
        Run("wait 1.5");
        // The reboot continues at wave 2 with only the flower planted after the restart.
        Assert.Equal("Wave 2", Text("WaveText"));
        Assert.Single(Flowers());
    }

    // What continuing a saved run restores: wave, water, prices, mother hp and every flower.
    static string Snapshot() {
        // Text gives null for an inactive text, which string.Join writes as empty.
        var texts = new[] { "WaveText", "WaterText", "CreateFastWaterText", "CreateLineWaterText" }.Select(Text);
        var flowers = Flowers().Select(f => f.kind + " " + f.grid + " lv" + f.lv + " hp" + f.hp + " ends " + string.Join(" ", f.whiteFlowerEndGrid)).OrderBy(s => s);
        // Mother hp is taken from the scale of the gauge's bar, to two decimals.
        return string.Join("; ", texts.Concat(flowers)) + "; mother " + Gauge("MotherHp").GetChild(1).localScale.x.ToString("0.00");
    }

    [Fact]
    public void PickMarksFreeCellsSettableAndALinesSecondEndOnlyCellsInLineWithinRange() {
        StartRunWith(1000);
        Assert.All(Sets.Grid.Values, c => Assert.InRange(Camera.main.WorldToScreenPoint(c.transform.position).y, 192f, 1160f));
        Run("press PossiblePanel", "press CreateFastButton", "cell 4 5", "press CreateBackButton");
        // 7 × 9 = 63 cells, less the mother's and the FAST's, leaves 61.
        Assert.Equal(7 * 9 - 2, Sets.Grid.Values.Count(c => c.IsSettable));
        Assert.False(Cell(4, 5).IsSettable);
        Assert.False(Cell(3, 4).IsSettable);

        // The mother's cell (3, 4) and the flower at (4, 5) stop the rays; CANNON_LINE_LEVEL[0] is 2 cells.
        Run("press CreateLineButton", "cell 3 5");
        // From (3, 5) with reach 2: left gives 2,5 and 1,5; right stops at the FAST on (4, 5); up
        // gives 3,6 and 3,7; down stops at the mother on (3, 4).
        Assert.Equal("1,5 2,5 3,6 3,7", Settable());
        // (5, 8) is not in line, so the tap plants nothing and the marks stay.
        Run("cell 5 8");
        Assert.Equal(2, Flowers().Length);
        Assert.Equal("1,5 2,5 3,6 3,7", Settable());

        // Leaving edit removes the half-planted line and frees its cell.
        Run("press BottomBackButton", "wait 0.1");
        Assert.Single(Flowers());
        Run("press PossiblePanel", "press CreateFastButton");
        Assert.True(Cell(3, 5).IsSettable);
    }

    [Fact]
    public void LineUpgradeReachesOnlyCellsWithinTheNextLevelsRange() {
        StartRunWith(2000);
        Run("press PossiblePanel", "press CreateLineButton", "cell 1 1", "cell 3 1");
        var line = Flowers().Single();
        // Each upgrade keeps one end and lets the other move to a cell in line at the next level's
        // reach (3, 4, 5, 6 cells apart). From ends 1,1 and 3,1, lv1 offers 0,1 or 4,1, and
        // tapping 4,1 keeps 1,1. lv2 offers 0,1 or 5,1, and tapping 0,1 keeps 4,1, so the cells
        // are listed from 4,1. After that only one side fits within the 7 columns.
        string[] settable = { "0,1 4,1", "0,1 5,1", "5,1", "6,1" };
        string[] tap = { "4 1", "0 1", "5 1", "6 1" };
        string[] cells = { "1,1 2,1 3,1 4,1", "4,1 3,1 2,1 1,1 0,1", "0,1 1,1 2,1 3,1 4,1 5,1", "0,1 1,1 2,1 3,1 4,1 5,1 6,1" };
        for (int lv = 0; lv < 4; lv++) {
            // Tapping the middle cell selects the line.
            Run("press PossiblePanel", "cell 2 1", "press FlowerUpgradeButton");
            Assert.Equal(settable[lv], Settable());
            Run("cell " + tap[lv]);
            Assert.Equal(lv + 1, line.lv);
            Assert.Equal(cells[lv], Cells(line));
        }
        // Child 1 is the far end, now on (6, 1).
        Assert.Equal(Cell(6, 1).transform.position, line.transform.GetChild(1).position);
        // 2000 − 850 = 1150 water spent on the line and its four upgrades.
        Assert.Equal("850", Text("WaterText"));
    }

    [Fact]
    public void SellingOrLosingAFlowerFreesItsCells() {
        StartRunWith(1000);
        Run("press PossiblePanel", "press CreateLineButton", "cell 1 1", "cell 3 1",
            "press FlowerSellButton", "press SellYesButton", "press CreateFastButton");
        Assert.True(Cell(1, 1).IsSettable && Cell(2, 1).IsSettable && Cell(3, 1).IsSettable);

        Run("cell 2 1", "press BottomBackButton");
        var flower = Flowers().Single();
        // hp 1 and one hit destroy it: its cell is free at once, and the object is gone a second
        // later.
        flower.hp = 1;
        flower.HitFlower();
        Run("press PossiblePanel", "press CreateFastButton");
        Assert.True(Cell(2, 1).IsSettable);
        Run("wait 1");
        Assert.Empty(Flowers());
    }

    [Fact]
    public void ASavedLineFlowerLoadsWithItsEndsCellsLevelAndHpAndMovesWhole() {
        Game.Boot();
        Run("wait 1");
        // Writes a saved run straight through the data manager's events: a LINE at wave 3 from (4,
        // 6) down to (4, 2), lv 2, hp 3; the two flags make the next boot continue this run.
        var data = new DBData { wave = 3 };
        data.flowerList.Add(new flowerInfo { kind = CANNON_KIND.LINE, grid = new GridPoint2(4, 6), lv = 2, hp = 3,
            whiteFlowerEndGrid = { new GridPoint2(4, 6), new GridPoint2(4, 2) } });
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE, null, data);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, null, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, null, false);

        Game.Boot();
        Run("wait 1.5");
        var line = Flowers().Single();
        // The cells are rebuilt from the two ends, starting at the anchor.
        Assert.Equal("4,6 4,5 4,4 4,3 4,2", Cells(line));
        Assert.Equal(2, line.lv);
        Assert.Equal(3, line.hp);
        // A vertical line takes this tag.
        Assert.Equal("HeightLine", line.tag);
        Assert.Equal(Cell(4, 2).transform.position, line.transform.GetChild(1).position);
        Assert.Equal("FlowerTop27", line.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
        // GaugeColor5 is the LINE gauge here; hp 3 shows as 0.6 of the bar.
        Assert.Equal(0.6f, Gauge("GaugeColor5").GetChild(1).localScale.x, 3);

        Run("press PossiblePanel", "press CreateFastButton");
        // Both a middle cell and the far end are taken.
        Assert.False(Cell(4, 4).IsSettable || Cell(4, 2).IsSettable);
        // Tapping a middle cell selects the line instead of planting a FAST; its upgrade from lv 2
        // costs 300.
        Run("cell 4 4");
        Assert.Empty(Flowers().Where(f => f != line));
        Assert.NotNull(Game.Find("FlowerSelectPanel"));
        Assert.Equal("300", Text("FlowerUpgradeText"));

        // Moved, it keeps its length and direction.
        Run("press FlowerMoveButton", "cell 5 6");
        // Child 0 follows the anchor to (5, 6), and child 1 follows the far end to (5, 2).
        Assert.Equal("5,6 5,5 5,4 5,3 5,2", Cells(line));
        Assert.Equal(Cell(5, 2).transform.position, line.transform.GetChild(1).position);
        Assert.Equal(Cell(5, 6).transform.position, line.transform.GetChild(0).position);
    }
}
