/// <summary>
/// The game's table: it lays its children out as UITable does (Reposition, or repositionNow for
/// the next frame).
/// </summary>
public class ZenrilinTable : UITable
{
}
