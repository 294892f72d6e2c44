/// <summary>Attribute keys that popups read from their Definition.</summary>
public static class AttributeKey
{
    public const string TEXT = "Text";
    public const string CONFIRM_BUTTON_LABEL = "ConfirmButtonLabel";
}
