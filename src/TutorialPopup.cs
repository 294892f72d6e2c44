/// <summary>
/// The tutorial popup: the same paged dialog, so that one prefab serves both the TutorialPopup and
/// the DialogPopup casts of its callers.
/// </summary>
public class TutorialPopup : DialogPopup {
	public enum TutorialType {
		Story
	}
}
