/// <summary>
/// A player's grade in one ranking season, as the profile and ranking searches send it.
/// </summary>
[System.Serializable]
public class GRADE_POINT_LIST
{
	public string	season_name;
	public int		grade_level;
}
