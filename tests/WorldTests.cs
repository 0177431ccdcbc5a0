/*
 * Checks the tile grid laid around the player, the objects that survive scene loads, the sign
 * facing and the menu camera's flight. Tiles are counted in 1000-unit cells by the positions of
 * their signs' roots.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : Play {
	// How many tiles stand in the cell, counted by their signs.
	static int Tiles(Func<int, int, bool> cell) {
		// Rounding x / 1000 and z / 1000 puts each sign in its cell, so 500 and 1499 both fall in
		// cell 1.
		return All<LookToCamera>().Select(s => s.transform.root.position).Count(p => cell((int)Math.Round(p.x / 1000), (int)Math.Round(p.z / 1000)));
	}

	[Fact]
	public void TilesAreLaidAroundThePlayerAndFollowIt() {
		Type("frames 1");
		Assert.Equal(169, Tiles((x, y) => true));
		// 169 distinct cells within six of the origin form a full 13 by 13 square, one tile per
		// cell.
		Assert.Equal(169, All<LookToCamera>().Select(s => s.transform.root.position).Select(p => (Math.Round(p.x / 1000), Math.Round(p.z / 1000))).Distinct().Count(c => Math.Abs(c.Item1) <= 6 && Math.Abs(c.Item2) <= 6));
		Type("load Levels");
		All<Level_Generator>()[0].h_level = 50;
		Type("frames 200");
		// After the level load, two grids of 169 exist, and 169 of the tiles sit at the
		// generator's height of 50.
		Assert.Equal(338, Tiles((x, y) => true));
		// A full row of 13 in row 7, one cell past the start square, shows tiles were carried
		// ahead as the camera flew.
		Assert.Equal(13, Tiles((x, y) => y == 7));
		Assert.Equal(13, Tiles((x, y) => y == -6));
		Assert.Equal(169, All<LookToCamera>().Count(s => s.transform.root.position.y == 50));
		Type("load Settings");
		All<Level_Generator>()[0].h_level = 20;
		Type("frames 1");
		Assert.Equal(338, Tiles((x, y) => true));
		Assert.Equal(0, Tiles((x, y) => y == 7));
		// Row 7 empty and 26 tiles in row −6 mean both grids are back on the −6 to 6 square.
		Assert.Equal(26, Tiles((x, y) => y == -6));
		Assert.Equal(169, All<LookToCamera>().Count(s => s.transform.root.position.y == 20));
	}

	[Fact]
	public void ATileOutOnBothAxesGoesToTheOppositeCorner() {
		Type("frames 1", "load Levels");
		Camera.main.transform.Rotate(Vector3.up, 45);
		Type("frames 200");
		// Flying diagonally moves the corner tile to (7, 7) and leaves one at (−6, −6).
		Assert.Equal(1, Tiles((x, y) => x == 7 && y == 7));
		Assert.Equal(1, Tiles((x, y) => x == -6 && y == -6));
		Assert.Equal(13, Tiles((x, y) => x == 7));
	}

	[Fact]
	public void OneCopyOfEachKeptObjectStaysAndTheCacheHandsOnItsParts() {
		Type("frames 1");
		var parts = All<cash_parts>().Single();
		var application = MApplication.instance;
		var ads = AdsManager.Instance;
		Type("load Levels");
		Assert.Same(parts, All<cash_parts>().Single());
		// The generator's stocks must be the same list object the cache holds, not a copy.
		Assert.Same(parts.parts, All<Level_Generator>().Single().stocks);
		Assert.Same(application, All<MApplication>().Single());
		Assert.Same(ads, All<AdsManager>().Single());
	}

	[Fact]
	public void VisibleSignsFaceTheCameraOfEachLevel() {
		Type("frames 2");
		Facing(Camera.main.transform);
		Type("load Levels", "frames 2");
		Facing(Camera.main.transform);
	}

	static void Facing(Transform camera) {
		var visible = All<LookToCamera>().Select(s => s.transform).Where(s => Angle(s.position - camera.position, camera.forward) < 90).ToArray();
		// Without this, an empty selection would pass the facing check with nothing tested.
		Assert.NotEmpty(visible);
		Assert.All(visible, s => Assert.True(Angle(s.forward, camera.forward) < 0.1f));
	}

	[Fact]
	public void TheMenuCameraFlies300UnitsASecond() {
		Type("frames 1", "load Levels");
		var camera = Camera.main.transform;
		var start = camera.position;
		Type("frames 50");
		// 50 frames must cover 300 units, along the camera's own forward.
		Assert.InRange((camera.position - start).magnitude, 299.5, 300.5);
		Assert.True(Angle(camera.position - start, camera.forward) < 0.1f);
	}
}
