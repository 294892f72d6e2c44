/// <summary>
/// Finds the game's controllers for code that does not reach them through Manager.
/// </summary>
public static class ControllerLocator {
	public static PopupManager PopupManagerController {
		get { return Manager.PopupManager; }
	}
}
