/// <summary>
/// Result types passed to GameController.GameOver; 1 is a win.
/// </summary>
public static class GameOverReason
{
    public const int SUCCESS = 1;
    public const int NOTSUCCESS = 0;
}
