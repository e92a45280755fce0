/*
 * A grid cell that stores its coordinates and the Block on it, and clears the game selection when
 * pressed.
 */
using UnityEngine;

public class Tile : MonoBehaviour {

    public int X { get; private set; }

    public int Y { get; private set; }

    public Block Block { get; private set; }

    public void SetPosition(int x, int y) {
        X = x;
        Y = y;
    }

    public void SetBlock(Block block = null) {
        Block = block;
    }

    public void OnPress(bool isPressed) {
        // Acts on the press only, not on the release.
        if (!isPressed) return;
        Helpers.Task(Game.ClearSelection(), Game.Mono, true);
    }
}
