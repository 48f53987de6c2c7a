/// <summary>
/// The match list of the old flow; the level list replaced it.
/// </summary>
public class UISelectMatch : BaseUI
{
}
