using System.Collections.Generic;

/// <summary>
/// Debug lines that scripts post by name to show on screen.
/// </summary>
public static class ScreenDebug {
	public static Dictionary<string, string> screenMessage = new Dictionary<string, string>();
}
