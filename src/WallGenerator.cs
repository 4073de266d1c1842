/*
 * Builds wall lines on the board from a level ID. Characters after the first eight become index
 * values that set the total wall length and each line's start cell, length and step directions.
 * Separate cursors move through those characters so that successive lines differ. Walls from the
 * previous level are destroyed when a new load begins, and premade levels place walls straight
 * from their wall cell list.
 */
using UnityEngine;
using System.Linq;

public class WallGenerator : IGenerator {

		public AnimationCurveData lineLengthDistribution;
		public AnimationCurveData totalWallPieceDistribution;

    public override int GetGeneratorVersion() {
        return 0;
    }

		private void Start() {
        board = Board.Instance;
        Board.OnAboutToLoadLevel += HandleOnAboutToLoadLevel;
        Board.OnLoadLevel += HandleOnLoadLevel;
        Board.OnLoadPremadeLevel += HandleOnLoadPremadeLevel;
		}
		
    private void OnDestroy() {
        Board.OnAboutToLoadLevel -= HandleOnAboutToLoadLevel;
        Board.OnLoadLevel -= HandleOnLoadLevel;
        Board.OnLoadPremadeLevel -= HandleOnLoadPremadeLevel;
    }
    
    private void HandleOnAboutToLoadLevel() {
        // Destroy takes effect at the end of the frame, so the loop still visits every child.
        foreach (Transform child in transform) {
        	Destroy(child.gameObject);
        }
    }

    private void HandleOnLoadPremadeLevel(PremadeBoard level) {
        foreach (Cell cell in level.wallCells) {
            CreateWall(cell, prefab);
        }
    }
    
    private void HandleOnLoadLevel(string levelID, Level lvl) {
        GenerateFromID(levelID);
    }
    
    public override void GenerateFromID(string ID) {
    						
    		// The ID must have at least 8 + idStringLength characters, or Substring throws.
    		string subStr = ID.Substring(8, idStringLength);
        char[] chars = subStr.ToCharArray();

        // The first of these characters picks, through the curve, how many wall cells to aim for.
        int totalLengthToMake = Mathf.RoundToInt(totalWallPieceDistribution.animationCurve.Evaluate(ToIndexFloat(chars[0])));

      	int actualLength = 0;
        int startingPointWrapper = 0;
        int lengthWrapper = 0;
        int directionsWrapper = 0;
        
        int guard = 0;
        // guard caps the loop at 499 passes, since a line whose start cell is taken adds zero
        // walls and actualLength would not grow.
        while (actualLength < totalLengthToMake && ++guard < 500) {
            // Three wrapped characters from the start cursor; only the first two are used, as x
            // and y.
            char[] startingPoint = GetWrappedSubString(chars, startingPointWrapper, 3);
            
            
            int remainingLengthToMake = totalLengthToMake - actualLength;
            int candidateLengthOfSegment = Mathf.RoundToInt(lineLengthDistribution.Evaluate(ToIndexFloat(chars[lengthWrapper])));
            							
            // Example: aiming for 20 with 17 built leaves 3, so a candidate length of 5 is cut to
            // 3.
            int length = Mathf.Min( remainingLengthToMake, candidateLengthOfSegment );
            
            char[] directions = GetWrappedSubString(chars, directionsWrapper, idStringLength);
    						int generatedSegmentLength = MakeAWallLine(startingPoint, length, directions);
            
            // The cursors advance by different strides, 1 for the start and 2 for length and
            // directions, each wrapping at idStringLength.
            startingPointWrapper = (startingPointWrapper + 1) % idStringLength;
            lengthWrapper = (lengthWrapper + 2) % idStringLength;
            directionsWrapper = (directionsWrapper + 2) % idStringLength;
    	      
            actualLength += generatedSegmentLength;
        }
    }
    
    private int MakeAWallLine(char[] startingPoint, int length, char[] directions) {
    		
    		// Indices wrap into the board by modulo; for example, index 23 on a board 20 wide
    		// gives column 3.
    		Cell cell = new Cell( ToIndexInt(startingPoint[0]) % board.width, ToIndexInt(startingPoint[1]) % board.height );
    
    		if (board.IsCellOccupiedByAnything(cell))
    				return 0;
    				
    		int generatedSegmentLength = 0;
    		for (int i = 0; i < length; i++) {
    				// Either bail out early or add
    				if (board.IsCellOccupiedByAnything(cell)) {
    						return generatedSegmentLength;
    				}
    				
    				CreateWall(cell, prefab);
    				generatedSegmentLength++;
    				
    				// Step i uses direction character i, wrapping around the directions array by
    				// its size.
    				Snake.Direction dir = DirectionFromInt( directions[i % directions.CountSize()] );
    				cell = cell.NextInDirection(dir);
    				
    				// Cancel if we've gone off the board
    				if (!board.IsCellOnBoard(cell)) 
    						return generatedSegmentLength;
    		}
    		
    		return generatedSegmentLength;
    }
    
    /// <summary>
    /// Instantiates a wall at the cell's board position, parents it here so the next load's cleanup
    /// destroys it, and registers it with the Board.
    /// </summary>
    private Wall CreateWall(Cell cell, GameObject prefab) {
    		GameObject go = Instantiate(prefab) as GameObject;
    		Wall wall = go.GetComponent<Wall>();
    		wall.cell = cell;
        wall.transform.position = board.CellPositionToBoardPosition(cell);
        wall.transform.parent = transform;
    		board.AddWall(wall);
        return wall;
    }
}
