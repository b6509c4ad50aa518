// Stand-in for Grasshopper, written for this project: Grasshopper can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public enum GH_Exposure
  {
    primary,
    secondary
  }

  public enum GH_ParamAccess
  {
    item,
    list
  }

  public enum GH_RuntimeMessageLevel
  {
    Warning,
    Error
  }

  /// <summary>
  /// An input or output of a component: its names, the kind of value it holds and its data.
  /// An input's data starts as its registered default, if it has one.
  /// </summary>
  public interface IGH_Param
  {
    string Name { get; }

    string NickName { get; }

    GH_ParamAccess Access { get; }

    Type Type { get; }

    bool Optional { get; set; }

    List<object> Data { get; }
  }

  /// <summary>
  /// How a component reads its inputs and writes its outputs during a solve.
  /// </summary>
  public interface IGH_DataAccess
  {
    bool GetData<T>(int index, ref T destination);

    bool GetDataList<T>(int index, List<T> list);

    bool SetData(int paramIndex, object data);

    bool SetDataList(int paramIndex, IEnumerable data);
  }
}
