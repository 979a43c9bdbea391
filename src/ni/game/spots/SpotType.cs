namespace ni.game.spots
{
    /// <summary>
    ///     Spot kinds as the level stores them (spot "t"; 0 is the regular spot). A point spot and a
    ///     teleport spot are never linked, however near.
    /// </summary>
    public enum SpotType
    {
        POINT_SPOT = 1,
        TELEPORT_SPOT = 2
    }
}
