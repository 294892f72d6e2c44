/*
 * Checks two profile rules without a screen: a saved army unit level survives a relaunch, and
 * generated eight-character friend codes validate, while every one-character change and several
 * malformed inputs fail.
 */
using Xunit;

// Rules of the profile's own classes that no screen test reaches.
public class ProfileTests : GameTest
{
	// Army levels are saved where LoadUnitLevel reads them.
	[Fact]
	public void SavedUnitLevelReadsBack()
	{
		StartGame();
		string unit = ((Definition)Manager.ArmyUnitConfig.GetSummonableUnitList()[0]).Key;
		P.AllArmyLevel[unit] = Manager.ArmyUnitConfig.GetSpecificLevel(unit, 2);
		P.SaveUserProfile();
		Relaunch();
		Assert.Equal("2", P.AllArmyLevel[unit].LevelNum);
	}

	[Fact]
	public void FriendCodesCatchAMistypedCharacterAndRejectJunk()
	{
		const string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		for (int n = 0; n < 50; n++)
		{
			string id = UniqueIdentifier.GetUniqueIdByCombine();
			Assert.Equal(8, id.Length);
			Assert.True(UniqueIdentifier.ValidateID(id));
			// After SwapOrder, the sixth character is a digit from 0 to 2.
			int picture = int.Parse(UniqueIdentifier.SwapOrder(id).Substring(5, 1));
			Assert.InRange(picture, 0, 2);
			// Each of 50 codes is tried with every other alphabet symbol in each position.
			for (int i = 0; i < id.Length; i++)
				foreach (char c in alphabet)
					if (c != id[i])
						Assert.False(UniqueIdentifier.ValidateID(id.Substring(0, i) + c + id.Substring(i + 1)));
		}
		foreach (string junk in new[] { null, "", "ABC", "        ", "abcdefgh", "ÄÖÜ€ßéèà", "123456789", "\0\0\0\0\0\0\0\0" })
			Assert.False(UniqueIdentifier.ValidateID(junk));
	}
}
