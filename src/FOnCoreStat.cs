/// <summary>
/// Fixed values of the game's rules.
/// </summary>
public static class FOnCoreStat {
    public static class CoreStats {
        /// <summary>
        /// The length of a countdown match in seconds.
        /// </summary>
        public static float getDurationCountdown () {
            return 60;
        }
    }
}
