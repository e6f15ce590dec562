/*
 * Drives the start screen through a new Scene on each Start call, with saved user and option prefs
 * written beforehand. It checks the result menu texts, hero selection, the buy popup, page sliding
 * and the data error popup. Each Start rebuilds the scene from whatever PlayerPrefs hold, so
 * writing prefs and calling Start again acts as a restart.
 */
using UnityEngine;
using Xunit;

public class ResultScreenTests : GameTest {
	static string Text(GameObject go) {
		return go.GetComponent<tk2dTextMesh>().text;
	}

	[Fact]
	public void ShowsDistancesAndTheLanguagesTextsAndSprites() {
		SaveUser("{\"level0\":1,\"max_distance\":42}");
		Start();
		Assert.Equal("Distance", Text(scene.resultMenu.distObject));
		Assert.Equal("42", Text(scene.resultMenu.transform.Find("maxMeterText").gameObject));
		Assert.Equal("result_00", scene.resultMenu.playButtonObject.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.False(scene.resultMenu.newRecordObject.activeSelf);

		// Only the language changes, to 1. The next Start reads it and swaps both the distance
		// label and the play button sprite to their Korean forms.
		PlayerPrefs.SetString(GameConfig.PREF_OPTION, "{\"sound\":1,\"vibration\":0,\"lang\":1,\"last_player\":0}");
		Start();
		Assert.Equal("거리", Text(scene.resultMenu.distObject));
		Assert.Equal("result_00_ko", scene.resultMenu.playButtonObject.GetComponent<tk2dSprite>().CurrentSprite.name);
	}

	[Fact]
	public void ChoosingAnUnlockedHeroKeepsItAsThePlayerAcrossARestart() {
		SaveUser("{\"level0\":1,\"level2\":1}");
		// Hero 2 is unlocked by level2 in the saved user, so selecting it only selects it. The
		// following Start shows it kept as the game's player.
		Start().Run("select 2");
		Assert.Equal(2, scene.panel.selectedPlayerButton.GetID());
		Assert.False(scene.buyPopup.gameObject.activeSelf);

		Start();
		Assert.Equal(2, scene.game.GetPlayerID());
		Assert.Equal(2, scene.panel.selectedPlayerButton.GetID());
	}

	[Fact]
	public void ASecondClickOrALockedHeroOpensTheBuyPopupAndClosingGivesTheSelectionBack() {
		// With no saved prefs, hero 0 is already selected, so this click is the second click and
		// opens the popup.
		Start().Run("select 0");
		Assert.True(scene.buyPopup.gameObject.activeSelf);
		scene.Run("close");
		Assert.False(scene.buyPopup.gameObject.activeSelf);

		scene.Run("select 1");
		Assert.True(scene.buyPopup.gameObject.activeSelf);
		Assert.Equal("Shield Knight", scene.buyPopup.nameText.text);
		Assert.Equal("ui_skill_shield", scene.buyPopup.skillSprite.CurrentSprite.name);
		Assert.Equal("Lv.0", scene.buyPopup.levelText.text);
		Assert.Equal("0/6", scene.buyPopup.gemText.text);
		Assert.Equal(1, scene.panel.selectedPlayerButton.GetID());
		scene.Run("close");
		// Closing the popup of a locked hero hands the selection back to the hero chosen before.
		Assert.Equal(0, scene.panel.selectedPlayerButton.GetID());
		Assert.Equal(0, scene.game.GetPlayerID());
	}

	[Fact]
	public void BuyingWithEnoughGemsUnlocksOrLevelsUpAndWithTooFewChangesNothing() {
		// Worked costs: unlocking hero 1 takes all 6 of its gems, and hero 2 with 3 gems cannot
		// pay. Raising hero 0 from level 1 to 2 takes it from 7 gems to 2, and the restart shows
		// that level was saved.
		SaveUser("{\"level0\":1,\"gem0\":7,\"gem1\":6,\"gem2\":3}");
		Start();
		Assert.True(scene.Button(1).newPrefab.activeSelf);
		scene.Run("select 1");
		scene.Run("buy");
		Assert.Equal(1, User.Instance.GetPlayerLevel(1));
		Assert.Equal(0, User.Instance.GetGem(1));
		Assert.False(scene.Button(1).lockedPrefab.activeSelf);
		Assert.Equal("Lv.1", scene.buyPopup.levelText.text);
		scene.Run("close");
		Assert.Equal(1, scene.game.GetPlayerID());

		scene.Run("select 2");
		scene.Run("buy");
		Assert.Equal(0, User.Instance.GetPlayerLevel(2));
		Assert.Equal(3, User.Instance.GetGem(2));

		scene.Run("close");
		scene.Run("select 0");
		scene.Run("select 0");
		scene.Run("buy");
		Assert.Equal(2, User.Instance.GetPlayerLevel(0));
		Assert.Equal(2, User.Instance.GetGem(0));
		Start();
		Assert.Equal(2, User.Instance.GetPlayerLevel(0));
	}

	[Fact]
	public void ThePageArrowsSlideThePanelAndTouchesWaitForTheSlide() {
		Start().Run("page 1");
		Assert.False(scene.game.touchAllowed);
		scene.Run("select 0");
		Assert.False(scene.buyPopup.gameObject.activeSelf);
		scene.Run("wait 30");
		Assert.True(scene.game.touchAllowed);
		Assert.Equal(-12.8f, scene.panel.transform.position.x, 3);
		scene.Run("page 0");
		scene.Run("wait 30");
		Assert.Equal(0f, scene.panel.transform.position.x, 3);
	}

	[Fact]
	public void ABrokenTableEndsInTheErrorPopupWhoseAnswerQuits() {
		// Gem pattern 9 in the one map row makes loading end in the error popup. Dispose writes
		// the shipped map back afterwards.
		UseMap(0, 0, 0, 1, 1, 9);
		Start();
		Assert.True(scene.popup.IsOpen());
		Assert.Equal("Data error. The game will close.", scene.popup.messageTextObject.text);
		scene.Run("no");
		Assert.True(Host.quit);
	}
}
