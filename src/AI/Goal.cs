namespace AI {
    /// <summary>
    /// Stop comes first, so a unit without a goal stands still.
    /// </summary>
    public enum Goal {
        Stop,
        Assault,
        StealthAssault,
        Defend,
        Explore,
        Intercept,
        Group,
        Withdraw,
        Capture
    };
}
