/// <summary>
/// デバッグ. The field's debug hook; the debug options act through SaveData's debug flags.
/// </summary>
public class GameFieldDebugManager : SingletonMonoBehaviour<GameFieldDebugManager>
{
}
