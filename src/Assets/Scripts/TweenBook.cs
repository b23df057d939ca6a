/// <summary>
/// Declares a public class with no fields, methods or other members.
/// </summary>
public class TweenBook
{
}
