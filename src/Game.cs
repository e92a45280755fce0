/*
 * Runs the puzzle scene: a 14 × 9 grid of tiles is built and filled with randomly colored blocks
 * plus five mixer blocks, and groups of blocks are selected and cleared for points. State lives in
 * static fields so that other classes, such as LevelRestore and OptionsWindow, can read the grid,
 * the score and the level, and Mono lets static methods start coroutines on this component. Start
 * loads references, builds the tiles, fades in and calls RefreshLevel. MakeSelection builds a
 * selection from a block, and CompleteSelection removes it, drops and slides the remaining blocks,
 * adds the score and checks for game over.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Grid size in tiles; TotalBlocks equals Width × Height (14 × 9 = 126), so every cell holds
    /// one block when a level starts.
    /// </summary>
    public const int Height = 9;
    public const int Width = 14;
    /// <summary>
    /// Number of mixer cells InitBlocks chooses per level, and the value MixBlocksLeft is reset to.
    /// </summary>
    public const int NumOfMixers = 5;

    /// <summary>
    /// Ordinary block colors; InitBlocks picks one uniformly at random for each non-mixer cell.
    /// </summary>
    public static readonly List<string> BlockColors = new List<string>
    {
        "Blue",
        "Cyan",
        "Green",
        "Purple",
        "Red"
    };

    /// <summary>
    /// Read at index CurrentLevel + 1 for the goal label: at level 1, UpdateScoreLabels shows
    /// LevelAdvance[2], which is 3,000.
    /// </summary>
    public static readonly int[] LevelAdvance =
    {
        0,
        0,
        3000,
        6750,
        12000,
        18750,
        27000,
        36750,
        48000,
        60750,
        75000
    };

    /// <summary>
    /// Points per block, applied quadratically in CalculateScore.
    /// </summary>
    public static readonly int BlockValue = 5;

    public static readonly int[] BonusPoints =
    {
        5625,
        4900,
        4225,
        3600,
        3025,
        2500,
        2025,
        1600,
        1225,
        900,
        625,
        400,
        225,
        100,
        25
    };

    /// <summary>
    /// Four orthogonal unit steps on the grid, in the order -x, +y, +x, -y.
    /// </summary>
    public static readonly Vector2[] CheckOffsets =
    {
        new Vector2(-1f, 0f),
        new Vector2(0f, 1f),
        new Vector2(1f, 0f),
        new Vector2(0f, -1f)
    };

    /// <summary>
    ///     Active game culture
    /// </summary>
    public static CultureInfo Ci;

    /// <summary>
    /// Indexed [x, y] with x in 0..Width-1 and y in 0..Height-1; a tile whose Block is null is an
    /// empty cell.
    /// </summary>
    public static Tile[,] TileGrid;

    public static GameObject GlowSpriteGo;

    private static GameObject _tilePrefab;
    private static GameObject _blockPrefab;
    private static Transform _selectionParent;
    /// <summary>
    /// MakeSelection treats this list as filled once block.CheckNeighbors returns;
    /// CompleteSelection, DropBlocks, CalculateScore and CenterSelection all read it.
    /// </summary>
    public static List<Block> SelectedBlocks;
    private static Transform _gridParent;
    private static GameObject _gameBorderGo;

    /// <summary>
    /// This component, kept so that static methods can call StartCoroutine and StopCoroutine.
    /// </summary>
    public static MonoBehaviour Mono;

    private static UILabel _scoreLbl;
    private static UILabel LevelLbl;
    private static UILabel GoalLbl;

    private static GameObject _floatingScoreGo;
    public static TweenAlpha FadeTweenAlpha; // single alpha for both scenes

    public static int Score;
    public static int CurrentLevel;
    /// <summary>
    /// Mixers not yet used; CheckForGameOver lets play continue while this is above zero.
    /// </summary>
    public static int MixBlocksLeft;
    public const int TotalBlocks = 126;
    /// <summary>
    /// Reduced by CompleteSelection by the size of each cleared group.
    /// </summary>
    public static int BlocksRemaining;
    public static int BonusEarned;
    public static int PercentCleared;

    private static GameObject _startGo;
    public static List<Block> MixBlocks;
    /// <summary>
    /// Handle of the running JiggleMixers loop, kept so RefreshLevel can stop it before a new
    /// level.
    /// </summary>
    private static Coroutine _jiggleMixers;
    /// <summary>
    /// Snapshot of score and level, taken by RefreshLevel at the start of each level.
    /// </summary>
    public static LevelRestore LevelRestore;

    [UsedImplicitly]
    private IEnumerator Start()
    {
        // References and counters must be set first, because InitTileGrid uses _tilePrefab,
        // _gridParent and TileGrid.
        LoadResources();

        yield return StartCoroutine(InitTileGrid());
        yield return new WaitForSeconds(1.5f);

        // The shared fade tween is rewound and played only after the grid is laid out and a 1.5 s
        // pause.
        FadeTweenAlpha.ResetToBeginning();
        FadeTweenAlpha.PlayForward();

        // Blocks drop in and input is enabled; music starts two seconds after that.
        yield return StartCoroutine(RefreshLevel());
        yield return new WaitForSeconds(2f);

        Audio.Instance.PlayMusic();
    }

    private void LoadResources()
    {
        // A fresh array replaces any grid left from an earlier game, since TileGrid is static.
        TileGrid = new Tile[Width, Height];

        GlowSpriteGo = GameObject.Find("Glow Sprite");

        _tilePrefab = Resources.Load("Tile") as GameObject;
        _blockPrefab = Resources.Load("Block") as GameObject;
        _gridParent = GameObject.Find("Tile Grid").transform;
        _selectionParent = GameObject.Find("Current Selection").transform;
        SelectedBlocks = new List<Block>();

        Mono = this;

        _scoreLbl = GameObject.Find("Score").GetComponent<UILabel>();
        LevelLbl = GameObject.Find("Level").GetComponent<UILabel>();
        GoalLbl = GameObject.Find("Goal").GetComponent<UILabel>();
        _floatingScoreGo = GameObject.Find("Floating Score");

        // A fixed culture keeps N0 formatting the same on every device, so 12000 is shown as
        // 12,000.
        Ci = new CultureInfo("en-US");
        FadeTweenAlpha = GameObject.Find("Fade").GetComponent<TweenAlpha>();

        _startGo = GameObject.Find("Start");
        MixBlocks = new List<Block>();

        _gameBorderGo = GameObject.Find("GameBorder");

        // Static counters would otherwise keep their values from a previous visit to the scene.
        Score = 0;
        CurrentLevel = 1;
        MixBlocksLeft = NumOfMixers;
        BlocksRemaining = TotalBlocks;
        BonusEarned = 0;
        PercentCleared = 0;
        LevelRestore = new LevelRestore();

        Helpers.TaskClear();
        // Input stays off until RefreshLevel has dropped the first blocks.
        Block.DisableInput = true;

        // With the ad-free flag the border is scaled up by 1.13, and CenterSelection multiplies
        // block positions by this scale.
        if (Helpers.GetBool("AdFree"))
        {
            _gameBorderGo.transform.localScale = new Vector3(1.13f, 1.13f, 1f);
        }
    }

    public static IEnumerator InitTileGrid()
    {
        // Tiles are created row by row, with x varying within each row; each is named "x,y", told
        // its coordinates and given no block.
        for (var y = 0; y < Height; y++)
        {
            for (var x = 0; x < Width; x++)
            {
                var tile = Instantiate(_tilePrefab);
                tile.transform.parent = _gridParent;
                tile.transform.localPosition = Vector3.zero;
                tile.transform.localScale = Vector3.one;
                tile.name = x + "," + y;

                var t = tile.GetComponent<Tile>();
                TileGrid[x, y] = t;
                t.SetPosition(x, y);
                t.SetBlock(null);
            }
        }

        // The UIGrid is turned on for one frame so it can lay out the tiles, then turned off again
        // before blocks are added to the same parent.
        var uiGrid = _gridParent.GetComponent<UIGrid>();
        uiGrid.enabled = true;
        yield return new WaitForEndOfFrame();
        uiGrid.enabled = false;
    }

    public static IEnumerator RefreshLevel()
    {
        // Blocks from the previous level are destroyed; the jiggle loop is stopped because
        // InitBlocks clears and refills MixBlocks.
        ClearAllBlocks();
        UpdateScoreLabels();
        MixBlocksLeft = NumOfMixers;
        BlocksRemaining = TotalBlocks;
        MixBlocks.Clear();
        if (_jiggleMixers != null)
            Mono.StopCoroutine(_jiggleMixers);
        BonusEarned = 0;
        PercentCleared = 0;

        // Score and level are stored before the new blocks appear.
        LevelRestore.SetData();

        yield return Mono.StartCoroutine(InitBlocks());
        ShowStartLabel();

        // Input is enabled only after InitBlocks has waited out its 2 s drop delay.
        Block.DisableInput = false;
    }

    private static IEnumerator InitBlocks()
    {
        // Unfilled slots default to (0, 0), which is itself a valid cell.
        var mixBlocks = new Vector2[NumOfMixers];

        for (var i = 0; i < NumOfMixers; i++)
        {
            // Random.Range with ints excludes the upper bound, so mixers land on any cell; only the
            // slots already chosen are compared.
            var rand = new Vector2(Random.Range(0, Width), Random.Range(0, Height));
            // Redraws until the cell differs from every earlier pick, so the five mixers always
            // occupy five distinct cells.
            while (rand.IsIn(mixBlocks.Take(i).ToArray()))
                rand = new Vector2(Random.Range(0, Width), Random.Range(0, Height));

            mixBlocks[i] = rand;
        }

        foreach (var tile in TileGrid)
        {
            // Each block starts 1000 units above its tile and falls into place through its own
            // SpawnDrop coroutine; all of them run at once.
            var block = Instantiate(_blockPrefab);
            block.transform.parent = _gridParent;
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = new Vector3(tile.transform.localPosition.x,
                tile.transform.localPosition.y + 1000, tile.transform.localPosition.z);

            var b = block.GetComponent<Block>();
            var pos = new Vector2(tile.X, tile.Y);
            b.SetColor(pos.IsIn(mixBlocks) ? "Mix" : BlockColors[Random.Range(0, BlockColors.Count)]);
            b.SetPosition(tile.X, tile.Y);
            tile.SetBlock(b);

            // Mixers get a scale-up to 1.2, a fast ±5° ping-pong rotation and draw depth 2,
            // between deselected blocks (1) and selected ones (3).
            if (b.Color == "Mix")
            {
                var scale = b.GetComponent<TweenScale>();
                var rot = b.GetComponent<TweenRotation>();
                scale.from = b.transform.localScale;
                scale.to = new Vector3(1.2f, 1.2f, 1f);
                scale.duration = 0.5f;

                rot.from = new Vector3(0f, 0f, -5f);
                rot.to = new Vector3(0f, 0f, 5f);
                rot.duration = 0.1f;
                rot.style = UITweener.Style.PingPong;

                b.GetComponent<UISprite>().depth = 2;
                MixBlocks.Add(b);
            }

            Mono.StartCoroutine(b.SpawnDrop());
        }

        // The jiggle loop starts after the 2 s drop, and its handle is kept for RefreshLevel.
        yield return new WaitForSeconds(2f);
        _jiggleMixers = Mono.StartCoroutine(JiggleMixers());
    }

    public static IEnumerator MakeSelection(Block block)
    {
        // Input stays off for the whole selection change and is turned back on at both exits.
        Block.DisableInput = true;

        // Any previous selection is shrunk back and returned to the grid before a new one is
        // built.
        if (SelectedBlocks.Count > 0)
            yield return Mono.StartCoroutine(ClearSelection());

        block.CheckNeighbors();
        // If CheckNeighbors selected nothing, nothing is shown.
        if (SelectedBlocks.Count == 0)
        {
            Block.DisableInput = false;
            yield break;
        }

        // The parent is placed at the group's center before the blocks are reparented; since
        // reparenting keeps world positions, the blocks stay in place and one scale tween enlarges
        // the group around its center.
        _selectionParent.localPosition = CenterSelection();
        foreach (var b in SelectedBlocks)
        {
            b.transform.GetComponent<UISprite>().depth = 3;
            b.transform.parent = _selectionParent;
        }

        var tween = _selectionParent.GetComponent<TweenScale>();
        // A tween last played forward is rewound so PlayForward runs again from its start; the
        // same pattern is used for the other tweens in this class.
        if (tween.direction == AnimationOrTween.Direction.Forward)
            tween.ResetToBeginning();

        tween.PlayForward();
        Audio.Instance.PlaySound(2, 1f);

        yield return new WaitForSeconds(tween.duration);
        Block.DisableInput = false;
    }

    public static IEnumerator CompleteSelection()
    {
        Block.DisableInput = true;
        Audio.Instance.PlaySound(0, 0.9f);
        // Requires a non-empty selection; the first block's tween duration sets how long input
        // stays off.
        var dur = SelectedBlocks[0].GetComponent<TweenScale>().duration;

        foreach (var b in SelectedBlocks)
        {
            // Detaching keeps each block where it is while it shrinks to zero, and b.Destroy(5f)
            // removes it later.
            b.transform.parent = null;

            var tweenScale = b.GetComponent<TweenScale>();
            tweenScale.from = b.transform.localScale;
            tweenScale.to = Vector3.zero;

            if (tweenScale.direction == AnimationOrTween.Direction.Forward)
                tweenScale.ResetToBeginning();

            tweenScale.PlayForward();
            b.Destroy(5f);
        }

        // DropBlocks, CalculateScore and the counter all read SelectedBlocks, so they must run
        // before it is cleared.
        DropBlocks();
        CalculateScore();
        BlocksRemaining -= SelectedBlocks.Count;

        // The thresholds overlap: a 30-block group reports the 30, 25, 20 and 15 achievements, and
        // groups of 7 or more go to the biggest-combo leaderboard. Results are ignored.
        if (SelectedBlocks.Count >= 30)
            Social.ReportProgress(GPGSlds.achievement_clear_a_30_block, 100, success => { });

        if (SelectedBlocks.Count >= 25)
            Social.ReportProgress(GPGSlds.achievement_clear_a_25_block, 100, success => { });

        if (SelectedBlocks.Count >= 20)
            Social.ReportProgress(GPGSlds.achievement_clear_a_20_block, 100, success => { });

        if (SelectedBlocks.Count >= 15)
            Social.ReportProgress(GPGSlds.achievement_clear_a_15_block, 100, success => { });

        if (SelectedBlocks.Count >= 7)
            Social.ReportScore(SelectedBlocks.Count, GPGSlds.leaderboard_biggest_combo, success => { });

        SelectedBlocks.Clear();

        // The selection parent's tween is rewound so the next MakeSelection grows from the initial
        // scale.
        var selectionParentTweenScale = _selectionParent.GetComponent<TweenScale>();
        if (selectionParentTweenScale.direction == AnimationOrTween.Direction.Forward)
            selectionParentTweenScale.ResetToBeginning();

        // Game over is checked right away, before the shrink delay ends.
        CheckForGameOver();

        yield return new WaitForSeconds(dur);
        Block.DisableInput = false;
    }

    public static IEnumerator ClearSelection()
    {
        var tween = _selectionParent.GetComponent<TweenScale>();
        Audio.Instance.PlaySound(2, 0.75f);
        // The group shrinks back first; the blocks are reparented only after the tween's duration.
        tween.PlayReverse();

        yield return new WaitForSeconds(tween.duration);

        _selectionParent.localScale = Vector3.one; // or TweenScale will reset this upon new selection

        // Blocks return under the grid at depth 1 and keep their world positions.
        foreach (var b in SelectedBlocks)
        {
            b.transform.GetComponent<UISprite>().depth = 1;
            b.transform.parent = _gridParent;
        }

        SelectedBlocks.Clear();
    }

    private static Vector3 CenterSelection()
    {
        // Scale is reset to one before measuring. The center is the mean of the distinct x values
        // and of the distinct y values, each multiplied by the border scale: blocks at x 0, 0 and
        // 100 give (0 + 100) / 2 = 50, not a block-weighted 33.3, and with the ad-free scale 100
        // becomes 113.
        _selectionParent.localScale = Vector3.one;
        var xs = new List<float>();
        var ys = new List<float>();

        foreach (var b in SelectedBlocks)
        {
            xs.Add(b.transform.localPosition.x * _gameBorderGo.transform.localScale.x);
            ys.Add(b.transform.localPosition.y * _gameBorderGo.transform.localScale.y);
        }

        var x = xs.Distinct().Sum() / xs.Distinct().Count();
        var y = ys.Distinct().Sum() / ys.Distinct().Count();

        return new Vector3(x, y);
    }

    private static void DropBlocks()
    {
        // Parallel lists: maxY[i] is the largest Y among the selected blocks in column
        // colsChecked[i].
        var colsChecked = new List<int>();
        var maxY = new List<int>();

        // collect column data
        foreach (var b in SelectedBlocks)
        {
            if (colsChecked.Contains(b.X))
                continue;

            colsChecked.Add(b.X);
            maxY.Add(SelectedBlocks.Where(s => s.X == b.X).Max(d => d.Y));
        }

        // modify columns with dropping blocks
        foreach (var x in colsChecked)
        {
            // Each remaining block in the column with Y below that maximum calls DropBlock; with
            // selected Ys 4 and 6, blocks at Y 5 down to 0 drop, and empty tiles are skipped.
            for (var y = maxY[colsChecked.IndexOf(x)] - 1; y >= 0; y--)
            {
                var block = TileGrid[x, y].Block;
                if (block == null)
                    continue;

                TileGrid[x, y].Block.DropBlock();
            }
        }

        // Only the columns that lost blocks are passed on for the empty-column check.
        SlideBlocks(colsChecked);
    }

    private static void SlideBlocks(List<int> xs)
    {
        // xs must be non-empty, because Max and Min throw on an empty list. Every column between
        // the lowest and highest affected x is scanned: nulls are counted from Y = Height - 1
        // until the first block, so the count reaches Height only when the whole column is empty.
        var empListX = new List<int>();

        // find "empty" columns
        for (var x = xs.Max(); x >= xs.Min(); x--)
        {
            var nullBlock = 0;
            for (var y = Height - 1; y >= 0; y--)
            {
                if (TileGrid[x, y].Block == null)
                {
                    nullBlock += 1;
                    continue;
                }

                break;
            }

            if (nullBlock == Height)
                empListX.Add(x);
        }

        // Empty columns are handled in ascending x.
        empListX.Sort();

        // Shift columns with blocks
        for (var i = 0; i < empListX.Count; i++) // loop empty columns
        for (var x = empListX[i]; x >= 0; x--) // loop x pos above empty column
        for (var y = Height - 1; y >= 0; y--) // loop all Y
        {
            // For each empty column, every block in that column and in all columns with smaller x
            // calls SlideBlock; with empty columns 4 and 7, blocks in columns 0–3 are called twice
            // and those in 5–6 once.
            var block = TileGrid[x, y].Block;
            if (block == null) // if block null, go onto next
                continue;

            TileGrid[x, y].Block.SlideBlock();
        }
    }

    public static void CheckForGameOver()
    {
        // Play continues while any mixer remains.
        if (MixBlocksLeft > 0)
            return;

        // The first block whose CheckForCombo returns true keeps the game going; the summary
        // window opens only when no remaining block does.
        foreach (var tile in TileGrid)
        {
            if (tile.Block == null)
                continue;

            if (tile.Block.CheckForCombo())
                return;
        }

        SummeryWindow.ShowWindow();
    }

    private static void CalculateScore()
    {
        // Points are BlockValue × n²: a 4-block group adds 5 × 16 = 80, and the popup reads "+80"
        // with "(4 blocks x 20 points)".
        Score += BlockValue * SelectedBlocks.Count * SelectedBlocks.Count;
        UpdateScoreLabels();

        _floatingScoreGo.GetComponent<UILabel>().text =
            string.Format("+{0}\n[sup]({1} blocks x {2} points)",
                (BlockValue * SelectedBlocks.Count * SelectedBlocks.Count).ToString("N0", Ci),
                SelectedBlocks.Count, BlockValue * SelectedBlocks.Count);

        // place score popup at selection center
        _floatingScoreGo.transform.localPosition = _selectionParent.transform.localPosition;

        // The popup rises 100 units from the selection center while its alpha and scale tweens
        // replay from their start.
        var tp = _floatingScoreGo.GetComponent<TweenPosition>();
        var ta = _floatingScoreGo.GetComponent<TweenAlpha>();
        var ts = _floatingScoreGo.GetComponent<TweenScale>();

        tp.from = _floatingScoreGo.transform.localPosition;
        tp.to = new Vector3(_floatingScoreGo.transform.localPosition.x,
            _floatingScoreGo.transform.localPosition.y + 100,
            _floatingScoreGo.transform.localPosition.z);

        if (tp.direction == AnimationOrTween.Direction.Forward)
            tp.ResetToBeginning();

        if (ta.direction == AnimationOrTween.Direction.Forward)
            ta.ResetToBeginning();

        if (ts.direction == AnimationOrTween.Direction.Forward)
            ts.ResetToBeginning();

        tp.PlayForward();
        ta.PlayForward();
        ts.PlayForward();
    }

    public static void UpdateScoreLabels()
    {
        _scoreLbl.text = "Score: " + Score.ToString("N0", Ci);
        LevelLbl.text = "Level: " + CurrentLevel;
        // Level 3 shows goal LevelAdvance[4], 12,000.
        GoalLbl.text = "Goal: " + LevelAdvance[CurrentLevel + 1].ToString("N0", Ci);
    }

    private static void ShowStartLabel()
    {
        // Replays the start label's fade and scale tweens from the beginning at each level.
        var ta = _startGo.GetComponent<TweenAlpha>();
        var ts = _startGo.GetComponent<TweenScale>();

        if (ta.direction == AnimationOrTween.Direction.Forward)
            ta.ResetToBeginning();

        if (ts.direction == AnimationOrTween.Direction.Forward)
            ts.ResetToBeginning();

        _startGo.GetComponent<TweenAlpha>().PlayForward();
        _startGo.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Restarts every mixer's jiggle every 10 seconds, staggered 0.1 s per list position, until no
    /// mixers remain or RefreshLevel stops it for the next level.
    /// </summary>
    private static IEnumerator JiggleMixers()
    {
        while (MixBlocks.Count > 0)
        {
            // Each pass starts a new JiggleBlock coroutine for each mixer, delayed by its index;
            // index 2 waits 0.2 s.
            foreach (var block in MixBlocks)
                Mono.StartCoroutine(block.JiggleBlock(MixBlocks.IndexOf(block) * 0.1f));

            yield return new WaitForSeconds(10f);
        }
    }

    private static void ClearAllBlocks()
    {
        // Only the blocks are destroyed; the tiles stay.
        foreach (var tile in TileGrid)
            if (tile.Block != null)
                tile.Block.Destroy();
    }

    public static void PostHighScore(int currentScore = 0)
    {
        // Scores are sent only when the local user is signed in; the result callback is ignored.
        if (!Social.localUser.authenticated)
            return;

        Social.ReportScore(currentScore, GPGSlds.leaderboard_high_score_leaderboard, success => { });
    }
}
