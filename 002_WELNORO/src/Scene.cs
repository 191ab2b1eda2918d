/// <summary>
/// String constants naming the title, menu, event, stage, result and extra result scenes.
/// </summary>
public class Scene
{
	public const string TITLE = "MpTitle";
	public const string MENU = "MpMenu";
	public const string EVENT = "MpEvent";
	public const string STAGE = "MpStage";
	public const string RESULT = "MpResult";
	public const string RESULT_EX = "MpResult_Ex";
}
