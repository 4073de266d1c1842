/// <summary>
/// Four difficulty settings, with None first as the default value 0.
/// </summary>
public enum DifficultyLevel {
	None,
	Easy,
	Medium,
	Hard
}
