using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a grid puzzle of pipe pairs. It lays random non-crossing paths whose lengths add up to
/// the cell count, so together they cover every cell, then erases the path interiors so only the
/// two ends of each pair remain.
/// </summary>
public class MapGenerator : MonoBehaviour {

	[HideInInspector]
	public int horizontalSize;
	[HideInInspector]
	public int verticalSize;
	[HideInInspector]
	public int pipePairs;
	/// <summary>
	/// Cell codes: 0 is empty, -(k+1) marks an end of pair k and +(k+1) a cell inside its path.
	/// </summary>
	private float[,] puzzle;
	/// <summary>
	/// Ordered cells of each pair's current path, start first, so that one pair can be erased
	/// exactly when it is retried.
	/// </summary>
	private List<Vector2>[] paths;

	private void InitializeArrays() {
		for (int i = 0; i < pipePairs; i++) {
			paths[i] = new List<Vector2>(horizontalSize * verticalSize / 2);
		}
	}

	public float[,] GeneratePuzzle(int horizontal, int vertical, int pairs) {
		pipePairs = pairs;
		horizontalSize = horizontal;
		verticalSize = vertical;
		
		if (pipePairs <= 0 || horizontalSize <= 0 || verticalSize <= 0) {
			throw new UnityException("Invalid size and/or pairs");
		} else if (pipePairs > (horizontalSize + verticalSize) / 2f) {
			throw new UnityException("Too many pipe pairs");
		}
		
		puzzle = new float[horizontalSize, verticalSize];
		paths = new List<Vector2>[pipePairs];
		InitializeArrays();

		// savedPuzzles[k] is the grid as it was before pair k was laid, so backtracking to pair k
		// restores it without that pair's path.
		float[][,] savedPuzzles = new float[pipePairs][,];
		savedPuzzles[0] = (float[,]) puzzle.Clone();
		// Lengths come sorted longest first, so the longest path is laid on the emptiest grid.
		List<int> movements = new List<int>(DistributeMovement());
		int assignedPairs = 0, bfCounter = 0;
		// Example: 3 pairs on a 5 by 5 grid allow 3*25*3 = 225 placement rounds; backtrack steps
		// do not count toward the limit.
		int bfLimit = pipePairs * horizontalSize * verticalSize * 3;
		int[] backtrackCounters = new int[pipePairs];
		do {
			backtrackCounters[assignedPairs]++;
			// A pair's counter persists across visits. On its third round the previous pair is
			// undone and laid again, since that path may be what blocks this one. Pair 0 is never
			// backtracked past and simply keeps retrying.
			if (assignedPairs > 0 && backtrackCounters[assignedPairs] > 2) {
				backtrackCounters[assignedPairs] = 0;
				// Clearing the list is enough, because the restored snapshot already lacks this
				// pair's cells.
				paths[assignedPairs].Clear();
				--assignedPairs;
				puzzle = (float[,]) savedPuzzles[assignedPairs].Clone();
			} else {
				bool assigned = false;
				for (int i = 0; i < 5; i++) {
					// AssignPair erases its own earlier attempt first, so repeated tries need no
					// cleanup here.
					if (AssignPair(assignedPairs, movements[assignedPairs])) {
						assigned = true;
						break;
					}
				}
				if (assigned) {
					if (assignedPairs < pipePairs - 1) {
						savedPuzzles[assignedPairs + 1] = (float[,]) puzzle.Clone();
					}
					++assignedPairs;
				}
				++bfCounter;
			}
		} while (assignedPairs < pipePairs && bfCounter < bfLimit);

		if (assignedPairs != pipePairs) {
			Debug.LogError("Brute force limit reached. Cannot find puzzle solution");
			return null;
		}

		// Erases the positive path codes, leaving only the negative end markers.
		CleanPuzzle();
		
		// Returns the field itself, not a copy; the next call replaces it with a new array.
		return puzzle;
	}

	public void MassGeneratePuzzles(int puzzleCount, int horizontal, int vertical, int minPairs, int maxPairs) {
		string textForWrite = string.Empty;
		for (int k = 0; k < puzzleCount; k++) {
			float[,] generatedPuzzle = null;
			// Random.Range with int arguments excludes its upper bound, hence the +1 to include
			// maxPairs.
			int pairs = Random.Range(minPairs, maxPairs + 1);
			// Each output line is pairs, width, height, then every cell value with x in the outer
			// loop, all comma separated.
			textForWrite += pairs + "," + horizontal + "," + vertical + ",";
			// A null result only means the attempt limit ran out, so generation repeats with the
			// same arguments while the header stays written once.
			do {
				try {
					generatedPuzzle = GeneratePuzzle(horizontal, vertical, pairs);
				} catch (UnityException e) {
					Debug.LogError(e.Message);
					// An invalid size or pair count would fail on every retry, so the whole run
					// stops and nothing is saved.
					return;
				}
				if (generatedPuzzle != null) {
					for (int i = 0; i < horizontalSize; i++) {
						for (int j = 0; j < verticalSize; j++) {
							textForWrite += generatedPuzzle[i,j].ToString() + ",";
						}
					}
					textForWrite = textForWrite.TrimEnd(',');
				}
			} while (generatedPuzzle == null);
			if (k < puzzleCount - 1)
				textForWrite += "\n";
		}
		if (SaveGeneratedPuzzles(textForWrite, "generatedPuzzles.txt"))
			Debug.Log(puzzleCount + " puzzles successfully generated and saved as: generatedPuzzles.txt");
	}

	/// <summary>
	/// Splits the cell count into one path length per pair. It does this by drawing pairs-1 random
	/// cut points and taking the gaps between them, returned longest first.
	/// </summary>
	private List<int> DistributeMovement() {
		List<int> movementLimits = new List<int>(pipePairs);
		int totalGrids = horizontalSize * verticalSize;
		int movementSum = 0, failedDraws = 0;
		
		// The cut points below need 3 cells at each end and 4 between them.
		if (totalGrids < pipePairs * 4 - 2) {
			throw new UnityException("Grid size must be larger to be partitioned");
		}
		
		for (int i = 0; i < pipePairs - 1; i++) {
			// Cuts fall in 3..totalGrids-3, so the first and last lengths are at least 3.
			int randomNum = Random.Range(3, totalGrids - 2);
			// A draw within 3 of any existing cut is rejected, keeping cuts at least 4 apart.
			if (movementLimits.Contains(randomNum) || 
				movementLimits.Contains(randomNum+1) ||
				movementLimits.Contains(randomNum+2) ||
				movementLimits.Contains(randomNum+3) ||
				movementLimits.Contains(randomNum-1) ||
				movementLimits.Contains(randomNum-2) ||
				movementLimits.Contains(randomNum-3)) {
				--i;
				// Many failed draws in a row mean the cuts so far may leave no room for the next
				// one, so the cut list starts again.
				if (++failedDraws > totalGrids) {
					movementLimits.Clear();
					failedDraws = 0;
					i = -1;
				}
			} else {
				movementLimits.Add(randomNum);
				failedDraws = 0;
			}
		}
		movementLimits.Sort();
		
		for (int i = 0; i < pipePairs; i++) {
			if (i == pipePairs - 1) {
				// The last length takes everything after the final cut, so the lengths always sum
				// to totalGrids.
				movementLimits.Add(totalGrids - movementSum);
			} else {
				// movementSum equals the previous cut, so each length is this cut minus the
				// previous one. Example: 25 cells with cuts 7 and 15 give 7, 8 and 25-15 = 10,
				// sorted to 10, 8, 7. With one pair there are no cuts, so its length is the whole
				// grid.
				int distance = totalGrids - movementLimits[i];
				movementLimits[i] = totalGrids - (movementSum + distance);
				movementSum += movementLimits[i];
			}
		}
		
		movementLimits.Sort();
		movementLimits.Reverse();
		
		return movementLimits;
	}

	/// <summary>
	/// Lays one random path of exactly movementLimit cells for the pair into puzzle. On false, the
	/// pair's cells are left empty and its list is cleared.
	/// </summary>
	private bool AssignPair(int pairIndex, int movementLimit) {
		if (pairIndex < 0 || pairIndex >= pipePairs) {
			Debug.LogError("Pair index must be larger than 0 and smaller than pipePairs");
			return false;
		}

		// Removes any earlier attempt of this pair, ends included.
		CleanPuzzle(true, paths[pairIndex]);
		paths[pairIndex].Clear();
		
		Vector2 nextAvailableGrid;
		List<Vector2> listOfSides = FindSides();
		var edgesDictionary = FindEdges(listOfSides);

		// About 80% of starts use a side cell with at least one closed corner; the rest prefer a
		// side cell with none.
		if (Random.value > .2f) {
			if (edgesDictionary.Count <= 0) {
				return false;
			}
			
			List<int> distinctEdgeValues = new List<int>(4);
			int edgesSum = 0;
			foreach (var entry in edgesDictionary) {
				if (!distinctEdgeValues.Contains(entry.Value)) {
					distinctEdgeValues.Add(entry.Value);
					edgesSum += entry.Value;
				}			
			}

			// Each distinct corner count is picked with weight equal to its value, however many
			// cells share it. Example: counts {1, 2} sum to 3, so a draw of 0 picks 1 and a draw
			// of 1 or 2 picks 2; a cell is then chosen uniformly among those with that count.
			int randomNum = Random.Range(0, edgesSum);
			int currentEdgesSum = 0, chosenEdges = 0;
			for (int i = 0; i < distinctEdgeValues.Count; i++) {
				currentEdgesSum += distinctEdgeValues[i];
				if (randomNum < currentEdgesSum) {
					chosenEdges = distinctEdgeValues[i];
					break;
				}
			}

			List<Vector2> grids = FilterDictionary(edgesDictionary, chosenEdges);
			randomNum = Random.Range(0, grids.Count);
			nextAvailableGrid = grids[randomNum];
		} else {
			if (listOfSides.Count <= 0) {
				return false;
			}
			
			List<Vector2> sidesWithoutEdges = new List<Vector2>(listOfSides);
			foreach (Vector2 edge in edgesDictionary.Keys) {
				sidesWithoutEdges.Remove(edge);
			}
			// Where every free side is a corner, the start stays among all the sides.
			if (sidesWithoutEdges.Count > 0) listOfSides = sidesWithoutEdges;
			nextAvailableGrid = listOfSides[Random.Range(0, listOfSides.Count)];
		}
		
		paths[pairIndex].Add(nextAvailableGrid);
		// The start gets a negative code so the final CleanPuzzle keeps it.
		puzzle[(int) nextAvailableGrid.x, (int) nextAvailableGrid.y] = -(pairIndex + 1);

		int lastTurnStep = 0, lastValue = 0;
		// The start is step 1, so the finished path holds movementLimit cells.
		for (int i = 2; i <= movementLimit; i++) {
			List<int> possibleMove = CalculatePossibleMove(nextAvailableGrid);

			// A dead end before the full length aborts the attempt, and the caller retries.
			if (possibleMove.Count <= 0) {
				CleanPuzzle(true, paths[pairIndex]);
				paths[pairIndex].Clear();
				return false;
			}

			if (i == 2) {
				// The current cell is already marked, so every empty orthogonal neighbour counts
				// as a side and candidates is never empty.
				List<int> candidates = new List<int>(possibleMove.Count);
				listOfSides = FindSides(); 
				foreach (int move in possibleMove) {
					if (listOfSides.Contains(AdjacentGrid(move,nextAvailableGrid))) {
						candidates.Add(move);
					}
				}
				lastValue = candidates[Random.Range(0, candidates.Count)];
				nextAvailableGrid = AdjacentGrid(lastValue, nextAvailableGrid);
			} else {
				// The chance of picking a fresh direction grows with the straight run. Example:
				// limit 10 and 4 steps since the last pick give (4/2)/10 = 0.2. The fresh pick may
				// repeat the same direction.
				if (Random.value < ((i - lastTurnStep) / 2f) / movementLimit) {
					lastTurnStep = i;
					lastValue = possibleMove[Random.Range(0, possibleMove.Count)];
					nextAvailableGrid = AdjacentGrid(lastValue, nextAvailableGrid);
				} else {
					if (possibleMove.Contains(lastValue)) {
						nextAvailableGrid = AdjacentGrid(lastValue, nextAvailableGrid);
					} else {
						List<int> candidates = new List<int>(possibleMove.Count);
						listOfSides = FindSides();
						foreach (int move in possibleMove) {
							if (listOfSides.Contains(AdjacentGrid(move,nextAvailableGrid))) {
								candidates.Add(move);
							}
						}
						lastValue = candidates[Random.Range(0, candidates.Count)];
						nextAvailableGrid = AdjacentGrid(lastValue, nextAvailableGrid);
					}
				}
			}
			paths[pairIndex].Add(nextAvailableGrid);
			
			// Only the final cell gets the negative end code; inner cells stay positive so they
			// are erased later.
			if (i != movementLimit)
				puzzle[(int) nextAvailableGrid.x, (int) nextAvailableGrid.y] = (pairIndex + 1);
			else
				puzzle[(int) nextAvailableGrid.x, (int) nextAvailableGrid.y] = -(pairIndex + 1);

			// Orthogonally touching ends (distance 1) drop the attempt. Diagonal neighbours are
			// about 1.41 apart and pass.
			if (i == movementLimit && Vector2.Distance(paths[pairIndex][0], paths[pairIndex][movementLimit - 1]) <= 1f) {
				CleanPuzzle(true, paths[pairIndex]);
				paths[pairIndex].Clear();
				return false;
			}
		}
		
		return true;
	}

	private List<Vector2> FilterDictionary(Dictionary<Vector2, int> dictionary, int byValue) {
		List<Vector2> resultList = new List<Vector2>(dictionary.Count);
		foreach (var entry in dictionary) {
			if (entry.Value == byValue) {
				resultList.Add(entry.Key);
			}
		}
		return resultList;
	}

	/// <summary>
	/// With no path the whole grid is swept; with a path only its cells. Inner codes are always
	/// cleared, while end codes are cleared only when includeStart is true.
	/// </summary>
	private void CleanPuzzle(bool includeStart = false, List<Vector2> path = null) {
		if (path == null) {
			for (int i = 0; i < horizontalSize; i++) {
				for (int j = 0; j < verticalSize; j++) {
					if (puzzle[i, j] > 0 || (includeStart && puzzle[i, j] < 0)) {
						puzzle[i, j] = 0;	
					}
				}
			}
		} else {
			foreach (Vector2 coord in path) {
				if (puzzle[(int)coord.x, (int)coord.y] > 0 || (includeStart && puzzle[(int)coord.x, (int)coord.y] < 0)) {
					puzzle[(int)coord.x, (int)coord.y] = 0;	
				}
			}
		}
	}

	private List<Vector2> FindEmptyGrids() {
		List<Vector2> listOfEmptyGrids = new List<Vector2>(horizontalSize * verticalSize);
		for (int i = 0; i < horizontalSize; i++) {
			for (int j = 0; j < verticalSize; j++) {
				if (puzzle [i, j] == 0) {
					listOfEmptyGrids.Add (new Vector2 (i, j));
				}
			}
		}
		return listOfEmptyGrids;
	}

	/// <summary>
	/// A side is an empty cell on the border, or one touching any filled cell among its eight
	/// neighbours. Returns null when no cell is empty.
	/// </summary>
	private List<Vector2> FindSides(List<Vector2> listOfEmptyGrids = null) {
		if (listOfEmptyGrids == null) {
			listOfEmptyGrids = FindEmptyGrids();
		}
		
		if (listOfEmptyGrids.Count <= 0) {
			return null;
		}
		
		List<Vector2> listOfSides = new List<Vector2>(listOfEmptyGrids.Count);
		foreach (Vector2 emptyGrid in listOfEmptyGrids) {
			if (emptyGrid.x == 0 || emptyGrid.y == 0 || emptyGrid.x == horizontalSize - 1 || emptyGrid.y == verticalSize - 1) {
				listOfSides.Add(emptyGrid);
			} else {
				for (int i = 1; i <=8; i++) {
					Vector2 adjacentGrid = AdjacentGrid(i, emptyGrid);
					if (puzzle[(int) adjacentGrid.x, (int) adjacentGrid.y] != 0 && adjacentGrid != emptyGrid) {
						listOfSides.Add(emptyGrid);
						break;
					}
				}
			}
		}
		
		return listOfSides;
	}
	
	/// <summary>
	/// Scores each side cell by how many of its four corners are closed, keeping only cells scoring
	/// 1 to 4.
	/// </summary>
	private Dictionary<Vector2, int> FindEdges(List<Vector2> listOfSides = null) {
		if (listOfSides == null) {
			listOfSides = FindSides();
		}
		
		if (listOfSides.Count <= 0) {
			return null;
		}
		
		Dictionary<Vector2,int> listOfEdges = new Dictionary<Vector2, int>(listOfSides.Count);
		foreach (Vector2 side in listOfSides) {
			int edgeCounter = 0;
			for (int i = 5; i <= 8; i++) {
				Vector2 diagonalGrid = AdjacentGrid(i, side);
				// Off-grid counts as filled, detected by AdjacentGrid returning the cell itself. A
				// corner is closed when the diagonal and both flanking orthogonal cells are
				// filled. Example: on an empty grid, (0,0) scores 1, from its (x-1, y-1) corner.
				if (diagonalGrid == side || puzzle[(int) diagonalGrid.x, (int) diagonalGrid.y] != 0) {
					int j = i - 4; 
					// Diagonal 5 is flanked by 1 and 2, 6 by 2 and 3, 7 by 3 and 4, and 8 by 4 and
					// 1, by wrapping 5 back to 1.
					int k = i - 3; if (k == 5) k = 1;
					Vector2 firstFlankingGrid = AdjacentGrid(j, side);
					Vector2 secondFlankingGrid = AdjacentGrid(k, side);
					if (firstFlankingGrid == side || puzzle[(int) firstFlankingGrid.x, (int) firstFlankingGrid.y] != 0) {
						if (secondFlankingGrid == side || puzzle[(int) secondFlankingGrid.x, (int) secondFlankingGrid.y] != 0) {
							edgeCounter += 1;
						}
					}
				}
			}
			if (edgeCounter > 0) {
				listOfEdges.Add(side, edgeCounter);
			}
		}
		
		return listOfEdges;
	}
	
	/// <summary>
	/// Returns the direction codes, in order 4, 2, 1, 3, of in-grid orthogonal neighbours that are
	/// empty or listed in includedGrids.
	/// </summary>
	private List<int> CalculatePossibleMove(Vector2 currentGrid, List<Vector2> includedGrids = null) {
		List<int> possibleMove = new List<int>(4);
		
		if (currentGrid.x > 0) {
			Vector2 arrayCoordinates = new Vector2(currentGrid.x - 1, currentGrid.y);
			if (puzzle [(int) arrayCoordinates.x, (int) arrayCoordinates.y] == 0 || 
				(includedGrids != null && includedGrids.Contains(arrayCoordinates))) {
				possibleMove.Add(4);
			}
		}
		if (currentGrid.x < puzzle.GetLength(0) - 1) {
			Vector2 arrayCoordinates = new Vector2(currentGrid.x + 1, currentGrid.y);
			if (puzzle[(int) arrayCoordinates.x, (int) arrayCoordinates.y] == 0 ||
				(includedGrids != null && includedGrids.Contains(arrayCoordinates))) {
				possibleMove.Add(2);
			}
		}
		if (currentGrid.y > 0) {
			Vector2 arrayCoordinates = new Vector2(currentGrid.x, currentGrid.y - 1);
			if (puzzle[(int) arrayCoordinates.x, (int) arrayCoordinates.y] == 0 ||
				(includedGrids != null && includedGrids.Contains(arrayCoordinates))) {
				possibleMove.Add(1);
			}
		}
		if (currentGrid.y < puzzle.GetLength(1) - 1) {
			Vector2 arrayCoordinates = new Vector2(currentGrid.x, currentGrid.y + 1);
			if (puzzle[(int) arrayCoordinates.x, (int) arrayCoordinates.y] == 0 ||
				(includedGrids != null && includedGrids.Contains(arrayCoordinates))) {
				possibleMove.Add(3);
			}
		}
		
		return possibleMove;
	}

	/// <summary>
	/// Code 1 is y-1, 2 is x+1, 3 is y+1 and 4 is x-1; codes 5 to 8 are (x+1,y-1), (x+1,y+1),
	/// (x-1,y+1) and (x-1,y-1). An off-grid target returns currentGrid unchanged.
	/// </summary>
	private Vector2 AdjacentGrid(int direction, Vector2 currentGrid) {
		switch (direction) {
			case 1: if (currentGrid.y - 1 < 0) return currentGrid; 
				return new Vector2(currentGrid.x, currentGrid.y - 1);
			case 2: if (currentGrid.x + 1 >= horizontalSize) return currentGrid;
				return new Vector2(currentGrid.x + 1, currentGrid.y);
			case 3: if (currentGrid.y + 1 >= verticalSize) return currentGrid;
				return new Vector2(currentGrid.x, currentGrid.y + 1);
			case 4: if (currentGrid.x - 1 < 0) return currentGrid; 
				return new Vector2(currentGrid.x - 1, currentGrid.y);
			case 5: if (currentGrid.x + 1 >= horizontalSize || currentGrid.y - 1 < 0) return currentGrid;
				return new Vector2(currentGrid.x + 1, currentGrid.y - 1);
			case 6: if (currentGrid.x + 1 >= horizontalSize || currentGrid.y + 1 >= verticalSize) return currentGrid;
				return new Vector2(currentGrid.x + 1, currentGrid.y + 1);
			case 7: if (currentGrid.x - 1 < 0 || currentGrid.y + 1 >= verticalSize) return currentGrid;
				return new Vector2(currentGrid.x - 1, currentGrid.y + 1);
			case 8: if (currentGrid.x - 1 < 0 || currentGrid.y - 1 < 0) return currentGrid;
				return new Vector2 (currentGrid.x - 1, currentGrid.y - 1);
			default: Debug.LogError("No such direction code"); return new Vector2(-1, -1);
		}
	}

	private bool SaveGeneratedPuzzles(string textToWrite, string filename) {
		try {
			// The path is relative to the working directory, and StreamWriter replaces any
			// existing file.
			System.IO.TextWriter tw = new System.IO.StreamWriter("Assets/Resources/" + filename);
			tw.Flush();
			tw.Write(textToWrite);
			tw.Close();
			return true;
		}
		catch (System.IO.IOException e) {
			Debug.LogError(e.Message);
			return false;
		}
	}
}
