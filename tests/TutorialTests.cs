using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZennoVia;

// The first-run tutorial, its Skip and How-to.
public class TutorialTests : GameTest {
    // The flowers on the field: kind, level and the cells each holds.
    static string Field() => string.Join("; ", Flowers()
        .Select(f => f.kind + " lv" + f.lv + " " + string.Join(" ", (f.kind == EnumList.CANNON_KIND.LINE ? f.whiteFlowerGrid : new List<Gamelogic.Grids2.GridPoint2> { f.grid })
            .OrderBy(p => p.X).ThenBy(p => p.Y).Select(p => p.X + "," + p.Y)))
        .OrderBy(s => s));

    // Taps the finger whenever it shows, a quarter second apart, while the tutorial lasts (at most `limit` taps).
    int TapFinger(int limit, System.Action each = null) {
        int taps = 0;
        for (int i = 0; i < 200 && taps < limit && Game.Find("TutorialPanel") != null; i++) {
            if (Game.Find("FingureObject") != null && Game.Press("FingureObject")) {
                taps++;
            }
            Run("wait 0.25");
            each?.Invoke();
        }
        return taps;
    }

    void AssertNormalRun(string wave) {
        string screen = Game.Screen();
        Assert.Contains("text WaveText: " + wave, screen);
        Assert.DoesNotContain("TutorialPanel", screen);
        Assert.False(M_DataManager.Instance.dbUser.isFirst);
    }

    [Fact]
    public void FirstRunTapsThroughAllStepsAndTwoClearsToANormalRun() {
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 2");
        var clears = new List<string>();
        string planted = null;
        // Step 1 starts itself, 3 and 20 come from the tutorial bugs crossing their lines, 15 from the first clear: 21 taps.
        int taps = TapFinger(99, () => {
            string clear = Game.Find("WaveClearText")?.GetComponent<Text>().text;
            if (clear != null && clear != clears.LastOrDefault()) {
                clears.Add(clear);
                planted = Field();
            }
        });
        Assert.Equal(21, taps);
        Assert.Equal(new[] { "Tutorial Clear 1/2", "Tutorial Clear" }, clears);
        Assert.Equal("FAST lv0 3,3; LINE lv1 2,1 3,1 4,1 5,1; SPLASH lv0 4,6", planted);
        AssertNormalRun("Wave 1");
        Assert.Contains("text WaterText: 150", Game.Screen());
        Assert.Equal("", Field());
        // The game started again: the saved flag sends Start to a normal run.
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 3");
        AssertNormalRun("Wave 1");
    }

    [Fact]
    public void SkipInEditEndsTheTutorialAndHowToInEditReplaysItKeepingTheSavedRun() {
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 2");
        Assert.Equal(3, TapFinger(3));  // Play, edit, FAST picked: in edit, time stands still
        Run("press SkipButton", "wait 1.5");
        AssertNormalRun("Wave 1");
        Assert.Contains("text WaterText: 150", Game.Screen());

        // A later run with wave 1 cleared and saved; How-to from the pause panel while in edit.
        Game.Boot();
        Run("wait 1", "press TitleStartButton", "wait 2", "press PossiblePanel", "press CreateFastButton", "cell 3 3", "press BottomBackButton", "press PlayButton");
        for (int i = 0; i < 30 && !Game.Screen().Contains("text WaveText: Wave 2"); i++) {
            Run("wait 1");
        }
        Run("wait 1.5", "press PossiblePanel", "press Pause", "wait 0.5", "press HowToButton", "wait 1.5");
        string screen = Game.Screen();
        Assert.Contains("text WaveText: Tutorial", screen);
        Assert.Contains("text WaterText: 400", screen);
        Assert.NotNull(Game.Find("FingureObject"));
        Assert.Equal("", Field());
        Run("press SkipButton", "wait 1.5");
        AssertNormalRun("Wave 2");
        Assert.Equal("FAST lv0 3,3", Field());
    }
}
