/*
 * Checks the touch panel's line drawing, the cannon picked on the title screen and the game
 * manager's state changes by driving the game with scripted commands and reading the scene back.
 * Tests find objects by name and compare the first line's LineRenderer ends, in screen pixels, and
 * its BoxCollider2D against the tapped points. Tap's wait is what lets each tap through the
 * panel's pause after a segment.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;
using ZennoVia;

// The line drawing touch panel, the cannon choice and the game state machine.
public class PartsTests : GameTest {
    static EnumList.STATE_TYPE StateType() => M_GameManager.Instance.GetComponent<StateManager>().CurrentStateType;

    static GameObject FirstLine() => GameObject.Find("O_FirstLine");

    // Whether an end of the first line lies at screen point (x, y).
    static bool LineEndsAt(float x, float y) {
        var line = FirstLine().GetComponent<LineRenderer>();
        // Only positions 0 and 1 are checked, so the line is expected to hold just the latest
        // segment: after taps at (100,900), (600,900) and (600,300) its ends are (600,900) and
        // (600,300). A point within half a pixel counts.
        return new[] { 0, 1 }.Any(i => Vector2.Distance(Camera.main.WorldToScreenPoint(line.GetPosition(i)), new Vector2(x, y)) < 0.5f);
    }

    // A tap on the touch panel, then time for the redraw pause to end.
    void Tap(int x, int y) => Run($"click O_TouchPanel {x} {y}", "wait 0.6");

    [Fact]
    public void TapsChainSegmentsIntoALine() {
        StartRun();
        // Before any segment the collider is off; the second tap, which closes the first segment,
        // turns it on.
        Assert.False(FirstLine().GetComponent<BoxCollider2D>().enabled);
        Tap(100, 900);
        Tap(600, 900);
        Assert.True(FirstLine().GetComponent<BoxCollider2D>().enabled);
        Assert.True(LineEndsAt(100, 900) && LineEndsAt(600, 900));
        Tap(600, 300);
        Assert.True(LineEndsAt(600, 900) && LineEndsAt(600, 300));
        // The 600-pixel vertical segment from y 900 to y 300 is expected to give a collider 6
        // high, checked to three decimals.
        Assert.Equal(6f, FirstLine().GetComponent<BoxCollider2D>().size.y, 3);
    }

    [Fact]
    public void OnlySegmentsReachingThePlayersCircleAreRefused() {
        StartRun();
        Tap(100, 640);
        Tap(250, 640);
        Assert.True(LineEndsAt(250, 640), "aimed at the player but stopping short");
        // A refused tap leaves no end at its point, and the tap after it is still accepted.
        Tap(330, 640);
        Assert.False(LineEndsAt(330, 640), "ending inside the circle");
        Tap(150, 640);
        Assert.True(LineEndsAt(150, 640), "leaving away from the player");
    }

    [Fact]
    public void TapsRightAfterASegmentAreIgnoredUntilTheLineTerm() {
        StartRun();
        // Three clicks with no wait: the third falls in the pause after the second closes a
        // segment and is dropped.
        Run("click O_TouchPanel 100 900", "click O_TouchPanel 600 900", "click O_TouchPanel 600 300");
        Assert.False(LineEndsAt(600, 300));
        Run("wait 0.5", "click O_TouchPanel 600 300");
        Assert.True(LineEndsAt(600, 300));
    }

    [Fact]
    public void ChosenCannonShowsSpinningWithItsMarkerColourInTheNextStage() {
        Game.Boot();
        // Picking CannonButton1 leaves the title panel showing; the choice is checked only after
        // Start and Skip reach the stage.
        Run("wait 1", "press CannonButton1", "wait 1");
        Assert.NotNull(Game.Find("TitlePanel"));
        Run("press TitleStartButton", "wait 2", "press SkipButton", "wait 2");
        Assert.Null(Game.Find("O_CannonFast"));
        float angle = Game.Find("O_CannonBack").transform.eulerAngles.z;
        Run("wait 0.5");
        // Half a second later the angle must differ at one decimal place, which shows the cannon
        // spinning.
        Assert.NotEqual(angle, Game.Find("O_CannonBack").transform.eulerAngles.z, 1);
        // Each of the three click markers must use the very sprite instance the panel holds as its
        // blue marker.
        var blue = GameObject.Find("O_TouchPanel").GetComponent<O_TouchPanel>().clickPositionBlue;
        for (int i = 1; i <= 3; i++) {
            Assert.Same(blue, GameObject.Find("O_ClickPosition" + i).GetComponent<SpriteRenderer>().sprite);
        }
        // A wave's start keeps one spin going (DOPause counts the spins it pauses).
        Run("press PlayButton");
        Assert.Equal(1, GameObject.Find("O_Player").transform.DOPause());
    }

    [Fact]
    public void StateMachineFollowsTitleStageTitle() {
        Game.Boot();
        Run("wait 1");
        Assert.Equal(EnumList.STATE_TYPE.GAMEMANAGER_TITLE, StateType());
        Run("press TitleStartButton", "wait 2", "press SkipButton", "wait 2");
        Assert.Equal(EnumList.STATE_TYPE.GAMEMANAGER_STAGE, StateType());
        // Pause, then the pause panel's title button, takes the state back to GAMEMANAGER_TITLE,
        // closing the cycle.
        Run("press Pause", "wait 0.5", "press PauseTitleButton", "wait 1");
        Assert.Equal(EnumList.STATE_TYPE.GAMEMANAGER_TITLE, StateType());
    }
}
