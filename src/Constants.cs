public static class Constants
{
    // Indexes into GameController.units: [PLAYER] marines, [ENEMY] enemies.
    public const int PLAYER = 0;
    public const int ENEMY = 1;
}
