/*
 * Shows a row marker and a column marker crossing at each cell added to a path while input is
 * held, and fades them toward minAlpha each frame. Both markers are hidden when the path is
 * finished. Children named "Row" and "Column" with renderers are required.
 */
using UnityEngine;

public class TouchMarker : MonoBehaviour {
	
	GameObject rowMarker;
	GameObject colMarker;
	
	public float minAlpha = 0;
	public float maxAlpha = 1;
	public float deltaPerSecond = 0.1f;
	
	void Start () {
		rowMarker = gameObject.GetChildWithName("Row");
		colMarker = gameObject.GetChildWithName("Column");
		
		if (rowMarker == null || colMarker == null) {
			Debug.LogError("TouchMarker needs to have two children with names 'Row' and 'Column' with renderers and materials to set colours on!");
		}
		
		SnakeLineDrawer.OnAddedCellToPath += HandleOnAddedCellToPath;
		SnakeLineDrawer.OnFinishedDrawingPath += HandleOnFinishedDrawingPath;
		
		rowMarker.SetActive(false);
		colMarker.SetActive(false);
	}
	
	void OnDestroy () {
		SnakeLineDrawer.OnAddedCellToPath -= HandleOnAddedCellToPath;
		SnakeLineDrawer.OnFinishedDrawingPath -= HandleOnFinishedDrawingPath;
	}
	
	void HandleOnFinishedDrawingPath (Cell cell) {
		rowMarker.SetActive(false);
		colMarker.SetActive(false);
	}
	
	void HandleOnAddedCellToPath (Cell cell)
	{
		if (InputController.GetInput) {
			rowMarker.SetActive (true);
			colMarker.SetActive (true);
			
			// The row marker moves only in y and the column marker only in x, so they cross at the
			// cell's board position. Alpha is reset to maxAlpha for each new cell.
			Vector3 pos = SingletonMonoBehaviour<Board>.Instance.CellPositionToBoardPosition (cell);
			rowMarker.sety (pos.y);
			rowMarker.renderer.material.SetAlpha (maxAlpha);
			
			colMarker.setx (pos.x);
			colMarker.renderer.material.SetAlpha (maxAlpha);
		}
	}
	
	void Update () {
		if (rowMarker.activeSelf) {
			// The fade is linear and clamped at minAlpha. With deltaPerSecond 0.1, alpha falls
			// from 1 to 0 over ten seconds.
			rowMarker.renderer.material.SetAlpha(Mathf.Max(minAlpha, rowMarker.renderer.material.color.a - deltaPerSecond * Time.deltaTime));
			colMarker.renderer.material.SetAlpha(Mathf.Max(minAlpha, rowMarker.renderer.material.color.a - deltaPerSecond * Time.deltaTime));
		}
	}
}
