/*
 * Produces a model-plate attachment from one STL loaded from an archive. The mesh is cached
 * statically and shared by all instances, both as first loaded and as a copy turned half a turn
 * about Z. The jaw bone type picks which copy is used. GeneratePhysical also fixes the plate's
 * height below the jaw bone. AttachPost cuts widened copies of that jaw's implant and
 * removable-tooth analogues out of the plate, then unions the result into the target mesh. The jaw
 * bone type id is kept in a serialized field and restored once deserialization finishes.
 */
#nullable enable

using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using Ralvirix.Models.Operations;
using SharpDX;

namespace Ralvirix.EasyModel.Models {
  [DataContract]
  public class Attachment_Plate0 : AttachmentBase {
    /// <summary>
    /// The plate may turn about Y, but its Y position is fixed because GeneratePhysical always
    /// overwrites it.
    /// </summary>
    public override bool CanChangeRotationY => true;
    public override bool CanChangePositionY => false;

    /// <summary>
    /// Assigning the property hands the saved id back to JawBoneTypeId after the data contract has
    /// filled the field.
    /// </summary>
    [OnDeserialized]
    protected void Attachment_Plate0_OnDeserialized(StreamingContext streamingContext) {
      JawBoneTypeId = _SavedJawBoneTypeId;
    }

    /// <summary>
    /// Stays -1 until a jaw bone type change has been recorded.
    /// </summary>
    [DataMember (Name = "jaw-bone-type-id")]
    protected int _SavedJawBoneTypeId = -1;

    /// <summary>
    /// Loaded on first use. From file.
    /// </summary>
    private static PhysicalGeometry? _OriginalPlate;

    /// <summary>
    /// Loaded on first use. From file, flipped.
    /// </summary>
    private static PhysicalGeometry? _FlippedPlate;

    public Attachment_Plate0() {
      UpdateName();
    }

    /// <summary>
    /// Keeps the serialized field in step with the new id and refreshes the name.
    /// </summary>
    protected override void JawBoneTypeIdChanged(int arg1, int arg2) {
      base.JawBoneTypeIdChanged(arg1, arg2);
      UpdateName();
      _SavedJawBoneTypeId = arg2;
    }

    protected override void InOrderChanged(OrderPrintCreatable? arg1, OrderPrintCreatable arg2) {
      base.InOrderChanged(arg1, arg2);
      UpdateName();
    }

    /// <summary>
    /// With no jaw bone, the unformatted catalogue text is the name. With a jaw bone, its name is
    /// formatted into that text.
    /// </summary>
    protected void UpdateName() {
      Name = CatalogueTexts.AttachmentType_Plate0;

      if (InJawBone != null) {
        Name = string.Format(CatalogueTexts.AttachmentType_Plate0, InJawBone.Name);
      }
    }

    /// <summary>
    /// If Reduce throws, the error is reported and the unreduced mesh is still used. If the load
    /// itself throws, the field stays null, this access returns null, and the next access tries
    /// again.
    /// </summary>
    public static PhysicalGeometry OriginalPlate {
      get {
        if (_OriginalPlate == null) {
          try {
            var mesh = PolyhedronExchange.LoadArchiveMesh("Assets/PolyhedronDb", "Modellplatte0.stl");
            try {
              mesh.Reduce(0.02f, 0.0078125);
            }
            catch (System.Exception exception) {
              exception.DealMessageError();
            }

            _OriginalPlate = new PhysicalGeometry(mesh);
            // Attachment - anchor is at base
            var anchor = _OriginalPlate.Geometry.Bound.Center;
            anchor.Y = _OriginalPlate.Geometry.Bound.Maximum.Y;
            _OriginalPlate.Geometry.MoveOrigin(anchor);
            _OriginalPlate.SyncToSource_PositionsAndTriangles();
          }
          catch (System.Exception exception) {
            exception.DealMessageError();
          }
        }

        return _OriginalPlate!;
      }
    }

    /// <summary>
    /// Turning by π about Z maps (x, y, z) to (-x, -y, z). The anchor at the origin stays put while
    /// the plate turns over. The copy keeps the shared original unchanged.
    /// </summary>
    public static PhysicalGeometry FlippedPlate {
      get {
        if (_FlippedPlate == null) {
          var p = OriginalPlate.At2Mesh.Copy();
          p.Transform(Matrix.RotationZ((float) System.Math.PI).ToDoubleArray());
          _FlippedPlate = new PhysicalGeometry(p);
        }

        return _FlippedPlate;
      }
    }

    protected override PhysicalGeometry GeneratePhysical() {
      // The plate is dropped to one unit above the jaw bone's bottom height; Y is negated for jaw
      // bone type 1, whose base pose, unlike type 0's, does not turn Y over.
      var positionY = ((float) InJawBone.BottomHeight - 1) * (JawBoneTypeId == 0 ? 1f : -1f);
      // Only Y is replaced; X, Z and the rotation are kept. For example, a BottomHeight of 5 gives
      // Y = 4 for type 0 and -4 for type 1.
      PoseLocal = new SharpDxPose(new Vector3(PoseLocal.Position.X, positionY, PoseLocal.Position.Z), PoseLocal.Rotation);

      // Type 0 gets the turned copy and every other type gets the original. Both are shared static
      // instances.
      if (JawBoneTypeId == 0) {
        return FlippedPlate!;
      }
      else {
        return OriginalPlate!;
      }
    }

    public override void AttachPost(ref MeshHandle to, JawBone toJawBone) {
      // Subtract a bit "bigger" clones of teeth & implants from the plate.
      base.AttachPost(ref to, toJawBone);

      ErrorHandling.Require(InJawBone, nameof(InJawBone));
      // The scaling stretches only X and Z by 1.1, so the cutters are 10% wider but not taller. In
      // SharpDX's row-vector order the scale is applied in the tooth's own frame, before its pose.
      var extraAgent = 1.1f;
      var body = Physical!.At2Mesh;

      var scaleMatrix = Matrix.Scaling(extraAgent, 1, extraAgent);

      // Only modifiers on this jaw bone's type are cut. ToArray takes a snapshot before the loop.
      foreach (var tooth in InJawBone.ToothSpotModifiers.Where(t => t.JawBoneTypeId == InJawBone.JawBoneTypeId).ToArray()) {
        // A failure on one tooth is reported, and the loop goes on with the body as cut so far.
        try {
          if (tooth is Implant implant) {
            ErrorHandling.Require(implant.Analogue, nameof(implant.Analogue));

            // pose of the tooth relative to body
            var toHereDxPoseToThere = (PoseTotal().Inverse + implant.PoseTotal());

            body = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
              new BooleanOperations.Parameters(body, Constants.IDENTITY_ARRAY, implant.Analogue, (scaleMatrix * toHereDxPoseToThere.ToMatrix()).ToDoubleArray(), 0.0625
              ));
          }

          if (tooth is RemovableBase tooth2) {
            var analogue = tooth2.CleanedAnalogueCache.Value;
            ErrorHandling.Require(analogue, nameof(analogue));

            // pose of the tooth relative to body
            var toHereDxPoseToThere = (PoseTotal().Inverse + tooth2.PoseTotal());

            body = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
              new BooleanOperations.Parameters(body, Constants.IDENTITY_ARRAY, analogue, (scaleMatrix * toHereDxPoseToThere.ToMatrix()).ToDoubleArray(), 0.0625
              ));
          }
        }
        catch (System.Exception exception) {
          exception.DealMessageError();
        }
      }

      // The cut plate is placed with the jaw bone's base pose plus this attachment's total pose
      // before the union.
      to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION, new BooleanOperations.Parameters(to, Constants.IDENTITY_ARRAY, body, (InJawBone.BasePose + PoseTotal()).ToMatrix().ToDoubleArray(), 0.25));
    }
  }
}
