/// <summary>
/// class to watch my message function
/// </summary>
public class WatchMsg
{
  public string name;
  /// <summary>
  /// Counters for one message, each labelled for display. Nothing here updates them, so callers
  /// must set count, total, min, max and avg.
  /// </summary>
  public WatchInt count = new WatchInt("Count");
  public WatchInt total = new WatchInt("TotalSize");
  public WatchInt min = new WatchInt("Min");
  public WatchInt max = new WatchInt("Max");
  public WatchFloat avg = new WatchFloat("Avg");
}
namespace AssemblyCSharp
{
	/// <summary>
	/// Holds no state or methods beyond its singleton access.
	/// </summary>
	public class TrafficStatsMng : Singleton<TrafficStatsMng> {
	
	}
}
