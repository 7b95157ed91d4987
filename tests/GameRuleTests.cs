/*
 * Checks the game's rules by driving the scene with text commands such as "click N", "wait" and
 * "show", then reading both the returned screen text and the board. Most tests seed a known game
 * with StartGame, using a layout string of "grid:value" pairs, an optional buffer and extra save
 * keys. Results are read back through Value, which is 0 for an empty grid, and through Count,
 * Buffer and Live.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules, branches and error paths the game's features rest on.
public class GameRuleTests : SceneTest
{
    /// <summary>
    /// Sorts the adjoining grid indices so the comparison does not depend on the order adjoinBlocks
    /// is stored in.
    /// </summary>
    int[] Neighbours(int grid) => B.blockGrids[grid].adjoinBlocks.Select(g => g.gridIdx).OrderBy(i => i).ToArray();

    [Fact]
    public void HexNeighboursAreTheGridsAroundEdgeAndInnerGrids()
    {
        S.Run("scene game");

        Assert.Equal(new[] { 1, 5 }, Neighbours(0));
        Assert.Equal(new[] { 11, 12, 13, 16, 18, 22 }, Neighbours(17));
        Assert.Equal(new[] { 8, 12, 14, 17, 18, 19 }, Neighbours(13));
        // Checks every ordered pair: two grids adjoin exactly when their centres are under 1.2
        // units apart, so adjacency matches the layout both ways.
        Assert.All(B.blockGrids, g => Assert.All(B.blockGrids.Where(o => o != g), o =>
            Assert.Equal(Vector3.Distance(g.transform.position, o.transform.position) < 1.2f, g.adjoinBlocks.Contains(o))));
    }

    [Fact]
    public void BlockTravelsThroughTheGapInAWall()
    {
        // Grids 10 to 13 are filled and grid 14 is left open, so a path from 0 to 20 has to pass
        // through 14.
        StartGame("0:1 10:3 11:4 12:3 13:4 35:2", new[] { 3, 4, 3 });

        S.Run("click 0");
        S.Run("click 20");

        Assert.Equal(1, Value(20));
        var path = B.blockGrids[20].pathGrid.Select(g => g.gridIdx).ToList();
        Assert.Equal(0, path[0]);
        Assert.Contains(14, path);
        Assert.DoesNotContain(path, i => i >= 10 && i <= 13);
        // Each step of the path must move to an adjoining grid, so the path never jumps.
        for (int i = 1; i < path.Count; i++) Assert.Contains(B.blockGrids[path[i]], B.blockGrids[path[i - 1]].adjoinBlocks);
    }

    [Fact]
    public void WalledInGridIsDeniedAndASecondClickDeselects()
    {
        // Filling 14 as well closes the gap, leaving 20 unreachable from 0.
        StartGame("0:1 10:3 11:4 12:3 13:4 14:3 35:2", new[] { 3, 4, 3 });

        S.Run("click 0");
        // The star marks the selected block, so grid 0 stays selected after the denied move.
        Assert.Contains("0:*1", S.Run("click 20"));
        // Still 7 blocks: a denied move deals nothing new.
        Assert.Equal(7, Count);
        Assert.Equal(0, Value(20));

        // Clicking the selected block again clears its star.
        Assert.Contains("0:1 ", S.Run("click 0"));
    }

    [Fact]
    public void MergeRaisesTheCoreByTwoScoresEachBlockAndChains()
    {
        StartGame("0:1 1:1 5:1 13:1 7:3 11:3 12:3");

        S.Run("click 13");
        string screen = S.Run("click 6");

        // The four 1s make a 3 at grid 6. That 3 chains with the 3s at 7, 11 and 12 into a 5,
        // leaving a single block.
        Assert.Equal(5, Value(6));
        Assert.Equal(1, Count);
        Assert.Contains("score 150", screen);
        Assert.Contains("energy 1/4", screen);
    }

    [Fact]
    public void SevenBlockMergeFillsOneEnergy()
    {
        StartGame("0:1 1:1 2:1 3:1 4:1 9:1 14:1 30:1 22:2");

        S.Run("click 30");
        string screen = S.Run("click 5");

        Assert.Contains("energy 1/4", screen);
        Assert.Contains("score 70", screen);
    }

    [Fact]
    public void FewFreeGridsDealABufferOfThree()
    {
        var board = Full();
        // Clearing grids 0 to 3 leaves four free grids. Moving 5 into 0 keeps four free, and the
        // buffer must still hold three values.
        foreach (int i in new[] { 0, 1, 2, 3 }) board.Remove(i);
        StartGame(board, new[] { 1, 2, 3 });

        S.Run("click 5");
        S.Run("click 0");

        Assert.Equal(3, Buffer.Length);
    }

    [Fact]
    public void OldSaveFileIsConvertedWithFifteenGems()
    {
        SaveData sd = new SaveData();
        sd["isGameing"] = true;
        sd["sndEnable"] = true;
        sd["score"] = 90;
        sd["BlksData_7"] = 3;
        sd["blkBufferCount"] = 3;
        for (int i = 0; i < 3; i++) sd["BlkBuffer_" + i] = i + 1;
        // Written under the older file name with the older keys and no gemsNum. Loading converts
        // it, grants 15 gems and writes SavePath.
        sd.Save(Path.Combine(Dir, "u6066SaveData.uml"));

        string screen = S.Run("scene game");

        Assert.Equal(3, Value(7));
        Assert.Equal(1, Count);
        Assert.Contains("score 90", screen);
        Assert.Contains("gems 15", screen);
        Assert.True(File.Exists(SavePath));
    }

    [Fact]
    public void UnreadableSaveFileStartsANewGameWithFifteenGems()
    {
        // Content that cannot be read as a save makes the scene start a new game of 14 blocks.
        File.WriteAllText(SavePath, "not a save");

        string screen = S.Run("scene game");

        Assert.Equal(14, Count);
        Assert.Contains("gems 15", screen);
    }

    [Fact]
    public void RandomRemoveWithNoCountLeftRemovesNothing()
    {
        // With delCounts at 0, a random remove changes nothing.
        StartGame("0:1 2:2 4:3 10:4 12:1 14:2", null, ("delCounts", 0));

        string screen = S.Run("randdel");

        Assert.Equal(6, Count);
        Assert.Contains("remove 0", screen);
    }

    [Fact]
    public void CountsComeBackOneEveryDelSecMax()
    {
        StartGame("0:1", null, ("delCounts", 4), ("delCurSec", 1795));

        Assert.Contains("remove 4", S.Run("show"));
        // Five seconds on from 1795 completes the wait, so one count comes back and 4 becomes 5.
        Assert.Contains("remove 5 (Remove 3-5)", S.Run("wait 5"));
    }

    [Fact]
    public void PolesChargeOneBySecForPolesOverFour()
    {
        StartGame("0:1", null, ("curPolesSec", 199));

        Assert.Contains("poles 1/4 charging 199s", S.Run("show"));
    }

    [Fact]
    public void MaxValueBlocksGetNoSelector()
    {
        // The 9s at 20 and 25 must get no selector, while 0, 7 and 30 do.
        StartGame("0:1 7:3 20:9 25:9 30:6", null, ("curPolesSec", 800));

        S.Mouse(G.PoleButton.position, true);
        S.Frames(2);

        // Finds the grid under each active selector by comparing x and y only, ignoring depth.
        var linked = Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<SelBlock>() != null)
            .Select(o => B.blockGrids.First(g => new Vector3(g.transform.position.x - o.transform.position.x, g.transform.position.y - o.transform.position.y, 0).magnitude < 0.01f).gridIdx);
        Assert.Equal(new[] { 0, 7, 30 }, linked.OrderBy(i => i));
        // Each arc sprite's height must equal the negative distance from the arc to the pole's
        // focus, to three decimal places.
        Assert.All(G.Pole.emitToTargets, arc => Assert.Equal(-Vector3.Distance(arc.transform.position, G.Pole.Focus.transform.position),
            ((Xft.XftSprite)arc.nodes[0].ActiveENodes[0].RenderObj).Height, 3));
    }

    [Fact]
    public void ExchangeBelowTheScoreOnlyChangesTheSelection()
    {
        // Below the score that unlocks exchange, a second click only moves the selection.
        StartGame("0:1 1:3 20:2", null, ("score", 199990));

        S.Run("click 0");
        Assert.Contains("1:*3", S.Run("click 1"));

        Assert.Equal(1, Value(0));
        Assert.Equal(3, Value(1));
        Assert.Contains("exchange locked", S.Run("show"));
    }

    [Fact]
    public void HelpStepIgnoresTheGridsTheFingerIsNotOn()
    {
        StartGame("20:2");
        S.Run("help");

        // During help, a click off the finger's grid selects nothing.
        string screen = S.Run("click 0");

        Assert.Contains("finger on 13", screen);
        Assert.DoesNotContain(":*", screen);
        Assert.Contains("13:*1", S.Run("click 13"));
    }

    [Fact]
    public void RemovedBlocksFlyOffAndTheirEffectsAndSoundsGo()
    {
        StartGame("0:1 2:2 4:3 10:4 12:1 14:2 20:3", null, ("delCounts", 2));

        // Called directly rather than through "randdel", so it also runs when no screen command is
        // issued.
        B.RandRemove(1);
        S.Frames(1);
        Assert.True(Live<BlockGo>() >= 3);
        Assert.Contains(Engine.Objects, o => o.GetComponent<SoundPlayer>() != null && o.GetComponent<AudioSource>().isPlaying);

        // After 3.5 seconds every flying block and sound player must be gone.
        S.Run("wait 3.5");
        Assert.Equal(0, Live<BlockGo>());
        Assert.Equal(0, Live<SoundPlayer>());
    }

    [Fact]
    public void SoundOffPlaysNoSound()
    {
        StartGame("0:1 20:2");
        S.Run("sound off");
        // The wait lets earlier sounds end, so any player counted after the click would come from
        // the click.
        S.Run("wait 2");

        S.Run("click 0");

        Assert.Equal(0, Live<SoundPlayer>());
    }
}
