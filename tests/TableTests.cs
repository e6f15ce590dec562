/*
 * Loads the character, map and option tables straight from their managers and checks their
 * contents. It also covers the last-row fallback for phases, number parsing under another culture,
 * and the option defaults and save round trip.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class TableTests : GameTest {
	[Fact]
	public void CharacterTableLoadsEightHeroesWithSpeedsByLevel() {
		PlayerManager.Instance.Load();
		PlayerManager pm = PlayerManager.Instance;
		Assert.Equal(Enumerable.Range(0, 8), Enumerable.Range(0, 8).Select(id => pm.GetDataByID(id).GetID()));
		// Sorted, the skill ids are 1 to 8, one per hero, and each hero's gem id equals its own
		// id.
		Assert.Equal(Enumerable.Range(1, 8), Enumerable.Range(0, 8).Select(id => pm.GetDataByID(id).GetSkillID()).OrderBy(s => s));
		Assert.Equal(Enumerable.Range(0, 8), Enumerable.Range(0, 8).Select(pm.GetGemIdByID));
		Assert.Equal(80, pm.GetPlayerSpeed(0, 1));
		Assert.Equal(90, pm.GetPlayerSpeed(0, 3));
		Assert.Equal(-1, pm.GetDataByID(0).GetCooltime(0));
	}

	[Fact]
	public void GemAndMapTablesLoadAndAPhasePastTheEndGivesTheLastRow() {
		MapManager.Instance.Load();
		MapData first = MapManager.Instance.GetData(0);
		MapData last = MapManager.Instance.GetData(3);
		Assert.Equal(0, first.phase);
		Assert.Equal(3, last.phase);
		Assert.Equal(new[] { 2, 1, 2, 1, 3 }, first.gemData.turns);
		Assert.Equal(1, MapManager.Instance.GetData(2).gemData.type);
		Assert.NotEqual(first.downVelY, last.downVelY);
		// Phase 99 is past the end, so it returns the same object as the last row, phase 3.
		Assert.Same(last, MapManager.Instance.GetData(99));

		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under de-DE the comma is the decimal separator, yet 0.6 still loads, so the table is
		// read independently of the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		MapManager.Instance.Load();
		CultureInfo.CurrentCulture = culture;
		Assert.Equal(0.6f, MapManager.Instance.GetData(0).upShakeDuration);
	}

	[Fact]
	public void OptionsTakeTheirDefaultsOnAFirstRunAndKeepWhatIsSaved() {
		CultureInfo culture = CultureInfo.CurrentUICulture;
		// A Korean UI culture makes language 1 the first-run default.
		CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
		Option.Instance.Load();
		CultureInfo.CurrentUICulture = culture;
		Assert.Equal(1, Option.Instance.Get(OptionData.LANG));
		Assert.Equal(1, Option.Instance.Get(OptionData.SOUND));
		Assert.Equal(0, Option.Instance.Get(OptionData.VIBRATION));

		Option.Instance.Set(OptionData.VIBRATION, 1);
		Option.Instance.Save();
		Option.Instance.Set(OptionData.VIBRATION, 0);
		Option.Instance.Load();
		Assert.Equal(1, Option.Instance.Get(OptionData.VIBRATION));
	}
}
