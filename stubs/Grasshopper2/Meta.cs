// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
namespace Grasshopper2.Data.Meta
{
  /// <summary>A message a component reported while solving.</summary>
  public sealed record Message(string Title, string Text);
}
