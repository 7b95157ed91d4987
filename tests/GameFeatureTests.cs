/*
 * Checks the game scene feature by feature. StartGame lays out a board from "grid:value" pairs,
 * with an optional list of next values and named saved values such as score or gems. Clicks and
 * button commands are then typed, and the screen text, grid values and block counts are read back.
 * Saved state is checked by reading the save file again with SaveData.Load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test for each feature of the game scene, each through the example's scene and commands.
public class GameFeatureTests : SceneTest
{
    [Fact]
    public void NewGameDealsTheBoardTheBufferAndFifteenGems()
    {
        string screen = S.Run("scene game");

        // A fresh game has 40 grids with 14 blocks dealt. No dealt block sits beside another of
        // the same value, and 4 or 5 values wait in the buffer.
        Assert.Equal(40, B.blockGrids.Count);
        Assert.Equal(14, Count);
        Assert.All(B.blockGrids.Where(g => g.block != null), g =>
            Assert.DoesNotContain(g.adjoinBlocks, n => n.block != null && n.block.blockValue == g.block.blockValue));
        Assert.InRange(Buffer.Length, 4, 5);
        Assert.Contains("score 0  best 0  best block 4  gems 15", screen);
    }

    [Fact]
    public void MoveTakesTheSelectedBlockToTheEmptyGrid()
    {
        // Grid 0 holds a 1 and grid 20 a 2, with 3 4 3 waiting next. Clicking a block marks it
        // with "*" on screen, and clicking an empty grid then moves it there.
        StartGame("0:1 20:2", new[] { 3, 4, 3 });

        Assert.Contains("0:*1", S.Run("click 0"));
        S.Run("click 2");

        Assert.Equal(0, Value(0));
        Assert.Equal(1, Value(2));
    }

    [Fact]
    public void MergeFliesTheGroupIntoTheMovedBlock()
    {
        StartGame("0:1 1:1 5:1 13:1");

        S.Run("click 13");
        string screen = S.Run("click 6");

        // The four 1s, one moved to grid 6, leave a single block of value 3 and a score of 30.
        Assert.Equal(3, Value(6));
        Assert.Equal(1, Count);
        Assert.Contains("score 30", screen);
    }

    [Fact]
    public void NoMergeDropsTheBufferAndDealsANewOne()
    {
        StartGame("0:1 20:2", new[] { 3, 4, 3 });

        S.Run("click 0");
        S.Run("click 2");

        // With no merge, the three buffer values are dealt onto the board, 2 + 3 = 5 blocks, and a
        // new buffer of 4 or 5 is drawn.
        Assert.Equal(5, Count);
        Assert.InRange(Buffer.Length, 4, 5);
    }

    [Fact]
    public void GameOverWhenNoGridIsFreeKeepsTheBestScore()
    {
        var full = Full();
        full.Remove(0);
        // Every grid but 0 is filled, one 2 waits next, and the saved score is 500.
        StartGame(full, new[] { 2 }, ("score", 500));

        S.Run("click 1");
        string screen = S.Run("click 0");

        Assert.Contains("GAME OVER", screen);
        Assert.Contains("best 500", screen);
        // The best score is written to the save file under "bestScore". renew deals a new board of
        // 14, and test then fills it to 38.
        Assert.Equal(500, SaveData.Load(SavePath).TryGetValue("bestScore", out int best) ? best : 0);
        Assert.DoesNotContain("GAME OVER", S.Run("renew"));
        Assert.Equal(14, Count);
        S.Run("test");
        Assert.Equal(38, Count);
    }

    [Fact]
    public void ClosingSavesAndANewStartRestoresTheGame()
    {
        StartGame("0:1 7:3 20:2", new[] { 3, 4, 1 }, ("score", 120), ("gemsNum", 33), ("enegyNum", 2), ("delCounts", 3),
            ("curPolesSec", 300), ("GMode", Board.GameMode.OnlyColor), ("sndEnable", false), ("curSkyColorIdx", 2));
        string before = S.Run("show");
        S.Run("quit");

        string after = S.Run("scene game");

        // Each line must appear on screen both before quit and after the scene is rebuilt from the
        // save.
        foreach (string line in new[] { "7:3", "next: 3 4 1", "score 120", "gems 33", "energy 2/4", "remove 3", "poles 1/4", "mode OnlyColor  sky 2  sound off" })
        {
            Assert.Contains(line, before);
            Assert.Contains(line, after);
        }
    }

    [Fact]
    public void FullEnergyRemovesTheMostCommonSmallValue()
    {
        StartGame("0:1 1:1 2:1 3:1 4:1 9:1 14:1 30:1 22:2 24:2 32:2", null, ("enegyNum", 3));

        S.Run("click 30");
        string screen = S.Run("click 5");

        // With energy at 3 of 4, this move spends it all. Eleven blocks come down to the 3 at grid
        // 5.
        Assert.Contains("energy 0/4", screen);
        Assert.Equal(3, Value(5));
        Assert.Equal(1, Count);
    }

    [Fact]
    public void RandomRemoveSpendsACountAndRemovesThreeToFive()
    {
        StartGame("0:1 2:2 4:3 10:4 12:1 14:2 20:3 22:4 24:1 30:2 32:9", null, ("delCounts", 2));

        string screen = S.Run("randdel");

        // From 11 blocks, 3 to 5 are removed, never the 9 at grid 32. The remove count drops from
        // 2 to 1, and delcount raises it back to 2.
        Assert.InRange(11 - Count, 3, 5);
        Assert.Equal(9, Value(32));
        Assert.Contains("remove 1 (29:5", screen);
        Assert.Contains("remove 2", S.Run("delcount"));
    }

    [Fact]
    public void ChargedPoleRemovesTheChosenBlock()
    {
        // 800 saved pole seconds show all four poles charged. Using one on grid 7 empties that
        // grid and sends all four back to charging.
        StartGame("0:1 7:3 20:9", null, ("curPolesSec", 800));
        Assert.Contains("poles 4/4 charged", S.Run("show"));

        string screen = S.Run("pole 7");

        Assert.Equal(0, Value(7));
        Assert.Contains("poles 0/4 charging", screen);
    }

    [Fact]
    public void HighScoreUnlocksTheAdjacentExchange()
    {
        // A score of 200000 unlocks the exchange, so clicking two neighbouring blocks swaps their
        // values instead of moving one.
        StartGame("0:1 1:3 20:2", null, ("score", 200000));
        Assert.Contains("exchange unlocked", S.Run("show"));

        S.Run("click 0");
        S.Run("click 1");

        Assert.Equal(3, Value(0));
        Assert.Equal(1, Value(1));
    }

    [Fact]
    public void PauseSoundSkyAndModeButtonsChangeTheGame()
    {
        StartGame("0:1 1:1 5:1 13:1");

        Assert.Contains("paused", S.Run("pause"));
        Assert.DoesNotContain("paused", S.Run("resume"));
        Assert.Contains("sound off", S.Run("sound off"));
        Assert.Contains("sky 1", S.Run("sky"));
        Assert.Contains("mode OnlyColor", S.Run("mode"));
        S.Run("click 13");
        // Merging in OnlyColor mode shows a floating "+" text. mode then cycles on to OnlyNumber
        // and back to Default.
        Assert.Contains("floating +", S.Run("click 6"));
        Assert.Contains("mode OnlyNumber", S.Run("mode"));
        Assert.Contains("mode Default", S.Run("mode"));
        Assert.Contains("score 0", S.Run("restart"));
        Assert.Equal(14, Count);
    }

    [Fact]
    public void HelpBoardPlaysTheTutorialAndPlayReturns()
    {
        StartGame("20:2");

        Assert.Contains("finger on 13", S.Run("help"));
        // Clicking the tutorial's grids in order finishes the help board. The mask and play button
        // are then shown, and play returns to the game.
        foreach (int grid in G.Help.moveStepPos) S.Run("click " + grid);

        string screen = S.Run("show");
        Assert.Contains("mask shown, play button", screen);
        Assert.Contains("6:.", screen.Substring(screen.IndexOf("help board")));
        Assert.True(G.Help.blockGrids.Count(g => g.block != null) > 2);
        Assert.DoesNotContain("help board", S.Run("play"));
        Assert.Contains("clicks taken", S.Run("show"));
    }

    [Fact]
    public void GemsAreAddedCappedAndSpentOrTheShopOpens()
    {
        StartGame("20:2");

        // 15 + 100 = 115. Adding 600000000 caps the total at 500000000, and spending more gems
        // than are held opens the shop dialog instead of spending them.
        Assert.Contains("gems 115", S.Run("gems 100"));
        Assert.Contains("gems 500000000", S.Run("gems 600000000"));
        Assert.Contains("gems 499999990", S.Run("gems -10"));
        Assert.Contains("IAP dialog open", S.Run("gems -600000000"));
        Assert.DoesNotContain("IAP dialog open", S.Run("iapclose"));
    }

    [Fact]
    public void AttackFliesABulletToTheNearestBadBlock()
    {
        StartGame("0:1 1:2 5:3 33:4 34:2 39:1");

        // Taken before the attack. The bad blocks are listed in grid order, and after a second the
        // bullet rests on grid 39.
        Block[] bad = B.gameAid.GetBadBlk();
        S.Run("attack 3 5");
        S.Run("wait 1");

        Assert.Equal(new[] { 0, 1, 5, 33, 34, 39 }, bad.Select(b => b.transform.parent.GetComponent<BlockGrid>().gridIdx));
        GameObject bullet = Engine.Objects.Single(o => o.name == "Bullet(Clone)");
        Assert.Equal(B.blockGrids[39].transform.position, bullet.transform.position);
    }
}
