/// <summary>
/// True once the start has given the socket client the game server's address, whether or not
/// the first connect succeeded.
/// </summary>
public static class FOnStatus {
    public static bool IPPortConnected;
}
