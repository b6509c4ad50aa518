// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
using Grasshopper2.UI.Icon;

namespace Grasshopper2.Framework
{
  /// <summary>A plug-in's identity: icon, author, contact and licence.</summary>
  public abstract class Plugin
  {
    protected const string DefaultLicence = "Provided as is, without warranty of any kind.";

    public abstract IIcon Icon { get; }
    public abstract string Author { get; }
    public abstract string Copyright { get; }
    public abstract string Contact { get; }
    public abstract string Website { get; }
    public abstract string LicenceDescription { get; }
    public abstract string LicenceAgreement { get; }
  }
}
