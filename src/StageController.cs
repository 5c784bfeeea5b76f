/*
 * Runs a grid puzzle in which the player draws pipe paths, one per color, between that color's two
 * endpoints. RandomPuzzle or ShowPuzzle resets state, builds the tile sprites and sprite-id
 * tables, then draws a float map. In the map 0 is empty, a negative value is an endpoint and a
 * positive value is a piece; the integer part is color index plus one and the tenths digit is the
 * shape. Click, drag and drag-end events from EventsManager edit the map through AddPipe,
 * ClearPath and DeletePipe, which keep each color's ordered cell list in step with it. After each
 * edit the handlers recompute drag targets, fill ratio, finished pairs and moves, and the property
 * setters broadcast those back through EventsManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageController : MonoBehaviour
{
	/// <summary>
	/// Every tile and piece is scaled by gridSize / ACTUALGRIDSIZE so that it spans exactly one
	/// cell.
	/// </summary>
	private const float ACTUALGRIDSIZE = 128;
	/// <summary>
	/// Number of tile variants per theme. It also sizes gridTypeIndexes, which holds two ids per
	/// variant, and the tables filled in GenerateColors.
	/// </summary>
	private const int TILESETS = 5;

	public GameObject boxGrid;
	public GameObject pipeStart;
	public GameObject pipeStartNorth;
	public GameObject pipeStartEast;
	public GameObject pipeStartSouth;
	public GameObject pipeStartWest;
	public GameObject pipeVertical;
	public GameObject pipeHorizontal;
	public GameObject pipeNorthEast;
	public GameObject pipeNorthWest;
	public GameObject pipeSouthEast;
	public GameObject pipeSouthWest;
	public GameObject pipeNorth;
	public GameObject pipeEast;
	public GameObject pipeSouth;
	public GameObject pipeWest;

	private int horizontalSize;
	private int verticalSize;
	private int noOfPipeColors;
	private float maxGridsLength;
	private float gridSize;
	private Vector2[, ] gridsPosition;
	private GameObject[, ] gridObjects;
	/// <summary>
	/// Live puzzle state indexed [x, y], with y = 0 as the top row. For example, -2.1 is the
	/// endpoint of color index 1 opening north, and 3.6 is a south-east bend of color index 2.
	/// </summary>
	private float[, ] gridsPipeMap;
	private GameObject[, ] pipeObjects;
	/// <summary>
	/// Tile variant chosen at random for each cell, 0 to TILESETS-1. It indexes gridTypeIndexes as
	/// variant*2 for the plain sprite and variant*2+1 for the highlighted one.
	/// </summary>
	private int[, ] gridTileType;
	private int[,] pipeColorIndexes;
	private int[,] pipeStartColorIndexes;
	/// <summary>
	/// Sprite ids in pairs, one pair per variant of the current theme: even slots hold the plain
	/// tile and odd slots the highlighted tile shown under a piece or endpoint.
	/// </summary>
	private int[] gridTypeIndexes = new int[2 * TILESETS];
	/// <summary>
	/// For each color, the cells of its drawn path in order. Slot 0 is the endpoint the path was
	/// started from, and the last entry is its current tip, which GetLastWaypoint reads.
	/// </summary>
	private List<Vector2>[] savedPathIndexes;

	/// <summary>
	/// Map value of the last clicked non-empty cell, read after the click has been applied. Drags
	/// extend the color derived from it, and it also drives the move count.
	/// </summary>
	private float lastClickValidPipeType;
	/// <summary>
	/// Map value of the last clicked cell, even when that cell was empty (0). Drags and drag-end
	/// are ignored unless it names the same color as lastClickValidPipeType.
	/// </summary>
	private float lastClickPipeType;

	/// <summary>
	/// Last cell a drag acted on. It stops the backtrack branch from repeatedly cutting the path
	/// while the pointer stays on the same cell.
	/// </summary>
	private Vector2 lastValidDrag;

	/// <summary>
	/// Set once the current drag has cut another color's path. It tells a later backtrack to call
	/// RestorePaths, and drag-end clears it.
	/// </summary>
	private bool crossOthers;

	/// <summary>
	/// Neighbours of the last handled cell that a drag may enter, rebuilt by CalculatePossibleMove.
	/// The list holds at most four entries.
	/// </summary>
	private List<Vector2> validLocations;
	/// <summary>
	/// Per-color copies of a path as it was before the current drag first cut it. tempPipeMaps
	/// holds the matching map values. Both are nulled at drag-end.
	/// </summary>
	private List<Vector2>[] tempPaths;
	private List<float>[] tempPipeMaps;

	private bool allowInteraction = true;

	private int moves;

	/// <summary>
	/// Setter broadcasts every change, including the reset to 0 in ResetPuzzle, so listeners never
	/// need to poll.
	/// </summary>
	public int Moves
	{
		get{
			return moves;
		}
		set{
			moves = value;
			EventsManager.NewMove(moves, noOfPipeColors);
		}
	}

	private float	percentageCompleted;

	/// <summary>
	/// Fraction of cells filled, from 0 to 1, as computed by CalculateFillPercentage. Setting it
	/// broadcasts the new value.
	/// </summary>
	public float PercentComplete
	{
		get{
			return percentageCompleted;
		}
		set{
			percentageCompleted = value;
			EventsManager.FillChange(percentageCompleted);
		}
	}

	private int pipeCompleted;

	/// <summary>
	/// Number of colors whose path currently joins both endpoints, as computed by CheckPipeDone.
	/// Setting it broadcasts the count together with the total.
	/// </summary>
	public int PipeComplete
	{
		get{
			return pipeCompleted;
		}
		set{
			pipeCompleted = value;
			EventsManager.ConnectionChange(pipeCompleted, noOfPipeColors);
		}
	}

	/// <summary>
	/// When false, all three input handlers return without touching the board.
	/// </summary>
	public bool AllowInteraction
	{
		get{
			return allowInteraction;
		}
		set{
			allowInteraction = value;
		}
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a disabled controller receives no grid input.
	/// </summary>
	private void OnEnable()
	{
		EventsManager.onGridClick += OnGridClick;
		EventsManager.onGridDrag += OnGridDrag;
		EventsManager.onGridDragEnd += OnGridDragEnd;
	}

	private void OnDisable()
	{
		EventsManager.onGridClick -= OnGridClick;
		EventsManager.onGridDrag -= OnGridDrag;
		EventsManager.onGridDragEnd -= OnGridDragEnd;
	}

	/// <summary>
	/// Creates one tile object per cell, centred on this transform, and records each cell's local
	/// position for later piece placement. ResetPuzzle must run first because it allocates the
	/// arrays filled here.
	/// </summary>
	private void GenerateGrids(int gridType)
	{
		// Screens whose height/width is 1.6 or more, such as 1920/1080 = 1.78, get the smaller 580
		// board. Approximately lets a ratio of exactly 1.6 count despite float error.
		if ((((float)Screen.height / (float)Screen.width) > 1.6f) || Mathf.Approximately(((float)Screen.height / (float)Screen.width), 1.6f))
		{
			maxGridsLength = 580f;
		}
		else
		{
			maxGridsLength = 680f;
		}
		// Cell size comes from the longer side so the whole board fits within maxGridsLength both
		// ways. For example, 5×8 at 580 gives 580/8 = 72.5 per cell.
		if (verticalSize > horizontalSize)
		{
			gridSize = maxGridsLength / verticalSize;
		} else
		{
			gridSize = maxGridsLength / horizontalSize;
		}
		tk2dSpriteCollectionData sCol = boxGrid.GetComponent<tk2dSprite>().collection;
		// Steps by two: each pass looks up the plain and the highlighted sprite of one variant.
		for (int j = 0; j < 2 * TILESETS; j += 2)
		{
			gridTypeIndexes[j] = sCol.GetSpriteIdByName("grid-" + gridType.ToString() + "-" + ((j / 2) + 1).ToString());
			gridTypeIndexes[j + 1] = sCol.GetSpriteIdByName("grid-" + gridType.ToString() + "-hit-" + ((j / 2) + 1).ToString());
		}
		for (int i = 0; i < horizontalSize; ++i)
		{
			for (int j = 0; j < verticalSize; ++j)
			{
				// Centres the board on the origin, with row 0 at the top. For 5 columns of 72.5, x
				// for i = 0 is -181.25 + 36.25 = -145, and each further column adds 72.5.
				gridsPosition[i, j] = new Vector2(-(gridSize * horizontalSize / 2) + (gridSize / 2) + (i * gridSize), (gridSize * verticalSize / 2) - ((gridSize / 2) + (j * gridSize)));
				GameObject obj = Instantiate(boxGrid) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3(gridsPosition[i, j].x, gridsPosition[i, j].y, 0);
				obj.transform.localScale = new Vector3(gridSize / ACTUALGRIDSIZE, gridSize / ACTUALGRIDSIZE, 1);
				obj.GetComponent<Grid>().gridIndex = new Vector2(i, j);

				// The integer overload of Random.Range excludes the upper bound, so variants are 0
				// to 4.
				gridTileType[i, j] = Random.Range(0, TILESETS); 
				obj.GetComponent<tk2dSprite>().spriteId = gridTypeIndexes[gridTileType[i, j]*2];
				gridObjects[i, j] = obj;
			}
		}
	}

	/// <summary>
	/// Fills the per-color sprite-id tables. Row i holds color index i, whose sprite names end in
	/// i+1. Column order equals the tenths-digit shape code that AssignColor indexes with.
	/// </summary>
	private void GenerateColors()
	{
		tk2dSpriteCollectionData sCol = pipeStart.GetComponent<tk2dSprite>().collection;
		for (int i = 0; i < noOfPipeColors; ++i)
		{
			// Endpoint columns 0 to 4: unconnected, then openings north, east, south and west.
			pipeStartColorIndexes[i, 0] = sCol.GetSpriteIdByName("rail-start-" + (i + 1).ToString());
			pipeStartColorIndexes[i, 1] = sCol.GetSpriteIdByName("rail-start-north-" + (i + 1).ToString());
			pipeStartColorIndexes[i, 2] = sCol.GetSpriteIdByName("rail-start-east-" + (i + 1).ToString());
			pipeStartColorIndexes[i, 3] = sCol.GetSpriteIdByName("rail-start-south-" + (i + 1).ToString());
			pipeStartColorIndexes[i, 4] = sCol.GetSpriteIdByName("rail-start-west-" + (i + 1).ToString());

			// Piece columns 0 to 9: horizontal, north, east, south and west ends, then NE, SE, SW,
			// NW bends, then vertical.
			pipeColorIndexes[i, 0] = sCol.GetSpriteIdByName("rail-horizontal-" + (i + 1).ToString());
			pipeColorIndexes[i, 1] = sCol.GetSpriteIdByName("rail-north-" + (i + 1).ToString());
			pipeColorIndexes[i, 2] = sCol.GetSpriteIdByName("rail-east-" + (i + 1).ToString());
			pipeColorIndexes[i, 3] = sCol.GetSpriteIdByName("rail-south-" + (i + 1).ToString());
			pipeColorIndexes[i, 4] = sCol.GetSpriteIdByName("rail-west-" + (i + 1).ToString());
			pipeColorIndexes[i, 5] = sCol.GetSpriteIdByName("rail-north-east-" + (i + 1).ToString());
			pipeColorIndexes[i, 6] = sCol.GetSpriteIdByName("rail-south-east-" + (i + 1).ToString());
			pipeColorIndexes[i, 7] = sCol.GetSpriteIdByName("rail-south-west-" + (i + 1).ToString());
			pipeColorIndexes[i, 8] = sCol.GetSpriteIdByName("rail-north-west-" + (i + 1).ToString());
			pipeColorIndexes[i, 9] = sCol.GetSpriteIdByName("rail-vertical-" + (i + 1).ToString());
		}
	}

	/// <summary>
	/// Destroys the previous board and allocates fresh arrays sized from horizontalSize,
	/// verticalSize and noOfPipeColors. Callers set those fields before calling. Resetting counters
	/// through the properties also broadcasts the zeroes.
	/// </summary>
	private void ResetPuzzle()
	{
		if (gridsPipeMap != null)
		{
			// Loop bounds come from the old map rather than the new sizes, so every old tile and
			// piece is destroyed even when the board size changes.
			for (int i = 0; i < gridsPipeMap.GetLength(0); ++i)
			{
				for (int j = 0; j < gridsPipeMap.GetLength(1); ++j)
				{
					Destroy(gridObjects[i, j]);
					Destroy(pipeObjects[i, j]);
				}
			}
		}
		gridObjects = new GameObject[horizontalSize, verticalSize];
		gridTileType = new int[horizontalSize, verticalSize];
		gridsPipeMap = new float[horizontalSize, verticalSize];
		gridsPosition = new Vector2[horizontalSize, verticalSize];
		pipeObjects = new GameObject[horizontalSize, verticalSize];
		lastClickValidPipeType = 0f;
		lastClickPipeType = 0f;
		crossOthers = false;
		validLocations = new List<Vector2>(4);
		tempPaths = new List<Vector2>[noOfPipeColors];
		tempPipeMaps = new List<float>[noOfPipeColors];
		Moves = 0;
		PercentComplete = 0f;
		PipeComplete = 0;
		// Ten columns for the ten piece shapes and five for the five endpoint shapes, matching
		// what GenerateColors fills.
		pipeColorIndexes = new int[noOfPipeColors, 2*TILESETS];
		pipeStartColorIndexes = new int[noOfPipeColors, TILESETS];
		savedPathIndexes = new List<Vector2>[noOfPipeColors];
		for (int i = 0; i < noOfPipeColors; ++i)
		{
			savedPathIndexes[i] = new List<Vector2>();
		}
	}

	/// <summary>
	/// Builds a board and asks the MapGenerator component for a generated map. It returns null when
	/// generation yields none; otherwise it draws the map and returns a copy.
	/// </summary>
	public float[,] RandomPuzzle(int horizontal, int vertical, int pairs, int gridTheme)
	{
		horizontalSize = horizontal;
		verticalSize = vertical;
		noOfPipeColors = pairs;
		ResetPuzzle();
		GenerateGrids(gridTheme);
		GenerateColors();
		MapGenerator mg = GetComponent<MapGenerator>();
		mg.pipePairs = noOfPipeColors;
		mg.horizontalSize = horizontalSize;
		mg.verticalSize = verticalSize;
		gridsPipeMap = GetComponent<MapGenerator>().GeneratePuzzle(horizontalSize, verticalSize, noOfPipeColors);
		// The generator gives null when it could not place every pair.
		if (gridsPipeMap == null)
		{
			return null;
		}
		RefreshMap();
		// Returns a copy so that edits by the caller cannot change the live map.
		return gridsPipeMap.Clone() as float[, ];
	}

	/// <summary>
	/// Builds a board for a given map. The passed array itself becomes the live map, so play writes
	/// into it; only the returned value is a separate copy.
	/// </summary>
	public float[,] ShowPuzzle(float[,] newPuzzle, int horizontal, int vertical, int pairs, int gridTheme)
	{
		horizontalSize = horizontal;
		verticalSize = vertical;
		noOfPipeColors = pairs;
		ResetPuzzle();
		GenerateGrids(gridTheme);
		GenerateColors();
		gridsPipeMap = newPuzzle;
		RefreshMap();
		return newPuzzle.Clone() as float[, ];
	}

	/// <summary>
	/// Counts pieces and connected endpoints (direction not 0) over all cells. For example, 10 such
	/// cells on a 5×5 board give 0.4. Unconnected endpoints do not count.
	/// </summary>
	private float CalculateFillPercentage()
	{
		int count = 0;
		foreach (float i in gridsPipeMap)
		{
			if (i > 0f)
			{
				count += 1;
			} else if (i < 0f)
			{
				if (DetermineDirection(i) != 0)
				{
					count += 1;
				}
			}
		}
		return (float)count / (float)(horizontalSize * verticalSize);
	}

	/// <summary>
	/// A color counts as done when its path has at least two cells and ends on an endpoint.
	/// </summary>
	private int CheckPipeDone()
	{
		int doneCount = 0;
		for (int i = 0; i < noOfPipeColors; ++i)
		{
			Vector2 submittedPipeLocation = GetLastWaypoint(i);
			// Count > 1 is tested first, so the (-1,-1) that GetLastWaypoint returns for an empty
			// path is never used as an index.
			if (savedPathIndexes[i].Count > 1 && gridsPipeMap[(int)submittedPipeLocation.x, (int)submittedPipeLocation.y] < 0f)
			{
				doneCount += 1;
			}
		}
		return doneCount;
	}

	/// <summary>
	/// Color index from a map value, ignoring sign and shape: -3.2 and 3.6 both give 2. An empty
	/// cell gives -1 without logging, and -1 is also the result when the value is past the
	/// configured color count.
	/// </summary>
	private int PipeMapToPipeColor(float pipeType)
	{
		int colorIndex = Mathf.Abs((int)pipeType) - 1;
		if (colorIndex >= noOfPipeColors)
		{
			Debug.LogError("No such color index");
			return -1;
		}
		return colorIndex;
	}

	/// <summary>
	/// Reads the tenths digit as the shape code. For -2.1: -2.1 - (-2) gives about -0.1, abs ×10
	/// gives about 1.0, and formatting with "0" rounds away float error such as 0.9999 to 1.
	/// </summary>
	private int DetermineDirection(float pipeType)
	{
		try
		{
			float pipeDec = Mathf.Abs(pipeType - (int)(pipeType))*10;
			return int.Parse(pipeDec.ToString("0"));
		}
		catch (System.FormatException e)
		{
			Debug.LogError("Cannot parse pipeType at: " + e.Message);
			return -1;
		}
	}

	/// <summary>
	/// Returns the tip of the color's path, or (-1,-1) when the path is empty.
	/// </summary>
	private Vector2 GetLastWaypoint(int pipeColor)
	{
		int pipeCount = savedPathIndexes[pipeColor].Count;
		if (pipeCount > 0)
		{
			return savedPathIndexes[pipeColor][pipeCount-1];
		} else
		{
			return new Vector2(-1, -1);
		}
	}

	/// <summary>
	/// Finds the cell in the path of its own color and returns the cell before it. It returns
	/// (-1,-1) when the cell is first in the path or not in it.
	/// </summary>
	private Vector2 GetPreviousWaypoint(Vector2 gridLocation)
	{
		float pipeType = gridsPipeMap[(int)gridLocation.x, (int)gridLocation.y];
		int pipeColor = PipeMapToPipeColor(pipeType);
		List<Vector2> pathList = savedPathIndexes[pipeColor];
		int pipeCount = pathList.Count;
		if (pipeType != 0f && pipeCount > 0)
		{
			for (int i = 0; i < pipeCount; ++i)
			{
				if (pathList[i] == gridLocation)
				{
					if (i > 0)
					{
						return pathList[i-1];
					}
				}
			}
		}
		return new Vector2(-1, -1);
	}

	/// <summary>
	/// Rebuilds validLocations with the in-bounds neighbours that a drag from this cell may enter.
	/// The same five-clause test is repeated for left, right, up and down.
	/// </summary>
	private void CalculatePossibleMove(Vector2 gridLocation)
	{
		validLocations.Clear();
		if (gridLocation.x > 0)
		{
			float leftGridType = gridsPipeMap[(int)(gridLocation.x - 1), (int)(gridLocation.y)];
			float currGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
			// Allowed cases: an empty neighbour from an unconnected endpoint; an empty neighbour
			// from a piece; a neighbour of the same color; another color's piece from a piece,
			// which will be cut; or another color's piece from an unconnected endpoint.
			if ((leftGridType == 0f && currGridType < 0 && DetermineDirection(currGridType) == 0) ||
			    (leftGridType == 0f && currGridType > 0) ||
			    (PipeMapToPipeColor(leftGridType) == PipeMapToPipeColor(currGridType)) ||
			    ((PipeMapToPipeColor(leftGridType) != PipeMapToPipeColor(currGridType)) && (currGridType > 0 && leftGridType > 0)) ||
			    (PipeMapToPipeColor(leftGridType) != PipeMapToPipeColor(currGridType) && currGridType < 0 && leftGridType > 0 && DetermineDirection(currGridType) == 0))
			{
				validLocations.Add(new Vector2(gridLocation.x - 1, gridLocation.y));
			}
		}
		if (gridLocation.x < horizontalSize - 1)
		{
			float rightGridType = gridsPipeMap[(int)(gridLocation.x + 1), (int)(gridLocation.y)];
			float currGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
			if ((rightGridType == 0f && currGridType < 0 && DetermineDirection(currGridType) == 0) ||
			    (rightGridType == 0f && currGridType > 0) ||
			    (PipeMapToPipeColor(rightGridType) == PipeMapToPipeColor(currGridType)) ||
			    ((PipeMapToPipeColor(rightGridType) != PipeMapToPipeColor(currGridType)) && (currGridType > 0 && rightGridType > 0)) ||
			    (PipeMapToPipeColor(rightGridType) != PipeMapToPipeColor(currGridType) && currGridType < 0 && rightGridType > 0 && DetermineDirection(currGridType) == 0))
			{
				validLocations.Add(new Vector2(gridLocation.x + 1, gridLocation.y));
			}
		}
		if (gridLocation.y > 0)
		{
			float topGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y - 1)];
			float currGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
			if ((topGridType == 0f && currGridType < 0 && DetermineDirection(currGridType) == 0) ||
			    (topGridType == 0f && currGridType > 0) ||
			    (PipeMapToPipeColor(topGridType) == PipeMapToPipeColor(currGridType)) ||
			    ((PipeMapToPipeColor(topGridType) != PipeMapToPipeColor(currGridType)) && (currGridType > 0 && topGridType > 0)) ||
			    (PipeMapToPipeColor(topGridType) != PipeMapToPipeColor(currGridType) && currGridType < 0 && topGridType > 0 && DetermineDirection(currGridType) == 0))
			{
				validLocations.Add(new Vector2(gridLocation.x, gridLocation.y - 1));
			}
		}
		if (gridLocation.y < verticalSize -1)
		{
			float bottomGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y + 1)];
			float currGridType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
			if ((bottomGridType == 0f && currGridType < 0 && DetermineDirection(currGridType) == 0) ||
			    (bottomGridType == 0f && currGridType > 0) ||
			    (PipeMapToPipeColor(bottomGridType) == PipeMapToPipeColor(currGridType)) ||
			    ((PipeMapToPipeColor(bottomGridType) != PipeMapToPipeColor(currGridType)) && (currGridType > 0 && bottomGridType > 0)) ||
			    (PipeMapToPipeColor(bottomGridType) != PipeMapToPipeColor(currGridType) && currGridType < 0 && bottomGridType > 0 && DetermineDirection(currGridType) == 0))
			{
				validLocations.Add(new Vector2(gridLocation.x, gridLocation.y + 1));
			}
		}
	}

	/// <summary>
	/// Sets the piece sprite for the value's color and shape, using the endpoint table for negative
	/// values and the piece table for positive ones, then tints the cell's tile with that color.
	/// </summary>
	private void AssignColor(GameObject pipeObj, GameObject gridObj, float pipeType)
	{
		int pipeColor = PipeMapToPipeColor(pipeType);
		if (pipeType < 0)
		{
			pipeObj.GetComponent<tk2dSprite>().spriteId = pipeStartColorIndexes[pipeColor, DetermineDirection(pipeType)];
		}
		else if (pipeType > 0)
		{
			pipeObj.GetComponent<tk2dSprite>().spriteId = pipeColorIndexes[pipeColor, DetermineDirection(pipeType)];
		}
		gridObj.GetComponent<tk2dSprite>().color = GetRealColor(pipeColor);
	}

	/// <summary>
	/// Tint for each color index 0 to 10. Any other index gives white.
	/// </summary>
	private Color GetRealColor(int colorIndex)
	{
		switch(colorIndex)
		{
		case 0:
			return new Color(204f/255, 204f/255, 204f/255);
		case 1:
			return new Color(0f, 149f/255, 1f);
		case 2:
			return new Color(245f/255, 69f/255, 69f/255);
		case 3:
			return new Color(245f/255, 243f/255, 69f/255);
		case 4:
			return new Color(240f/255, 97f/255, 183f/255);
		case 5:
			return new Color(252f/255, 141f/255, 32f/255);
		case 6:
			return new Color(145f/255, 252f/255, 32f/255);
		case 7:
			return new Color(10f/255, 161f/255, 32f/255);
		case 8:
			return new Color(32f/255, 252f/255, 232f/255);
		case 9:
			return new Color(169f/255, 32f/255, 252f/255);
		case 10:
			return new Color(0.475f, 0.329f, 0.05f);
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Writes pipeType into the map and replaces the cell's visuals to match. A positive or
	/// negative value spawns the matching prefab and highlights the tile; 0 restores the plain,
	/// untinted tile.
	/// </summary>
	private void AssignPipe(Vector2 gridLocation, float pipeType)
	{
		gridsPipeMap[(int)gridLocation.x, (int)gridLocation.y] = pipeType;
		if (pipeObjects[(int)gridLocation.x, (int)gridLocation.y] != null)
		{
			Destroy(pipeObjects[(int)gridLocation.x, (int)gridLocation.y]);
		}

		if (pipeType > 0)
		{
			GameObject obj = null;
			switch(DetermineDirection(pipeType))
			{
			case 0:
				obj = Instantiate(pipeHorizontal) as GameObject;
				break;
			case 1:
				obj = Instantiate(pipeNorth) as GameObject;
				break;
			case 2:
				obj = Instantiate(pipeEast) as GameObject;
				break;
			case 3:
				obj = Instantiate(pipeSouth) as GameObject;
				break;
			case 4:
				obj = Instantiate(pipeWest) as GameObject;
				break;
			case 5:
				obj = Instantiate(pipeNorthEast) as GameObject;
				break;
			case 6:
				obj = Instantiate(pipeSouthEast) as GameObject;
				break;
			case 7:
				obj = Instantiate(pipeSouthWest) as GameObject;
				break;
			case 8:
				obj = Instantiate(pipeNorthWest) as GameObject;
				break;
			case 9:
				obj = Instantiate(pipeVertical) as GameObject;
				break;
			default:
				break;
			}
			obj.transform.parent = transform;
			// z of -1 puts the piece in front of its tile, which sits at z 0.
			obj.transform.localPosition = new Vector3(gridsPosition[(int)gridLocation.x, (int)gridLocation.y].x, gridsPosition[(int)gridLocation.x, (int)gridLocation.y].y, -1);
			obj.transform.localScale = new Vector3(gridSize / ACTUALGRIDSIZE, gridSize / ACTUALGRIDSIZE, 1);

			AssignColor(obj, gridObjects[(int)gridLocation.x, (int)gridLocation.y], pipeType);
			pipeObjects[(int)gridLocation.x, (int)gridLocation.y] = obj;
			// Switches the tile to its highlighted variant while something occupies the cell.
			gridObjects[(int)gridLocation.x, (int)gridLocation.y].GetComponent<tk2dSprite>().spriteId = gridTypeIndexes[gridTileType[(int)gridLocation.x, (int)gridLocation.y]*2 + 1];
		}
		else if (pipeType < 0)
		{
			GameObject obj = null;
			switch(DetermineDirection(pipeType))
			{
			case 0:
				obj = Instantiate(pipeStart) as GameObject;
				break;
			case 1:
				obj = Instantiate(pipeStartNorth) as GameObject;
				break;
			case 2:
				obj = Instantiate(pipeStartEast) as GameObject;
				break;
			case 3:
				obj = Instantiate(pipeStartSouth) as GameObject;
				break;
			case 4:
				obj = Instantiate(pipeStartWest) as GameObject;
				break;
			default:
				Debug.LogError("Wrong starting point direction code");
				return;
			}
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3(gridsPosition[(int)gridLocation.x, (int)gridLocation.y].x, gridsPosition[(int)gridLocation.x, (int)gridLocation.y].y, -1);
			obj.transform.localScale = new Vector3(gridSize / ACTUALGRIDSIZE, gridSize / ACTUALGRIDSIZE, 1);

			AssignColor(obj, gridObjects[(int)gridLocation.x, (int)gridLocation.y], pipeType);
			pipeObjects[(int)gridLocation.x, (int)gridLocation.y] = obj;
			gridObjects[(int)gridLocation.x, (int)gridLocation.y].GetComponent<tk2dSprite>().spriteId = gridTypeIndexes[gridTileType[(int)gridLocation.x, (int)gridLocation.y]*2 + 1];
		}
		else if (pipeType == 0)
		{
			// The old object was destroyed above, so the reference is cleared to keep the array
			// from holding a destroyed object.
			pipeObjects[(int)gridLocation.x, (int)gridLocation.y] = null;
			tk2dSprite spr = gridObjects[(int)gridLocation.x, (int)gridLocation.y].GetComponent<tk2dSprite>();
			spr.spriteId = gridTypeIndexes[gridTileType[(int)gridLocation.x, (int)gridLocation.y]*2];
			spr.color = Color.white;
		}
	}

	/// <summary>
	/// Truncates a color's path from cutLocation onward, including that cell. Pieces in the removed
	/// part become empty and endpoints fall back to their unconnected value.
	/// </summary>
	private void ClearPath(int pipeColor, Vector2 cutLocation)
	{
		int cutIndex = -1;
		for (int i = 0; i < savedPathIndexes[pipeColor].Count; ++i)
		{
			if (savedPathIndexes[pipeColor][i].Equals(cutLocation))
			{
				cutIndex = i;
				break;
			}
		}
		if (cutIndex < (savedPathIndexes[pipeColor].Count - 1))
		{
			AudioController.Play("Rail Break");
		}
		if (cutIndex != -1)
		{
			for (int i = cutIndex; i < savedPathIndexes[pipeColor].Count; ++i)
			{
				float pipeType = gridsPipeMap[(int)(savedPathIndexes[pipeColor][i].x), (int)(savedPathIndexes[pipeColor][i].y)];
				if (pipeType > 0)
				{
					AssignPipe(savedPathIndexes[pipeColor][i], 0f);
				}
				else if (pipeType < 0)
				{
					// Casting to int drops the tenths digit, so for example -2.3 becomes -2, an
					// unconnected endpoint.
					AssignPipe(savedPathIndexes[pipeColor][i], (int)(pipeType));
				}
			}
			if (cutIndex < savedPathIndexes[pipeColor].Count)
			{
				savedPathIndexes[pipeColor].RemoveRange(cutIndex, savedPathIndexes[pipeColor].Count - cutIndex);
			}
		}
	}

	/// <summary>
	/// Removes a color's whole path, emptying its pieces and resetting both endpoints. The break
	/// sound plays only when more than the start cell was drawn.
	/// </summary>
	private void ClearPath(int pipeColor)
	{
		if (savedPathIndexes[pipeColor].Count > 1)
		{
			AudioController.Play("Rail Break");
		}
		for (int i = 0; i < savedPathIndexes[pipeColor].Count; ++i)
		{
			float pipeType = gridsPipeMap[(int)(savedPathIndexes[pipeColor][i].x), (int)(savedPathIndexes[pipeColor][i].y)];
			if (pipeType > 0)
			{
				AssignPipe(savedPathIndexes[pipeColor][i], 0f);
			}
			else if (pipeType < 0)
			{
				AssignPipe(savedPathIndexes[pipeColor][i], (int)(pipeType));
			}
		}
		savedPathIndexes[pipeColor].Clear();
	}

	/// <summary>
	/// Extends a path from prevGridLocation, normally its tip, into the adjacent gridLocation. It
	/// rewrites the previous cell's shape so it opens toward the new cell, gives the new cell a
	/// shape opening back, and appends the new cell. A move that matches no case changes nothing.
	/// </summary>
	private void AddPipe(Vector2 gridLocation, Vector2 prevGridLocation)
	{
		float gridPipeType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
		float prevGridPipeType = gridsPipeMap[(int)(prevGridLocation.x), (int)(prevGridLocation.y)];
		int colorIndex = PipeMapToPipeColor(prevGridPipeType);

		if (prevGridLocation.x == -1 && prevGridLocation.y == -1)
		{
			return;
		}
		// Previous cell is an endpoint, so it takes direction 1–4 toward the new cell. The new
		// cell becomes either a dead-end piece or, when it is the same color's other endpoint, an
		// endpoint facing back.
		if (prevGridPipeType < 0)
		{
			if (gridLocation.y == (prevGridLocation.y - 1))
			{
				if (gridPipeType == 0f)
				{
					// Example: endpoint -2 moved north becomes -2.1, and the empty cell above
					// becomes 2.3, a piece opening south.
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.1f));
					AssignPipe(gridLocation, Mathf.Abs((int)(prevGridPipeType)) + 0.3f);
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
				else if (gridPipeType < 0 && PipeMapToPipeColor(prevGridPipeType) == PipeMapToPipeColor(gridPipeType))
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.1f));
					AssignPipe(gridLocation, ((int)(prevGridPipeType) - 0.3f));
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
			} else if (gridLocation.x == (prevGridLocation.x + 1))
			{
				if (gridPipeType == 0f)
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.2f));
					AssignPipe(gridLocation, Mathf.Abs((int)(prevGridPipeType)) + 0.4f);
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
				else if (gridPipeType < 0 && PipeMapToPipeColor(prevGridPipeType) == PipeMapToPipeColor(gridPipeType))
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.2f));
					AssignPipe(gridLocation, ((int)(prevGridPipeType) - 0.4f));
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
			} else if (gridLocation.y == (prevGridLocation.y + 1))
			{
				if (gridPipeType == 0f)
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.3f));
					AssignPipe(gridLocation, Mathf.Abs((int)(prevGridPipeType)) + 0.1f);
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
				else if (gridPipeType < 0 && PipeMapToPipeColor(prevGridPipeType) == PipeMapToPipeColor(gridPipeType))
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.3f));
					AssignPipe(gridLocation, ((int)(prevGridPipeType) - 0.1f));
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
			} else if (gridLocation.x == (prevGridLocation.x - 1))
			{
				if (gridPipeType == 0f)
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.4f));
					AssignPipe(gridLocation, Mathf.Abs((int)(prevGridPipeType)) + 0.2f);
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
				else if (gridPipeType < 0 && PipeMapToPipeColor(prevGridPipeType) == PipeMapToPipeColor(gridPipeType))
				{
					AssignPipe(prevGridLocation, ((int)(prevGridPipeType) - 0.4f));
					AssignPipe(gridLocation, ((int)(prevGridPipeType) - 0.2f));
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
			}
		}
		else if (prevGridPipeType > 0)
		{
			// Previous cell is a piece and the target is empty. The switch keys on the previous
			// shape: a dead end turns into a straight or a bend, while a shape already opening
			// that way is kept.
			if (gridPipeType == 0f)
			{
				if (gridLocation.y == (prevGridLocation.y - 1))
				{
					switch(DetermineDirection(prevGridPipeType))
					{
					case 2:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.5f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 3:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 9:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 4:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.8f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					// Cases such as 5 and 8 already open north. They occur when the tip is a
					// truncated middle cell that kept its two-way shape, so only the new cell is
					// placed.
					case 5:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 8:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.3f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					// Shapes that cannot open toward the new cell leave the map and the path
					// untouched.
					default:
						break;
					}
				}
				else if (gridLocation.x == (prevGridLocation.x + 1)) {
					switch(DetermineDirection(prevGridPipeType))
					{
					case 1:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.5f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 3:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.6f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 0:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 4:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.0f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 5:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 6:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.4f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					default:
						break;
					}
				}
				else if (gridLocation.y == (prevGridLocation.y + 1)) {
					switch(DetermineDirection(prevGridPipeType))
					{
					case 1:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 9:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 2:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.6f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 4:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.7f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 6:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 7:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.1f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					default:
						break;
					}
				}
				else if (gridLocation.x == (prevGridLocation.x - 1)) {
					switch(DetermineDirection(prevGridPipeType))
					{
					case 1:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.8f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 0:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.0f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 2:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.0f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 3:
						AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.7f);
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 7:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					case 8:
						AssignPipe(gridLocation, (int)(prevGridPipeType) + 0.2f);
						savedPathIndexes[colorIndex].Add(gridLocation);
						break;
					default:
						break;
					}
				}
			}
			else if (savedPathIndexes[colorIndex][0] == gridLocation)
			{
				ClearPath(colorIndex);
				savedPathIndexes[colorIndex].Add(gridLocation);
			}
			else if (gridLocation.y == (prevGridLocation.y - 1))
			{
				switch(DetermineDirection(prevGridPipeType))
				{
				case 3:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.3f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 4:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.8f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.3f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 2:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.5f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.3f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				default:
					break;
				}
			}
			else if (gridLocation.x == (prevGridLocation.x + 1)) {
				switch(DetermineDirection(prevGridPipeType))
				{
				case 4:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType));
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.4f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 1:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.5f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.4f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 3:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.6f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.4f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				default:
					break;
				}
			}
			else if (gridLocation.y == (prevGridLocation.y + 1)) {
				switch(DetermineDirection(prevGridPipeType))
				{
				case 1:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.9f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.1f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 2:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.6f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.1f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 4:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.7f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.1f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				default:
					break;
				}
			}
			else if (gridLocation.x == (prevGridLocation.x - 1)) {
				switch(DetermineDirection(prevGridPipeType))
				{
				case 2:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.2f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 1:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.8f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.2f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				case 3:
					AssignPipe(prevGridLocation, (int)(prevGridPipeType) + 0.7f);
					AssignPipe(gridLocation, -Mathf.Abs((int)(prevGridPipeType)) - 0.2f);
					savedPathIndexes[colorIndex].Add(gridLocation);
					break;
				default:
					break;
				}
			}
		}
	}

	/// <summary>
	/// Plays the break sound and shortens the path of the cell's color. An endpoint restarts the
	/// path from itself. Otherwise the path is cut so that it ends at this cell or, with
	/// includeCurrent, ends just before it, freeing the cell for another color.
	/// </summary>
	private void DeletePipe (Vector2 gridLocation, bool includeCurrent = false)
	{
		float pipeType = gridsPipeMap[(int)(gridLocation.x), (int)(gridLocation.y)];
		int colorIndex = PipeMapToPipeColor(pipeType);
		AudioController.Play("Rail Break");
		if (pipeType < 0)
		{
			ClearPath(colorIndex);
			savedPathIndexes[colorIndex].Add(gridLocation);
		}
		else
		{
			if (includeCurrent)
			{
				// Clears from the previous cell onward and then rebuilds up to that cell: an empty
				// previous cell is re-extended from the new tip, and an endpoint is re-appended
				// because ClearPath removed it.
				Vector2 prevLocation = GetPreviousWaypoint(gridLocation);
				ClearPath(colorIndex, prevLocation);
				float prevGridType = gridsPipeMap[(int)(prevLocation.x), (int)(prevLocation.y)];
				if (prevGridType == 0)
				{
					AddPipe(prevLocation, GetLastWaypoint(colorIndex));
				}
				else if (prevGridType < 0)
				{
					savedPathIndexes[colorIndex].Add(prevLocation);
				}
			} else {
				// Clearing from this cell and re-adding it leaves the cell as the tip, re-shaped
				// as a dead end.
				ClearPath(colorIndex, gridLocation);
				AddPipe(gridLocation, GetLastWaypoint(colorIndex));
			}
		}
	}

	/// <summary>
	/// Snapshots a path's cells and their map values before the drag first cuts it, so a later
	/// backtrack can re-lay it.
	/// </summary>
	private void SaveToTempPath(int pipeColor)
	{
		tempPaths[pipeColor] = new List<Vector2>(savedPathIndexes[pipeColor]);
		tempPipeMaps[pipeColor] = new List<float>(savedPathIndexes[pipeColor].Count);
		foreach (Vector2 loc in tempPaths[pipeColor])
		{
			tempPipeMaps[pipeColor].Add(gridsPipeMap[(int)loc.x, (int)loc.y]);
		}
	}

	private void ClearTempPaths()
	{
		for (int i = 0; i < noOfPipeColors; ++i)
		{
			tempPaths[i] = null;
			tempPipeMaps[i] = null;
		}
	}

	/// <summary>
	/// Re-lays each snapshotted path as far as the board allows. ClearPath first frees the path's
	/// own cells, so a non-empty cell met here belongs to another path and stops the rebuild. A
	/// final same-color endpoint reconnects the path.
	/// </summary>
	private void RestorePaths()
	{
		for (int i = 0; i < tempPaths.Length; ++i)
		{
			if (tempPaths[i] != null)
			{
				Vector2 prevLocation = tempPaths[i][0];
				// The start is read before clearing, and the snapshot is a separate list, so
				// clearing the live path does not disturb it.
				ClearPath(i);
				savedPathIndexes[i].Add(tempPaths[i][0]);
				for (int j = 1; j < tempPaths[i].Count; ++j)
				{
					float gridPipeType = gridsPipeMap[(int)tempPaths[i][j].x, (int)(tempPaths[i][j].y)];
					if (gridPipeType < 0 && i == PipeMapToPipeColor(gridPipeType))
					{
						if (tempPaths[i].Count > 1 && j == (tempPaths[i].Count - 1))
						{
							AddPipe(tempPaths[i][j], prevLocation);
						}
					}
					else if (gridPipeType == 0)
					{
						AddPipe(tempPaths[i][j], prevLocation);
					} else
					{
						break;
					}
					prevLocation = tempPaths[i][j];
				}
			}
		}
	}

	/// <summary>
	/// Draws every non-zero cell of the given map, or of the live map when none is given. Through
	/// AssignPipe those values are also written into the live map. Empty cells are skipped because
	/// a fresh board already shows plain tiles.
	/// </summary>
	private void RefreshMap(float[, ] puzzle = null)
	{
		if (puzzle == null)
		{
			puzzle = gridsPipeMap;
		}
		for (int i = 0; i < horizontalSize; ++i)
		{
			for (int j = 0; j < verticalSize; ++j)
			{
				if (puzzle[i, j] != 0f)
				{
					AssignPipe(new Vector2(i, j), puzzle[i, j]);
				}
			}
		}
	}

	/// <summary>
	/// A click on an endpoint restarts that color's path, and a click on a piece truncates the path
	/// to end there. The handler then refreshes drag targets and counters and broadcasts feedback.
	/// Clicks on empty cells only update lastClickPipeType.
	/// </summary>
	void OnGridClick(Vector2 gridLocation)
	{
		if (allowInteraction)
		{
			float pipeType = gridsPipeMap[(int)gridLocation.x, (int)gridLocation.y];
			if (pipeType != 0f)
			{
				int colorIndex = PipeMapToPipeColor(pipeType);
				if (pipeType < 0)
				{
					ClearPath(colorIndex);
					savedPathIndexes[colorIndex].Add(gridLocation);
				}
				else
				{
					ClearPath(colorIndex, gridLocation);
					AddPipe(gridLocation, GetLastWaypoint(colorIndex));
				}
				EventsManager.PipeCreate(gridObjects[(int)gridLocation.x, (int)gridLocation.y].transform.position);
				// Re-read because the click may have rewritten the cell, for example resetting an
				// endpoint to its unconnected value.
				pipeType = gridsPipeMap[(int)gridLocation.x, (int)gridLocation.y];
				CalculatePossibleMove(gridLocation);
				PercentComplete = CalculateFillPercentage();
				PipeComplete = CheckPipeDone();
				// Repeated clicks on the same color count as one move; the count rises only when
				// the touched color differs from the previous one.
				if (PipeMapToPipeColor(pipeType) != PipeMapToPipeColor(lastClickValidPipeType))
				{
					Moves++; 
				}
				EventsManager.PipeTouch(GetRealColor(colorIndex));
				lastClickValidPipeType = pipeType;
			}
			lastClickPipeType = pipeType;
		}
	}

	/// <summary>
	/// Applies a drag step for the color selected by the last click. Re-entering a cell already in
	/// that color's path backtracks to it. Entering a valid neighbour extends the path, cutting
	/// another color's piece if one is in the way.
	/// </summary>
	void OnGridDrag(Vector2 gridLocation)
	{
		if (allowInteraction)
		{
			bool isConnected = false;
			foreach (Vector2 validLoc in validLocations)
			{
				if (validLoc.Equals(gridLocation))
				{
					isConnected = true;
				}
			}
			int clickColorIndex = PipeMapToPipeColor(lastClickValidPipeType);
			float currPipeType = gridsPipeMap[(int)gridLocation.x, (int)gridLocation.y];
			int currColorIndex = PipeMapToPipeColor(currPipeType);
			// Drags count only when the last click landed on the same color as the last non-empty
			// click, so a drag begun on an empty cell does nothing.
			if (clickColorIndex != -1 && PipeMapToPipeColor(lastClickPipeType) == clickColorIndex)
			{
				if (savedPathIndexes[clickColorIndex].Contains(gridLocation) && currColorIndex == clickColorIndex && gridLocation != lastValidDrag)
				{
					DeletePipe(gridLocation);
					EventsManager.PipeCreate(gridObjects[(int)gridLocation.x, (int)gridLocation.y].transform.position);
					// Backtracking may free cells that a crossed path used, so the snapshotted
					// paths are re-laid as far as possible.
					if (crossOthers)
					{
						RestorePaths();
					}
					CalculatePossibleMove(gridLocation);
					PercentComplete = CalculateFillPercentage();
					lastValidDrag = gridLocation;
				}
				else if (isConnected)
				{
					AudioController.Play("Rail Drag");
					EventsManager.PipeCreate(gridObjects[(int)gridLocation.x, (int)gridLocation.y].transform.position);
					if (currPipeType > 0 && currColorIndex != clickColorIndex)
					{
						// The snapshot is taken only at the first cut in a drag, so RestorePaths
						// always sees the path as it was before the drag.
						if (tempPaths[currColorIndex] == null)
						{
							SaveToTempPath(currColorIndex);
						}
						DeletePipe(gridLocation, true);
						AddPipe(gridLocation, GetLastWaypoint(clickColorIndex));
						CalculatePossibleMove(gridLocation);
						PercentComplete = CalculateFillPercentage();
						crossOthers = true;
						lastValidDrag = gridLocation;
					}
					else
					{
						AddPipe(gridLocation, GetLastWaypoint(clickColorIndex));
						CalculatePossibleMove(gridLocation);
						PercentComplete = CalculateFillPercentage();
						lastValidDrag = gridLocation;
					}
				}
			}
		}
	}

	/// <summary>
	/// If the dragged color's path now ends on an endpoint with more than one cell, this broadcasts
	/// the path's cell positions and color and plays the finish sound. It then recounts finished
	/// pairs and discards the drag's snapshots.
	/// </summary>
	void OnGridDragEnd()
	{
		if (allowInteraction)
		{
			int colorIndex = PipeMapToPipeColor(lastClickValidPipeType);
			if (colorIndex >= 0)
			{
				Vector2 submittedPipeLocation = GetLastWaypoint(colorIndex);
				// lastClickPipeType != 0 excludes a release that follows a click on an empty cell.
				// Count > 1 ensures the (-1,-1) tip of an empty path is never indexed.
				if (lastClickPipeType != 0f && savedPathIndexes[colorIndex].Count > 1 && gridsPipeMap[(int)submittedPipeLocation.x, (int)submittedPipeLocation.y] < 0f)
				{
					List<Vector2> pathPositions = new List<Vector2>(savedPathIndexes[colorIndex].Count);
					foreach (Vector2 loc in savedPathIndexes[colorIndex])
					{
						pathPositions.Add(gridsPosition[(int)loc.x, (int)loc.y]);
					}
					EventsManager.PipeConnect(pathPositions, GetRealColor(colorIndex));
					AudioController.Play("Rail Finish");
				}
			}
			PipeComplete = CheckPipeDone();
			ClearTempPaths();
			crossOthers = false;
		}
	}
}
