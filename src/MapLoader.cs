/// <summary>
/// Tile values of the older map loader, written into LevelGenerator.mazeRoom. A blasted wall is Nothing, the same
/// cell value as LevelGenerator.NodeType.destroyed.
/// </summary>
public static class MapLoader
{
    public static class TileType
    {
        public const int Nothing = (int)LevelGenerator.NodeType.destroyed;
    }
}
