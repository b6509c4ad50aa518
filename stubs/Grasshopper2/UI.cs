// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
namespace Grasshopper2.UI
{
  /// <summary>A component's display name and description.</summary>
  public sealed class Nomen
  {
    public Nomen(string name, string info, string chapter, string section, int index = 0, Rank rank = Rank.Normal)
    {
      Name = name;
      Info = info;
    }

    public string Name { get; }
    public string Info { get; }
  }

  /// <summary>Where a component sits in the toolbar (nothing is shown here).</summary>
  public enum Rank
  {
    Low,
    Normal,
    Earth,
    WIPPrimary,
  }
}
