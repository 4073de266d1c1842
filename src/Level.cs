/*
 * Asset holding a level's ID, board size, target length (-1 leaves LengthKeeper to derive one) and
 * speed settings. Load clears the Board's current level before loading this one.
 */
using UnityEngine;

public class Level : ScriptableObject {
    
    public string ID = "not set yet";
    public int targetLength = -1;
    public int levelWidth = 20;
    public int levelHeight = 20;
    public float normalSpeed = 0.5f;
    public float boostFactor = 2;
    public float boostTime = 5;
    
    public void Load() {
        Board.Instance.UnloadLevel();
        Board.Instance.LoadLevel(ID, this);
    }
}
