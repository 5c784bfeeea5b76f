using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapGeneratorTests
{
	[Fact]
	public void GeneratesBoardWithEachPairsTwoEndpointsOnly()
	{
		TestHost.Boot();
		MapGenerator generator = new GameObject("Stage").AddComponent<MapGenerator>();
		float[,] board = generator.GeneratePuzzle(7, 6, 4);
		Assert.Equal(7, board.GetLength(0));
		Assert.Equal(6, board.GetLength(1));
		Dictionary<float, int> counts = new Dictionary<float, int>();
		foreach (float cell in board)
			if (cell != 0) counts[cell] = counts.GetValueOrDefault(cell) + 1;
		Assert.Equal(new[] { -1f, -2f, -3f, -4f }, new SortedSet<float>(counts.Keys, Comparer<float>.Create((a, b) => b.CompareTo(a))));
		Assert.All(counts.Values, n => Assert.Equal(2, n));
	}

	[Fact]
	public void RefusesTooManyPairs()
	{
		TestHost.Boot();
		MapGenerator generator = new GameObject("Stage").AddComponent<MapGenerator>();
		UnityException e = Assert.Throws<UnityException>(() => generator.GeneratePuzzle(5, 5, 6));
		Assert.Equal("Too many pipe pairs", e.Message);
	}

	[Fact]
	public void ABoardThatCannotBeMadeComesBackNullToTheStage()
	{
		TestHost.Boot("Game");
		// On 2 x 2 the one pair's ends always touch, so every walk is rejected.
		Assert.Null(Program.Components<StageController>().First().RandomPuzzle(2, 2, 1, 1));
	}
}
