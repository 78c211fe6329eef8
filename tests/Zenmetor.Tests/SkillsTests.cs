using System.Linq;
using Xunit;

// Skills tree: a hero's skill points spent on the tree's skills, and the tree reset for gems.
public class SkillsTests : EngineTest
{
	// the Skills screen of the Warrior, opened from his card's "Spend" button on the Heroes screen
	static SkillsTreeScreenGUI OpenWarriorsSkills(out App app, out Hero warrior)
	{
		app = ReturningPlayer("Heroes");
		HeroesGridItem cell = ((HeroesGridScreen)app.uiCtx.GetScreen("Heroes")).gui.heroesGrid.Items.First(i => i.heroRef != null && i.heroRef.id == "Warrior");
		warrior = cell.hero;
		Tap(cell.gui.rightButton);
		Assert.Equal("Skills", app.uiCtx.currentScreen.Name());
		return ((SkillsTreeScreen)app.uiCtx.currentScreen).gui;
	}

	// the tree's button of the skill, made in the calculator's order of skills
	static void TapSkill(SkillsTreeScreenGUI gui, Hero hero, string name)
	{
		int index = new SkillsTreeCalculator(hero).AllSkills().ToList().FindIndex(s => s.name == name);
		Tap(gui.skillTree.parentPlane.GetComponentsInChildren<TreeSkillGUI>()[index].buttonHandler);
	}

	static int Points(App app, Hero hero, string skill)
	{
		return new SkillsTreeCalculator(hero).AllSkills().First(s => s.name == skill).curPoints;
	}

	static void ResetAndConfirm(SkillsTreeScreenGUI gui)
	{
		Tap(gui.resetButton);
		Tap(Shown<StandardDialog>().GetComponentsInChildren<CustomButton>().First(b => b.id == "BtnOk"));
	}

	[Fact]
	public void SpendingAPointUpgradesTheSkillAndAResetForGemsGivesItBack()
	{
		App app;
		Hero warrior;
		SkillsTreeScreenGUI gui = OpenWarriorsSkills(out app, out warrior);
		SkillsTreeCalculator calc = new SkillsTreeCalculator(warrior);
		Assert.Equal(2, calc.GetCurAvailablePoints(app.coreCtx));

		TapSkill(gui, warrior, "Toughness");
		Tap(gui.upgradeButton);
		Assert.Equal(1, Points(app, warrior, "Toughness"));
		Assert.Equal(1, new SkillsTreeCalculator(warrior).GetCurAvailablePoints(app.coreCtx));

		// the reset costs a gem and leaves the default skill's free rank
		ResetAndConfirm(gui);
		Assert.Equal(4, app.coreCtx.player.hard);
		Assert.Equal(0, Points(app, warrior, "Toughness"));
		Assert.Equal(1, Points(app, warrior, "Power strike"));
		Assert.Equal(2, new SkillsTreeCalculator(warrior).GetCurAvailablePoints(app.coreCtx));
	}

	[Fact]
	public void NoUpgradeWithoutPointsAndNoResetWithoutGems()
	{
		App app;
		Hero warrior;
		SkillsTreeScreenGUI gui = OpenWarriorsSkills(out app, out warrior);
		// both points spent: Power strike to its second rank opens Battle cry, which the button can't upgrade
		TapSkill(gui, warrior, "Power strike");
		Tap(gui.upgradeButton);
		TapSkill(gui, warrior, "Toughness");
		Tap(gui.upgradeButton);
		TapSkill(gui, warrior, "Battle cry");
		Tap(gui.upgradeButton);
		Assert.Equal(0, new SkillsTreeCalculator(warrior).GetCurAvailablePoints(app.coreCtx));
		Assert.Equal(0, Points(app, warrior, "Battle cry"));

		// without a gem the reset opens the gems' shop and keeps the tree
		app.coreCtx.player.hard = 0;
		ResetAndConfirm(gui);
		Assert.Equal(2, Points(app, warrior, "Power strike"));
		Assert.Equal(1, Points(app, warrior, "Toughness"));
		Assert.True(IAPDIalog.GetInstance().gameObject.active);
	}
}
