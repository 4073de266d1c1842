/*
 * Loads every easy, medium and hard level from the progression keeper onto the board and logs
 * whether each has more open cells than its target length. Levels are numbered from 1 within each
 * tier for the log label. ProcessLevel loads the level before reading the walls' non-default
 * count, so the count belongs to that level.
 */
using UnityEngine;

public class CheckAllLevelsAreValid : MonoBehaviour {
  // A Level is considered "valid" if it has enough open cells to support the target length PLUS the number in tolerance
  public int tolerance;
  ProgressionKeeper progressionKeeper;
  Board board;

  public void CheckAllLevels() {
    progressionKeeper = FindObjectOfType<ProgressionKeeper>();
    board = SingletonMonoBehaviour<Board>.Instance;

    int id = 0;
    foreach (Level level in progressionKeeper.easyLevels) {
      id++;
      ProcessLevel(level, "Easy" + id);
    }
    id = 0;
    foreach (Level level in progressionKeeper.mediumLevels) {
      id++;
      ProcessLevel(level, "Medium" + id);
    }
    id = 0;
    foreach (Level level in progressionKeeper.hardLevels) {
      id++;
      ProcessLevel(level, "Hard" + id);
    }
  }

  void ProcessLevel(Level level, string id) {
    board.LoadLevel(level.ID, level);
    // Example: a 5x5 level with 3 such walls and tolerance 2 gives 25 - 3 - 2 = 20.
    int openCells = (level.levelWidth * level.levelHeight) -
      board.walls.nonDefaultCount - tolerance;
    
    if (openCells == level.targetLength) {
      Debug.LogWarning(string.Format("Level {0} has the exact same open cells as the target length!",
                                     id));
      return;
    }
    if (openCells < level.targetLength) {
      Debug.LogError(string.Format("Level {0} has less open cells than the target length!",
                                   id));
      return;
    }

    Debug.Log(string.Format("Level {0} is OK!", id));
  }
}
