using prirotra.DotNet;
using SharpDX;

namespace Ralvirix.EasyModel.Models.Operations
{
  public static class Constants
  {
    /// <summary>
    /// The maximum distance between two adjacent edges of the incoming
    /// triangle mesh.
    /// If exceeded, subdivision is performed.
    /// </summary>
    public const float MAXIMUM_EDGE_LENGTH = 0.9f;

    public const float OVERSHOOT_USER_PLACED = 0.275f;

    public const float DUPLICATE_EPSILON = 0.00001f;

    /// <summary>
    /// Gap tolerance 1/128, about 0.0078.
    /// </summary>
    public const float ERROR_TOLERANCE_GAP = 1f / 128;

    /// <summary>
    /// Hole tolerance 1/16, that is 0.0625.
    /// </summary>
    public const float ERROR_TOLERANCE_HOLE = 1f / 16;

    public const float ERROR_TOLERANCE_USER_PLACED = 0.25f;

    public const float MERGE_TOLERANCE = 0.02f;
    /// <summary>
    /// Kept just above MERGE_TOLERANCE.
    /// </summary>
    public const float ABOVE_MERGE_TOLERANCE = 0.03f;

    public const float BASE_SDF_CELL_SIZE = 0.5f;

    public const float HOLLOW_CELL_SIZE = 1f;

    /// <summary>
    /// Shared mutable array, so writing into it changes the identity for every user.
    /// </summary>
    public static double[] IDENTITY_ARRAY = Matrix.Identity.ToDoubleArray();
  } // (class Constants)
}
