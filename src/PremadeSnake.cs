using UnityEngine;

[System.Serializable]
public class PremadeSnake : ScriptableObject {

  // The snake's cells are automatically assumed to be chained together so that the xth element has adjacency with the x+1th element.
  [SerializeField]
  public Vector2[] cellsOfSnake;
}
