/*
 * Plays short runs on one-row map tables written by UseMap, stepping frames through scene.Run and
 * WaitFor. It checks the hero's moves, deaths under rocks and holes, gem pickup and the result the
 * user keeps. The last two tests build an object pool and a MeshTest object directly, outside a
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests : GameTest {
	[Fact]
	public void PlayStartsARunInWhichTheHeroLandsWalksAndJumpsFromTheGround() {
		UseMap(0, 100, 0);
		Play();
		Assert.False(scene.resultMenu.gameObject.activeSelf);
		Assert.Equal(Map.GRID_SCALE, HeroPos.y, 3);
		Assert.Equal("stayClip", HeroClip);
		scene.Run("right 20");
		// The expected x is 0.5 + 20 × 0.02 × 7 = 3.3, to one decimal place. After left 10 it
		// drops by 1.4 to 1.9, which the next check writes as 0.5 + 10 × 0.02 × 7.
		Assert.Equal(0.5f + 20 * 0.02f * 7, HeroPos.x, 1);
		Assert.Equal("moveClip", HeroClip);
		scene.Run("left 10");
		Assert.Equal(0.5f + 10 * 0.02f * 7, HeroPos.x, 1);
		scene.Run("jump");
		scene.Run("wait 10");
		Assert.True(HeroPos.y > 1.5f);
		Assert.Equal("jumpClip", HeroClip);
	}

	[Fact]
	public void ALevelsAddedSpeedKeepsItsFraction() {
		SaveUser("{\"level0\":3}");
		UseMap(0, 100, 0);
		Play();
		scene.Run("right 5");
		// Level 3 speed 90 over the level 1 speed 80 scales 7 units a second to 7.875; integer
		// arithmetic would give 7.
		Assert.Equal(90 * 7f / 80, scene.hero.rigidbody2D.velocity.x, 3);
	}

	[Fact]
	public void AHeroUnderNoHoleIsCrushedAndTheRunEnds() {
		UseMap(0, 0, 0);
		Play();
		Assert.True(WaitFor(() => scene.hero.IsDead()));
		scene.Run("wait 1");
		Assert.True(scene.resultMenu.gameObject.activeSelf);
	}

	[Fact]
	public void SoundAndVibrationFollowTheOptions() {
		UseMap(0, 0, 0);
		PlayerPrefs.SetString(GameConfig.PREF_OPTION, "{\"sound\":0,\"vibration\":1,\"lang\":0,\"last_player\":0}");
		// The test looks for Vibrate and PlayOneShot in what the run writes to standard error.
		// Sound 0 must keep the second out, and the stream is restored before the asserts.
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter stderr = System.Console.Error;
		System.Console.SetError(log);
		Play();
		WaitFor(() => scene.hero.IsDead());
		System.Console.SetError(stderr);
		Assert.Contains("Vibrate", log.ToString());
		Assert.DoesNotContain("PlayOneShot", log.ToString());
	}

	[Fact]
	public void AHeroUnderAHoleLivesAndShowsTheSafeEffect() {
		UseMap(0, 100, 0);
		Play();
		Assert.True(WaitFor(() => scene.hero.safeObject.activeSelf));
		Assert.False(scene.hero.IsDead());
		Assert.True(WaitFor(() => !scene.hero.safeObject.activeSelf, 50));
	}

	[Fact]
	public void AHeroUnderAHalfHoleSitsAndCannotJump() {
		UseMap(100, 0, 0);
		Play();
		Assert.True(WaitFor(() => scene.hero.safeObject.activeSelf));
		scene.Run("jump");
		scene.Run("wait 5");
		Assert.False(scene.hero.IsDead());
		Assert.Equal("sitClip", HeroClip);
		Assert.Equal(Map.GRID_SCALE, HeroPos.y, 3);
	}

	[Fact]
	public void AHeroWhoFallsIntoABottomHoleIsOut() {
		// Holes and bottom holes fill the row and the rocks rest 20 s, so walking right drops the
		// hero into a bottom hole. He must end below -3.1.
		UseMap(0, 100, 100, 1, 20);
		Play();
		scene.Run("right 30");
		Assert.True(WaitFor(() => scene.hero.IsDead(), 100));
		Assert.True(HeroPos.y < -3.6f + 0.5f);
	}

	[Fact]
	public void AGemIsTakenOnceAndAGemBoxGivesItsGems() {
		UseMap(0, 100, 0);
		Play();
		Gem gem = (Object.Instantiate(scene.map.gemPrefab) as GameObject).GetComponent<Gem>();
		gem.Init(4, HeroPos.x, HeroPos.y + 0.5f);
		GemBox box = (Object.Instantiate(scene.map.gemBoxPrefab) as GameObject).GetComponent<GemBox>();
		// The box gives 3 gems of kind 6. A taken gem's Hit returns false, and a second box Hit
		// adds nothing.
		box.Init(6, 3, HeroPos.x, HeroPos.y + 0.5f);
		scene.Run("wait 2");
		Assert.Equal(1, scene.game.GetGemCount(4));
		Assert.Equal(3, scene.game.GetGemCount(6));
		Assert.False(gem.Hit());
		box.Hit();
		Assert.Equal(3, scene.game.GetGemCount(6));
	}

	[Fact]
	public void EachTurnLaysTheGemsOfItsPattern() {
		UseMap(0, 100, 0, 1, 1, 0);
		Play();
		Assert.Equal(2, scene.map.GetComponentsInChildren<Gem>().Count(g => g.gameObject.activeSelf));
		UseMap(0, 100, 0, 1, 1, 2);
		Play();
		Assert.Single(scene.map.GetComponentsInChildren<GemBox>());
	}

	[Fact]
	public void AfterTheRunTheResultShowsDistanceRecordAndGemsWhichTheUserKeeps() {
		UseMap(0, 0, 0, 1, 2);
		Play();
		Gem gem = (Object.Instantiate(scene.map.gemPrefab) as GameObject).GetComponent<Gem>();
		// The gem at x 3.3 lies where right 20 carries the hero, so he takes it before the rocks,
		// resting 2 s, crush him.
		gem.Init(3, 3.3f, 0.9f);
		scene.Run("right 20");
		Assert.True(WaitFor(() => scene.hero.IsDead()));
		scene.Run("wait 30");
		Assert.Equal("3", scene.resultMenu.transform.Find("meterText").gameObject.GetComponent<tk2dTextMesh>().text);
		Assert.True(scene.resultMenu.newRecordObject.activeSelf);
		Assert.Equal("+1", scene.Button(3).gemCountPrefab.GetComponent<tk2dTextMesh>().text);
		Assert.False(scene.Button(2).gemCountPrefab.activeSelf);

		Start();
		Assert.Equal(3, User.Instance.GetMaxDistance());
		Assert.Equal(1, User.Instance.GetGem(3));
	}

	[Fact]
	public void ParticlesDriftAndAreMovedAheadWhenLeftBehind() {
		UseMap(0, 100, 0);
		Play();
		Particle fog = scene.map.BGPanel.transform.GetComponentsInChildren<Particle>().First(p => p.gameObject.activeSelf);
		fog.InitWith(1, 5, 0);
		scene.Run("wait 1");
		Assert.True(fog.transform.position.x < 1);
		// Placed one view width plus one behind the hero, the fog is moved ahead past the right
		// edge minus one. Its y stays the 5 given to InitWith.
		fog.transform.position = new Vector3(scene.hero.GetX() - GameController.VIEW_WIDTH - 1, 2, -1);
		scene.Run("wait 1");
		Assert.True(fog.transform.position.x > scene.hero.GetX() + GameController.VIEW_WIDTH - 1);
		Assert.Equal(5f, fog.transform.position.y, 3);
	}

	[Fact]
	public void TheEffectLayerMovesAgainstTheCameraAndWraps() {
		UseMap(0, 100, 0);
		Play();
		Assert.Equal(0f, scene.mapEffect.transform.position.x, 3);
		scene.Run("right 20");
		// The layer sits at minus the camera's travel from x 2. Pushing the camera a further 12.8
		// makes it wrap instead of passing -12.8.
		float moved = Camera.main.transform.position.x - 2;
		Assert.Equal(-moved, scene.mapEffect.transform.position.x, 3);
		Camera.main.transform.position += new Vector3(12.8f, 0, 0);
		scene.Run("wait 1");
		Assert.True(scene.mapEffect.transform.position.x > -12.8f);
	}

	[Fact]
	public void TheObjectPoolHandsOutRoundRobinAndNoneWhenAllAreInUse() {
		Start();
		ObjectPool pool = scene.root.AddComponent<ObjectPool>();
		// With a pool of two, Create hands out the inactive objects in turn and gives null while
		// both are active. It returns a again once a is deactivated.
		pool.Init(scene.map.fragPrefab, 2, scene.root.transform);
		GameObject a = pool.Create();
		a.SetActive(true);
		GameObject b = pool.Create();
		Assert.NotSame(a, b);
		b.SetActive(true);
		Assert.Null(pool.Create());
		a.SetActive(false);
		Assert.Same(a, pool.Create());
	}

	[Fact]
	public void MeshTestSetsTheUvsOfItsObjectsOwnMesh() {
		GameObject go = new GameObject("mesh");
		MeshFilter filter = go.AddComponent<MeshFilter>();
		go.AddComponent<MeshTest>();
		Host.Frame();
		UnityEngine.Object.Destroy(go);
		// Reading filter.mesh gives the object its own mesh copy carrying the new uv, while
		// sharedMesh keeps uv 0,0.
		Assert.Equal(new Vector2(0.7f, 0.7f), filter.mesh.uv[1]);
		Assert.Equal(new Vector2(0, 0), filter.sharedMesh.uv[1]);
	}
}
