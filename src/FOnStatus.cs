/// <summary>
/// True once the start has opened the session to the game server.
/// </summary>
public static class FOnStatus {
    public static bool IPPortConnected;
}
