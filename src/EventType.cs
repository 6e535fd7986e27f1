/// <summary>
/// String constants naming screen events, each value equal to its constant's name.
/// </summary>
public class EventType 
{
    public const string ON_VALIDATE_SCREEN = "ON_VALIDATE_SCREEN";
    public const string ON_CANCEL_SCREEN = "ON_CANCEL_SCREEN";
    public const string ON_GOTO_SCREEN = "ON_GOTO_SCREEN";
}
