/*
 * Serializable asset of snake colours; the constructor gives each colour a default value before
 * any are set elsewhere.
 */
using UnityEngine;

[System.Serializable]
public class SnakeColour : ScriptableObject {
  public Color bodyColour;
  public Color headColour;
  public Color deadColour;
  public Color pelletColour;

  public SnakeColour() {
    bodyColour = Color.white;
    headColour = Color.white;
    deadColour = Color.grey;
    pelletColour = Color.black;
  }
}
