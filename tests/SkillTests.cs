/*
 * Plays each of the eight heroes at level 1 through PlayHero and presses the skill button. The
 * tests check what each skill does to the rocks, the hero's clips and effects, his movement and
 * the skill's timing. Holes are 0 where a rock must come down on the hero and 100 where he must
 * stand safe.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests : GameTest {
	/// <summary>
	/// Plays with hero id at level 1 on a map of one row; the rocks first come down after 1 s.
	/// </summary>
	void PlayHero(int id, int hole) {
		// The level key unlocks the hero, and the same id goes into last_player, so the run starts
		// with this hero.
		SaveUser("{\"level" + id + "\":1}", id);
		UseMap(0, hole, 0);
		Play();
	}

	int ActiveSkill { get { return scene.hero.GetActiveSkill(); } }

	[Fact]
	public void StopHoldsTheUpRocksAndShowsTheSkillBackground() {
		PlayHero(0, 0);
		scene.Run("skill");
		Assert.Equal(PlayerData.SKILL_STOP, ActiveSkill);
		Assert.False(scene.map.BGPanel.GetComponent<Renderer>().enabled);
		Assert.True(scene.map.BGPanel.transform.Find("skill0BG").gameObject.activeSelf);
		float y = scene.map.GetCollideRock(true).transform.position.y;
		scene.Run("wait 120");
		// The rock that was up stays at the same height through 120 frames of Stop.
		Assert.Equal(y, scene.map.GetCollideRock(true).transform.position.y);
		Assert.True(scene.map.BGPanel.GetComponent<Renderer>().enabled);
		Assert.True(WaitFor(() => ActiveSkill == -1));
		Assert.False(scene.map.BGPanel.transform.Find("skill0BG").gameObject.activeSelf);
	}

	int ActiveFragments() {
		return scene.map.GetComponentsInChildren<tk2dSpriteAnimator>().Count(a => a.name == "Frag" && a.gameObject.activeSelf);
	}

	[Fact]
	public void ShieldDemolishesTheRockThatComesDownOnHimWithFragments() {
		PlayHero(1, 0);
		scene.Run("skill");
		Rock rock = scene.map.GetCollideRock(true);
		Assert.True(WaitFor(() => !rock.IsActive(), 150));
		Assert.False(scene.hero.IsDead());
		// The demolished rock leaves two active Frag animators, which are gone again within 30
		// frames.
		Assert.Equal(2, ActiveFragments());
		Assert.True(WaitFor(() => ActiveFragments() == 0, 30));
	}

	[Fact]
	public void HintSwapsToTheSkillClipsAndTheButtonShowsItsSprite() {
		PlayHero(2, 100);
		Assert.Equal("ui_skill_see", scene.ui.skillButton.GetComponent<tk2dSprite>().CurrentSprite.name);
		scene.Run("skill");
		Assert.Equal("skillStayClip", HeroClip);
		Assert.True(scene.hero.skillEffectObject.activeSelf);
		Assert.True(WaitFor(() => ActiveSkill == -1));
		scene.Run("wait 1");
		Assert.Equal("stayClip", HeroClip);
	}

	[Fact]
	public void SpeedWalksTwoAndAHalfTimesAsFastAfterItsClip() {
		PlayHero(3, 100);
		scene.Run("skill");
		scene.Run("wait 20");
		Assert.Equal("skillClip", HeroClip);
		scene.Run("wait 30");
		scene.Run("right 3");
		// 2.5 × 76 × 7 / 80 = 16.625 units a second.
		Assert.Equal(2.5f * 76 * 7f / 80, scene.hero.rigidbody2D.velocity.x, 3);
		Assert.Equal("skillMoveClip", HeroClip);
	}

	[Fact]
	public void TeleportVanishesGlidesTwoHopsRightAndLandsOnARockTop() {
		PlayHero(4, 100);
		float x = HeroPos.x;
		scene.Run("skill");
		Assert.False(scene.hero.renderer.enabled);
		Assert.True(WaitFor(() => ActiveSkill == -1, 150));
		Assert.True(scene.hero.renderer.enabled);
		// The hero lands 18 grids to the right, checked to whole units, and back at floor height.
		Assert.Equal(x + 18 * Map.GRID_SCALE, HeroPos.x, 0);
		Assert.Equal(Map.GRID_SCALE, HeroPos.y, 3);
	}

	[Fact]
	public void RebirthTurnsACrushIntoTheZombieStateOnceAndHeRevives() {
		PlayHero(5, 0);
		scene.Run("skill");
		// Hole 0 means a rock comes down on him. The skill clip shows the crush turned into the
		// zombie state instead of death, while the crush after the skill ends kills him.
		Assert.True(WaitFor(() => HeroClip == "skillClip", 150));
		scene.Run("wait 20");
		Assert.False(scene.hero.IsDead());
		Assert.True(WaitFor(() => ActiveSkill == -1, 200));
		Assert.False(scene.hero.IsDead());
		float x = HeroPos.x;
		scene.Run("right 5");
		Assert.True(HeroPos.x > x);
		Assert.True(WaitFor(() => scene.hero.IsDead()));
	}

	[Fact]
	public void LuckyShowsItsEffect() {
		PlayHero(6, 100);
		scene.Run("skill");
		tk2dSpriteAnimator effect = scene.hero.skillEffectObject.GetComponent<tk2dSpriteAnimator>();
		Assert.True(effect.gameObject.activeSelf);
		Assert.Equal("skillClip", effect.CurrentClip.name);
	}

	[Fact]
	public void FlyCarriesHimTowardsTheNextRocksWhileRightIsHeldAndStopsWhileLeftIs() {
		PlayHero(7, 100);
		Vector3 start = HeroPos;
		scene.Run("skill");
		scene.Run("right 10");
		Assert.True(HeroPos.x > start.x + 0.5f);
		Assert.True(HeroPos.y > start.y);
		Vector3 flying = HeroPos;
		scene.Run("left 10");
		Assert.Equal(flying.x, HeroPos.x, 3);
		Assert.Equal(flying.y, HeroPos.y, 3);
	}

	[Fact]
	public void APressDuringTheCooltimeDoesNothingAndTheSkillEndsAfterItsTime() {
		PlayHero(2, 100);
		scene.Run("skill");
		// Hint lasts between 240 and 255 frames. A press about 550 frames after it ends still
		// falls in the cooltime, while one 60 frames later starts it again.
		scene.Run("wait 240");
		Assert.Equal(PlayerData.SKILL_HINT, ActiveSkill);
		scene.Run("wait 15");
		Assert.Equal(-1, ActiveSkill);
		scene.Run("wait 550");
		scene.Run("skill");
		Assert.Equal(-1, ActiveSkill);
		scene.Run("wait 60");
		scene.Run("skill");
		Assert.Equal(PlayerData.SKILL_HINT, ActiveSkill);
	}
}
