/*
 * Builds a snake's sprites from an ordered cell list, one instantiated tile per cell. Straight or
 * corner templates are chosen from the directions to the previous and next cells. Tiles are
 * parented to the given transform, placed through Board, then tinted and scaled, with the last
 * cell as the head. The sprites are kept in a pool so that Clear can destroy them and
 * ForceSnakeColour can retint them.
 */
using UnityEngine;

public class SnakeRender : MonoBehaviour {

	public GameObject snakeVertical;
	public GameObject snakeHorizontal;

	public GameObject snakeTopLeft;
	public GameObject snakeTopRight;
	public GameObject snakeBottomLeft;
	public GameObject snakeBottomRight;

	public float bodyScale = 1f;
	public float headScale = 1f;

	public string sortingLayerOverride;

	/// <summary>
	/// Entry i holds the sprite for cell i, so the last entry is the head. An empty array means no
	/// snake is drawn.
	/// </summary>
	SpriteRenderer[] spritePool = new SpriteRenderer[0];

	Board board;

	private bool snakeIsExitting;

	public SpriteRenderer[] SpritePool { get { return spritePool; } }
	/// <summary>
	/// Requires a non-empty pool.
	/// </summary>
	public SpriteRenderer HeadSprite { get { return spritePool[spritePool.Length-1]; } }

	void Awake () {
		if (board == null) {
			board = FindObjectOfType(typeof(Board)) as Board;
		}
	}
	
	public void Clear() {
		for (int i = 0; i < spritePool.Length; i++) {
			if (spritePool[i] != null) {
				Destroy (spritePool[i].gameObject);
				spritePool[i] = null;
			}
		}
		spritePool = new SpriteRenderer[0];
	}

	public void ForceSnakeColour(Color colour) {
		foreach (SpriteRenderer sprite in spritePool) {
			sprite.color = colour;
		}
	}

	public void CreateSnake (Transform parentTx, Cell[] positionList, Snake.Direction nextHeadDirection, SnakeColour snakeColour) {

		// Replaces the pool without destroying earlier sprites. SnakeMaker calls Clear before each
		// redraw.
		spritePool = new SpriteRenderer[positionList.Length];
		for (int i = 0; i < positionList.Length; i++) {
			// The last cell has no following cell, so next defaults to the caller's
			// nextHeadDirection. The first cell has no previous cell, so prev stays INVALID.
			Snake.Direction prev = Snake.Direction.INVALID,next = nextHeadDirection;
			if (i+1 < positionList.Length) {
				Cell cur = positionList[i];
				Cell n = positionList[i+1];
				next = Cell.GetDirectionWrappedFrom(cur, n);
			}
			
			if (i-1 >= 0) {
				Cell p = positionList[i-1];
				Cell cur = positionList[i];
				prev = Cell.GetDirectionWrappedFrom(cur, p);
			}
			GameObject template = GetTemplateForSnake(prev, next);
			// A null template leaves that pool slot null, which Clear skips.
			if (template != null) {
				GameObject tile = Instantiate(template) as GameObject;
				tile.transform.parent = parentTx;
				tile.transform.localPosition = board.CellPositionToBoardPosition(positionList[i]);
				SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
				spritePool[i] = sr;
				if (!string.IsNullOrEmpty(sortingLayerOverride)) {
					sr.sortingLayerName = sortingLayerOverride;
				}
				// After StartedExittingBoard is called, the last cell gets the body colour and
				// scale.
				if (i == positionList.Length -1 && !snakeIsExitting) {
					sr.color = snakeColour.headColour;
					
					sr.gameObject.setlscale(headScale);
				}
				else {
					sr.color = snakeColour.bodyColour;
					sr.gameObject.setlscale(bodyScale);
				}
				
			}
		}
	}

	GameObject GetTemplateForSnake(Snake.Direction prev, Snake.Direction next) {
		// For example, prev UP with next RIGHT selects snakeTopRight. A single-cell snake
		// (INVALID, INVALID) is vertical, and any pair not matched falls through to snakeVertical.
		switch (prev) {
		case Snake.Direction.UP:
			switch (next) {
			case Snake.Direction.UP:
			case Snake.Direction.DOWN:
			case Snake.Direction.INVALID:
				return snakeVertical;
			case Snake.Direction.RIGHT:
				return snakeTopRight;
			case Snake.Direction.LEFT:
				return snakeTopLeft;
			}
			break;
		case Snake.Direction.DOWN:
			switch (next) {
			case Snake.Direction.UP:
			case Snake.Direction.DOWN:
			case Snake.Direction.INVALID:
				return snakeVertical;
			case Snake.Direction.RIGHT:
				return snakeBottomRight;
			case Snake.Direction.LEFT:
				return snakeBottomLeft;
			}
			break;
		case Snake.Direction.LEFT:
			switch (next) {
			case Snake.Direction.UP:
				return snakeTopLeft;
			case Snake.Direction.DOWN:
				return snakeBottomLeft;
			case Snake.Direction.LEFT:
			case Snake.Direction.RIGHT:
			case Snake.Direction.INVALID:
				return snakeHorizontal;
			}
			break;
		case Snake.Direction.RIGHT:
			switch (next) {
			case Snake.Direction.UP:
				return snakeTopRight;
			case Snake.Direction.DOWN:
				return snakeBottomRight;
			case Snake.Direction.LEFT:
			case Snake.Direction.RIGHT:
			case Snake.Direction.INVALID:
				return snakeHorizontal;
			}
			break;
		case Snake.Direction.INVALID:
			switch (next) {
			case Snake.Direction.RIGHT:
			case Snake.Direction.LEFT:
				return snakeHorizontal;
			case Snake.Direction.UP:
			case Snake.Direction.DOWN:
			case Snake.Direction.INVALID:
				return snakeVertical;
			}
			break;
		}
		return snakeVertical;
	}

	public void StartedExittingBoard() {
		snakeIsExitting = true;
	}

}
