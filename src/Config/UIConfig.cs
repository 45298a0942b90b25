/// <summary>
/// Canvas sorting for the screens, dialogs and the scene transition.
/// </summary>
public static class UIConfig
{
    public const int BaseUISortingOrder = 5;
    public const int DialogSortingOrder = 20;
    public const string SortingLayerTransition = "Transition";
}
