using UnityEngine;

/// <summary>
/// Places itself on a random empty cell at start; pathToSnake and stepsToRecheckPath are not used
/// by the code here.
/// </summary>
public class HeadHunter : MonoBehaviour 
{
	protected Cell cell;
	protected Cell[] pathToSnake;

	protected int stepsToRecheckPath = 0;

	// Use this for initialization
	void Start () 
	{
		cell = SingletonMonoBehaviour<Board>.Instance.GetRandomEmptyCell();
		this.transform.position = SingletonMonoBehaviour<Board>.Instance.CellPositionToBoardPosition(cell);
	}

	// Update is called once per frame
	void Update () 
	{

	}
}
