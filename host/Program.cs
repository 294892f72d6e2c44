using System;
using UnityEngine;

/// <summary>
/// The start command: InitScene, then frames as a player runs them, until the game asks to quit
/// (the piracy check in Manager.Awake does so on every run).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		HostApp.Start();
		do
		{
			Runtime.Frame();
		} while (!Runtime.QuitRequested);
		Console.WriteLine("Application.Quit requested: the run ends.");
		return 0;
	}
}
