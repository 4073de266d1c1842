/*
 * Base class for board pellets. BecomeActive places a pellet on a cell and announces it.
 * BecomeEaten or BecomePerished marks it inactive, raises the matching static event and asks the
 * Board to remove it after the matching animation time. Subclasses override BecomeEaten to add
 * effects before calling the base method, and override CanBeEatenBy to limit which snakes may eat
 * the pellet.
 */
using UnityEngine;

public abstract class Pellet : MonoBehaviour {

    public static event System.Action<Pellet, SnakeController> OnEaten;
    public static event System.Action<Pellet> OnSpawned;
    public static event System.Action<Pellet> OnPerished;

    public float eatenAnimeTime;
    public float perishedAnimeTime;

    protected bool isActiveOnBoard;
    public Cell cell;
    public float zOffset = 4;

    public virtual void BecomeActive(Cell cell) {
        isActiveOnBoard = true;
        this.cell = cell;
        transform.position = Board.Instance.CellPositionToBoardPosition(cell);
        // Shifts the pellet zOffset along z from the board position of its cell.
        gameObject.setlz(transform.position.z + zOffset);
        if (OnSpawned != null)
            OnSpawned(this);
    }
    
    public virtual void BecomeEaten(SnakeController eatenBy) {
        isActiveOnBoard = false;
        // Listeners hear the event before the Board is asked to kill the pellet.
        if (OnEaten != null)
            OnEaten(this, eatenBy);
        Board.Instance.KillPellet(this, eatenAnimeTime);
        Go.to(transform, eatenAnimeTime, new GoTweenConfig().scale(2.2f).setEaseType(GoEaseType.CircIn));
    }

    public void BecomePerished() {
        isActiveOnBoard = false;
        if (OnPerished != null)
            OnPerished(this);
        Board.Instance.KillPellet(this, perishedAnimeTime);
    }

    public virtual bool CanBeEatenBy(SnakeController snake) {
        return true;
    }
}
