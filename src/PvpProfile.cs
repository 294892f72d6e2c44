using UnityEngine;

/// <summary>
/// One side of a PVP match: the name shown on its life bar and its MP state, which MPGenerator
/// reads, edits and writes back.
/// </summary>
public class PvpProfile
{
	string playerName;
	MPData mpData;

	public PvpProfile(string playerName)
	{
		this.playerName = playerName;
		this.mpData = new MPData();
	}

	public string PlayerName
	{
		get { return playerName; }
	}

	public MPData MpData
	{
		get { return mpData; }
		set { mpData = value; }
	}
}
