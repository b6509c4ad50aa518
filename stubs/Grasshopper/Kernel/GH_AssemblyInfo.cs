// Stand-in for Grasshopper, written for this project: Grasshopper can't be had here.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// What a plug-in assembly tells the host about itself.
  /// </summary>
  public abstract class GH_AssemblyInfo
  {
    public abstract string Name { get; }

    public abstract Bitmap Icon { get; }

    public abstract Guid Id { get; }

    public abstract string AuthorName { get; }

    public abstract string AuthorContact { get; }

    public abstract string Description { get; }
  }
}
