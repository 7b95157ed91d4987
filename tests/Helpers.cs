using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world: tests run one at a time, each in its own data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Each test gets a new instance and so a fresh folder, which keeps saves from leaking between
    /// tests.
    /// </summary>
    protected readonly string Dir = Directory.CreateTempSubdirectory("hexmerge-test").FullName;
    protected readonly Session S;

    protected SceneTest()
    {
        // A fixed seed repeats dealt blocks and random removes from run to run.
        UnityEngine.Random.InitState(11);
        S = new Session(Dir);
    }

    protected GameScene G => S.Game;
    protected Board B => S.Game.Board;
    protected string SavePath => Path.Combine(Dir, "HexMergeSave.uml");

    /// <summary>A full board with no equal neighbours, each grid's value (2*row + column%2) % 4 + 1.</summary>
    protected static Dictionary<int, int> Full() =>
        Enumerable.Range(0, 40).ToDictionary(i => i, i => (2 * (i / 5) + i % 5 % 2) % 4 + 1);

    /// <summary>
    /// Takes "grid:value" pairs split by spaces. A repeated grid or a malformed pair throws.
    /// </summary>
    protected static Dictionary<int, int> Blocks(string layout) =>
        layout.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(':')).ToDictionary(p => int.Parse(p[0]), p => int.Parse(p[1]));

    /// <summary>Lays out a known game the way the program does, as a save file that LoadGameData restores, and starts the scene.</summary>
    protected string StartGame(Dictionary<int, int> blocks, int[] buffer = null, params (string key, object value)[] values)
    {
        // Defaults are a game in progress, 15 gems, 5 remove counts and sound on.
        SaveData sd = new SaveData();
        sd["isGameing"] = true;
        sd["gemsNum"] = 15;
        sd["bestBlockValue"] = 4;
        sd["delCounts"] = 5;
        sd["sndEnable"] = true;
        foreach (var b in blocks) sd["BlksData_" + b.Key] = b.Value;
        buffer = buffer ?? new[] { 1, 2, 3 };
        sd["blkBufferCount"] = buffer.Length;
        for (int i = 0; i < buffer.Length; i++) sd["BlkBuffer_" + i] = buffer[i];
        // Written last, so these values override the defaults.
        foreach (var (key, value) in values) sd[key] = value;
        // Must be saved before the scene starts, because loading reads it.
        sd.Save(SavePath);
        return S.Run("scene game");
    }

    protected string StartGame(string layout, int[] buffer = null, params (string key, object value)[] values) => StartGame(Blocks(layout), buffer, values);

    /// <summary>
    /// An empty grid reads as 0.
    /// </summary>
    protected int Value(int grid) => B.blockGrids[grid].block == null ? 0 : B.blockGrids[grid].block.blockValue;
    protected int Count => B.blockGrids.Count(g => g.block != null);
    /// <summary>
    /// Null or destroyed entries are skipped.
    /// </summary>
    protected int[] Buffer => B.preBlockBuffer.blocks.Where(b => b).Select(b => b.blockValue).ToArray();
    /// <summary>
    /// Only active objects count, so inactive ones left in the world are ignored.
    /// </summary>
    protected int Live<T>() where T : Component => Engine.Objects.Count(o => o.activeInHierarchy && o.GetComponent<T>() != null);

    public void Dispose()
    {
        S.Run("quit");
        // A failed delete is ignored so cleanup never fails a test.
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
