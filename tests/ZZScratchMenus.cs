using System;
using System.Linq;
using UnityEngine;
using Xunit;
public class ZZScratchMenus : GameTest
{
	[Fact]
	public void Scratch()
	{
		StartGame();
		UserProfile P = Manager.UserProfileManager.GetSelectedProfile();
		Console.WriteLine("HERO " + P.HeroKey + " auto=" + string.Join(",", P.AllAutoHeroLevel.Select(k => k.Key + ":" + k.Value.LevelNum)) + " army=" + string.Join(",", P.AllArmyLevel.Select(k => k.Key + ":" + k.Value.LevelNum)) + " sp=" + string.Join(",", P.SPLevel.Select(k => k.Key + ":" + k.Value.LevelNum)) + " sup=" + string.Join(",", P.AllSupportLevel.Select(k => k.Key + ":" + k.Value.LevelNum)) + " summon=" + P.SummonLimit + " sp=" + P.SpSlotLimit + " selArmy=" + string.Join(",", P.SelectedArmy) + " selSP=" + string.Join(",", P.SelectedSP)+ " items=" + string.Join(",", P.ActivatedItem) + " bg=" + string.Join(",", P.BeforeGameItemQty.Select(k => k.Key + ":" + k.Value)));
		Load(Scene.UpgradeMenu, 2); Manager.EnergyControl.GetEPProfile(P.HeroKey).Energy = 0; HostApp.Click("ContinueButton"); Runtime.Frames(5); Console.WriteLine("SHOW "+Manager.PopupManager.IsShowing); foreach (var e in Runtime.Exceptions) Console.WriteLine("EXC " + e); Manager.PopupManager.HideLastPopup(); Manager.EnergyControl.GetEPProfile(P.HeroKey).Energy = 5; HostApp.Click("ContinueButton"); for (int i=0;i<100;i++){ Runtime.Frame(); if (i%10==0) Console.WriteLine("LVL "+Application.loadedLevelName);}
		foreach (var e in Runtime.Exceptions) Console.WriteLine("EXC " + e);
	}
}
