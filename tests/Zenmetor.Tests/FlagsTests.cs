using Xunit;

// The save's dirty sections, kept by SaveManager in a FlagsWrapper.
public class FlagsTests : EngineTest
{
	[Fact]
	public void SaveStartsWithEverySectionDirtyAndSectionsAreSetAndClearedApart()
	{
		FlagsWrapper<SaveManager.SaveType> flags = new SaveManager(null, null).saveTypes;
		Assert.Equal(SaveManager.SaveType.All, flags.Get());

		flags.Reset(SaveManager.SaveType.All);
		flags.Set(SaveManager.SaveType.Core);
		flags.Set(SaveManager.SaveType.Timers, true);
		Assert.True(flags.Has(SaveManager.SaveType.Core | SaveManager.SaveType.Timers));
		Assert.False(flags.Has(SaveManager.SaveType.Core | SaveManager.SaveType.Map));

		flags.Set(SaveManager.SaveType.Core, false);
		Assert.Equal(SaveManager.SaveType.Timers, flags.Get());
	}
}
