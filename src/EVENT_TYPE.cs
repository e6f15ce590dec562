/// <summary>
/// Declares no members, so only its default value zero exists without a cast.
/// </summary>
public enum EVENT_TYPE {
}
