/// <summary>
/// Six colors numbered 0 (blue) to 5 (yellow); none is -1.
/// </summary>
public enum  TaskColor { 
	blue = 0, 
	green, 
	orange, 
	purple, 
	red, 
	yellow, 
	none = -1
}
