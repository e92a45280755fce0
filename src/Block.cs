/*
 * Defines a puzzle block on a 14-by-9 tile grid held in Game.TileGrid. Each block keeps its own
 * column, row and color, and moves by clearing its old tile, setting its new tile and tweening its
 * sprite there. Presses go to Game's selection coroutines, or, for a "Mix" block, to a local
 * shuffle of nearby blocks. The static DisableInput flag blocks all presses while that shuffle
 * runs. CheckNeighbors and CheckForCombo scan the tiles at Game.CheckOffsets for blocks of the
 * same color.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Block : MonoBehaviour
{
    /// <summary>
    /// Shared by every block; MixBlocks sets it at the start and clears it at the end.
    /// </summary>
    public static bool DisableInput;

    public int X { get; private set; }
    public int Y { get; private set; }
    public string Color { get; private set; }

    public void SetColor(string color)
    {
        var sprite = gameObject.GetComponent<UISprite>();

        // Names outside the six cases are ignored, so Color and the sprite stay unchanged.
        switch(color)
        {
            case "Blue":
			case "Cyan":
            case "Green":
            case "Purple":
            case "Red":
			case "Mix":
                Color = color;
                // Style 1 uses the bare name, such as "BlockRed"; Style 2 gives "BlockRed2".
                sprite.spriteName = "Block" + color + (PlayerPrefs.GetInt("Style") == 1 ? string.Empty : PlayerPrefs.GetInt("Style").ToString());
                break;
        }
    }

    public void SetPosition(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Acts only on press-down; the release call is ignored.
    /// </summary>
    public void OnPress(bool isPressed)
    {
        if (DisableInput) { return; }
        if (!isPressed) { return; }
		if (Color == "Mix")
			Helpers.Task(MixBlocks(), Game.Mono, true);
		else
		if (Game.SelectedBlocks.Contains(this))
		{
			Helpers.Task(Game.CompleteSelection(),Game.Mono,true);
		}
		else
		{
			Helpers.Task(Game.MakeSelection(this),Game.Mono,true);	
		}
    }

    /// <summary>
    /// The tile is freed at once so grid checks skip this block, while the object stays for delay
    /// seconds.
    /// </summary>
    public void Destroy(float delay = 5f)
    {
        Game.TileGrid[X, Y].SetBlock(null);

        UnityEngine.Object.Destroy(gameObject, delay);
    }

    /// <summary>
    /// Searches downward one row per recursive call until the next row is past the bottom or
    /// occupied, then lands just above it. Example: Y=3, row 4 empty, row 5 filled: offset 1
    /// recurses, offset 2 stops, and Y becomes 3+2-1 = 4.
    /// </summary>
    public void DropBlock(int offset = 1)
    {
        if (Y + offset >= 9 || Game.TileGrid[X, Y + offset].Block != null)
        {
            Game.TileGrid[X, Y].SetBlock(null);
            Y += offset - 1;
            Game.TileGrid[X, Y].SetBlock(this);

            var tween = GetComponent<TweenPosition>();
            tween.from = transform.localPosition;
            tween.to = Game.TileGrid[X, Y].transform.localPosition;
            // Rewinds a tween that already played forward, so PlayForward restarts from the new
            // from position.
            if (tween.direction == AnimationOrTween.Direction.Forward) { tween.ResetToBeginning(); }
            tween.PlayForward();
        }
        else
        {
            DropBlock(offset + 1);
        }
    }
	
	/// <summary>
	/// The target column X + tilesToSlide must lie inside the grid, since TileGrid is indexed
	/// directly.
	/// </summary>
	public void SlideBlock(int tilesToSlide = 1)
	{
		Game.TileGrid[X, Y].SetBlock(null);
		X +=tilesToSlide;
		Game.TileGrid[X, Y].SetBlock(this);

		var tween = GetComponent<TweenPosition>();
		tween.from = transform.localPosition;
		tween.to = Game.TileGrid[X, Y].transform.localPosition;
		if (tween.direction == AnimationOrTween.Direction.Forward) { tween.ResetToBeginning(); }
		tween.PlayForward();
	}

    /// <summary>
    /// Shuffles every block within two tiles of this one among their own positions, and recolors
    /// this block to the most common neighbor color.
    /// </summary>
    IEnumerator MixBlocks()
    {
        DisableInput = true;
		
        if(Game.SelectedBlocks.Count > 0)
            yield return Game.Mono.StartCoroutine(Game.ClearSelection());

        var mixedBlocks = new List<Block>();
        var mixedBlocksX    = new List<int>();
        var mixedBlocksY    = new List<int>();

        // One slot per color, plus one for Mix neighbors, which are counted at index 5.
        var colorCounter    = new int[Game.BlockColors.Count+1];
		
		Audio.Instance.PlaySound(1, 1f);
		
        for(var x=0;x<colorCounter.Length;x++)
            colorCounter[x] = 0;

        for (var x = -2; x <= 2; x++)
        for (var y = -2; y <= 2; y++)
        {
            // Skips offsets that fall outside the grid.
            if (X + x >= 14 || X + x < 0) { continue; }
            if (Y + y >= 9 || Y + y < 0) { continue; }
            if (Game.TileGrid[X + x, Y + y].Block != null)
            {
                if (x == 0 && y == 0) { continue; }
                var block = Game.TileGrid[X + x, Y + y].Block;
                mixedBlocks.Add(block);
                mixedBlocksX.Add(block.X);
                mixedBlocksY.Add(block.Y);
                colorCounter[block.Color == "Mix" ? 5 : Game.BlockColors.IndexOf(block.Color)] ++;
            }
        }
		
        var jumbler = new int[mixedBlocks.Count];
        
		int mostPopularColor = 0;
		
		// Only the regular color slots compete, so Mix neighbors never win. A tie keeps the lower
		// index, and with no neighbors the first color is used.
		for(var x=0;x<Game.BlockColors.Count;x++)
        {   
			if(colorCounter[x] > colorCounter[mostPopularColor])
            {
                mostPopularColor = x;
            }
        }
        Game.MixBlocks.Remove(this);
        
		SetColor(Game.BlockColors[mostPopularColor]);
		Game.MixBlocksLeft--;

        for(var x=0;x<mixedBlocks.Count;x++)
            jumbler[x] = ((int)(UnityEngine.Random.value*8999)+1000) * 100 + x; 

        Array.Sort(jumbler);

        for(var x=0;x<jumbler.Length;x++)
        {
            var sx = "" + jumbler[x];
            var px = int.Parse(sx.Substring(4));

            mixedBlocks[x].X = mixedBlocksX[px];
            mixedBlocks[x].Y = mixedBlocksY[px];

            Game.TileGrid[mixedBlocksX[px],mixedBlocksY[px]].SetBlock(mixedBlocks[x]);
        }

        var pauseTime = 0f;
        foreach (var block in mixedBlocks)
        {
            var tween = block.GetComponent<TweenPosition>();
            tween.from = block.transform.localPosition;
            tween.to = Game.TileGrid[block.X, block.Y].transform.localPosition;
            if (tween.direction == AnimationOrTween.Direction.Forward) { tween.ResetToBeginning(); }
            tween.PlayForward();
            // All tweens start together, so waiting one duration covers them all.
            pauseTime = tween.duration;
        }

        yield return new WaitForSeconds(pauseTime);

        Game.CheckForGameOver();

        DisableInput = false;
    }
  

    /// <summary>
    /// Recursive flood fill: adds each unselected neighbor of the same color to Game.SelectedBlocks
    /// and continues from it, and the Contains check stops revisits. The starting block is added
    /// when a neighbor checks back toward it.
    /// </summary>
    public void CheckNeighbors()
    {
        foreach (var checkOffset in Game.CheckOffsets)
        {
            int checkX = X + Mathf.RoundToInt(checkOffset.x);
            int checkY = Y + Mathf.RoundToInt(checkOffset.y);

            if (checkX < 0 || checkX >= 14 || checkY < 0 || checkY >= 9)
            { continue; }

            var tile = Game.TileGrid[checkX, checkY];

            if (tile.Block == null) { continue; }

            if (tile.Block.Color != Color) { continue; }
            if (Game.SelectedBlocks.Contains(tile.Block)) { continue; }

            Game.SelectedBlocks.Add(tile.Block);
            tile.Block.CheckNeighbors();
        }
    }
	
	/// <summary>
	/// Returns true as soon as one neighbor inside the grid shares this color.
	/// </summary>
	public bool CheckForCombo()
	{
        foreach (var checkOffset in Game.CheckOffsets)
        {
            int checkX = X + Mathf.RoundToInt(checkOffset.x);
            int checkY = Y + Mathf.RoundToInt(checkOffset.y);

            if (checkX < 0 || checkX >= 14 || checkY < 0 || checkY >= 9)
            { continue; }

            var tile = Game.TileGrid[checkX, checkY];

            if (tile.Block == null) { continue; }

            if (tile.Block.Color != Color) { continue; }
			return true;
		}
		return false;
	}
	
    public IEnumerator SpawnDrop()
    {
        var dropTween = GetComponent<TweenPosition>();
        var originalDuration = dropTween.duration;
		dropTween.duration = 0.8f;
		
        dropTween.from = transform.localPosition;
        dropTween.to = Game.TileGrid[X, Y].transform.localPosition;
		// Staggers the drop by column: X=5 waits 1.5 s before falling.
		dropTween.delay = 1f + X * 0.1f;
        if (dropTween.direction == AnimationOrTween.Direction.Forward) { dropTween.ResetToBeginning(); }
        dropTween.PlayForward();
		yield return new WaitForSeconds(dropTween.delay + dropTween.duration);
		dropTween.delay = 0f;
		// Restores the tween so later drops and slides use their normal timing.
		dropTween.duration = originalDuration;
        // The second argument scales with the column: X=7 gives 0.25 and X=0 gives 0.
        Audio.Instance.PlaySound(2, 0.5f * ((float)X/14f));
    }

    public IEnumerator JiggleBlock(float delay)
    {
        yield return new WaitForSeconds(delay);
		
        var tweenScale = GetComponent<TweenScale>();
        var tweenRot = GetComponent<TweenRotation>();

        tweenScale.PlayForward();
        tweenRot.enabled = true;

        yield return new WaitForSeconds(0.5f);

        tweenRot.enabled = false;

        tweenScale.PlayReverse();

        // Turning off the rotation tween leaves the block at whatever angle it reached, so it is
        // squared up here.
        transform.localEulerAngles = Vector3.zero;

        yield return new WaitForSeconds(tweenScale.duration);
    }
}
