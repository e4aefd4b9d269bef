/// <summary>
/// Compass directions, ordered so (d + 2) % 4 gives the opposite, and one connection type.
/// </summary>
public enum Direction
{
    North,
    East,
    South,
    West,
}

public enum LevelConnectionType
{
    Corridor,
}
