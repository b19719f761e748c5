/*
 * Marked obsolete; each overload accepts a mesh event or a named numeric array and returns at once
 * without doing anything with it.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using System;

namespace Ralvirix.EasyModel.Models.Operations
{
  using System.Diagnostics.CodeAnalysis;

  [Obsolete]
  public static class DebugExport
  {
    public static void Do(MeshOutputEventArgs obj)
    {
    } // (Do)


    public static void Do(double[] array, string name)
    {
    } // (Do(array))


    public static void Do(int[] array, string name)
    {
    } // (Do(array))
  } // (class DebugExport)
}
