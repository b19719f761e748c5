/*
 * Tests of the jaw model with its tooth-spot modifiers, the undo stack, a stump's reaction to
 * preferences, and the pairing of a Helix mesh with its native mesh. NewJaw builds a jaw through
 * GetUninitializedObject and reflection, so the modifier test runs without the constructors. That
 * test adds modifiers, replays the deserialization hook and removes one again. The geometry test
 * changes the native mesh and syncs the change to the Helix geometry, then changes the Helix
 * geometry and syncs it back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using HelixToolkit.SharpDX.Core;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Models;
using SharpDX;
using Xunit;

namespace Ralvirix.Tests
{
	public class PhysicalTests
	{
		/// <summary>
		/// A jaw as its deserialization leaves it, built without the constructors: they make each
		/// bone's ridge curve, a WPF geometry that cannot be made here.
		/// </summary>
		internal static Jaw NewJaw()
		{
			// GetUninitializedObject leaves every field at its default, so the modifier collection
			// and the bone list are set by hand below.
			var jaw = (Jaw)RuntimeHelpers.GetUninitializedObject(typeof(Jaw));
			// The field is not public, so it is set through reflection.
			typeof(Jaw).GetField("_Modifier", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(jaw, new ObservableCollection<ToothSpotModifierBase>());
			jaw.Bones = new List<JawBone>();
			for (int c = 0; c < 2; c++)
			{
				var bone = (JawBone)RuntimeHelpers.GetUninitializedObject(typeof(JawBone));
				// Each bone gets two quadrants; the test below expects bone 1's quadrants to be
				// named 3 and 4.
				bone.Quadrants = new List<Quadrant> { new Quadrant(), new Quadrant() };
				// Assigning -1 first means that assigning c changes the value even when c is 0,
				// which is the default an uninitialized int already holds.
				bone.JawBoneTypeId = -1;
				bone.JawBoneTypeId = c;
				bone.IsEnabled = true;
				jaw.Bones.Add(bone);
			}
			return jaw;
		}

		[Fact]
		public void ModifiersJoinTheirSpotsBoneAndCountsUntilRemoved()
		{
			var jaw = NewJaw();
			var mandible = jaw.Bones[1];
			Assert.Equal(new[] { "3", "4" }, new[] { mandible.Quadrants[0].Name, mandible.Quadrants[1].Name });
			// Spot index 5 of the second mandible quadrant is named 46, which ties the list order
			// to the tooth numbering.
			Assert.Equal("46", mandible.Quadrants[1].ToothSpots[5].Name);

			var stump = new Stump();
			var implant = new Implant();
			var neighbour = (Neighbouring)new Neighbouring().Clone();
			jaw.AddToothSpotModifier(stump, mandible.Quadrants[0].ToothSpots[2]);
			jaw.AddToothSpotModifier(implant, mandible.Quadrants[1].ToothSpots[5]);
			// Two modifiers go onto the mandible and one goes onto bone 0, so each bone's counts
			// can be checked on their own.
			jaw.AddToothSpotModifier(neighbour, jaw.Bones[0].Quadrants[0].ToothSpots[0]);

			// Adding a modifier copies the bone id from its spot and sets the bone as its
			// PoseParent.
			Assert.Equal(1, stump.JawBoneTypeId);
			Assert.Same(mandible, stump.PoseParent);
			Assert.Same(jaw.Bones[0], neighbour.PoseParent);
			Assert.Same(implant, mandible.Quadrants[1].ToothSpots[5].Modifier);
			Assert.Equal(3, jaw.ToothSpotModifier.Count);
			// One stump on the mandible and one neighbouring on bone 0; the implant is counted
			// separately by type.
			Assert.Equal(1, mandible.StumpOrNeighbouringCount);
			Assert.Equal(1, mandible.ActiveModifierCount<Implant>());
			Assert.Equal(1, jaw.Bones[0].StumpOrNeighbouringCount);
			Assert.Equal("200 201", TeethHolderBase.DeterminePrintJob(mandible, false).Name);

			Assert.Equal(1, mandible.Quadrants[1].ActiveModifierCount<Implant>());
			mandible.Quadrants[1].IsEnabled = false;
			// Disabling the quadrant drops its implant from the active count, although the
			// modifier stays on the spot.
			Assert.Equal(0, mandible.Quadrants[1].ActiveModifierCount<Implant>());

			stump.PoseParent = null;
			// Clearing PoseParent and then invoking the private OnDeserialized hook shows that a
			// loaded jaw reattaches each modifier to its bone.
			typeof(Jaw).GetMethod("Jaw_OnDeserialized", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(jaw, new object[] { default(StreamingContext) });
			Assert.Same(mandible, stump.PoseParent);

			// a snap attachment whose part yields no mesh leaves the bone's mesh as it is
			var builder = new MeshBuilder(false, false, false);
			builder.AddBox(Vector3.Zero, 1, 1, 1);
			var bone = new PhysicalGeometry(builder.ToMeshGeometry3D()).At2Mesh;
			var attached = bone;
			// AttachPre takes the mesh by ref; Assert.Same checks that the reference was not
			// replaced.
			new Attachment_xSNAP_Clamp().AttachPre(ref attached, mandible);
			Assert.Same(bone, attached);

			// Removal uses the spot the stump remembers and undoes everything that adding set: the
			// spot's modifier, the parent and the count.
			jaw.RemoveToothSpotModifier(stump, stump.Spot);
			Assert.Null(mandible.Quadrants[0].ToothSpots[2].Modifier);
			Assert.Null(stump.PoseParent);
			Assert.Equal(0, mandible.StumpOrNeighbouringCount);
			Assert.Equal(2, jaw.ToothSpotModifier.Count);
		}

		/// <summary>
		/// An undoable command that adds one on Do and subtracts one on UnDo, so Value shows how
		/// many of its Do calls are still in effect.
		/// </summary>
		private class Increment : IUndoableCommand
		{
			public int Value;
			public void Do() => Value++;
			public void UnDo() => Value--;
		}

		[Fact]
		public void CommandProcessorUndoesAndRedoesInOrder()
		{
			var processor = new CommandProcessor();
			var a = new Increment();
			processor.Do(a);
			processor.Do(a);
			// Two Do calls and one Undo leave 1; Redo brings the value back to 2.
			processor.Undo();
			Assert.Equal(1, a.Value);
			Assert.True(processor.CanRedo);
			processor.Redo();
			Assert.Equal(2, a.Value);
			processor.Undo();
			// A new Do after an Undo drops the redo entry: a stays at 1.
			processor.Do(new Increment());
			Assert.False(processor.CanRedo);
			processor.Undo();
			// The first Undo reverts the new Increment and the second reverts a, leaving 0 and an
			// empty undo stack.
			processor.Undo();
			Assert.Equal(0, a.Value);
			Assert.False(processor.CanUndo);
		}

		[Fact]
		public void LaboratoryParameterSetKeepsTheFreeParametersOfAnEditedStump()
		{
			var stump = new Stump { SpacingConeSide = 0.15, EyeletRadius = 0, IsEditingDone = true };
			var laboratory = new RemovableParameterSet("ralvirix-au", "Laboratory", new MaterialDependentParameterTable(), new MaterialDependentParameterTable(), 0.025);
			// The stump is marked as edited, so applying a laboratory set with null preferences
			// leaves its spacing and eyelet radius unchanged.
			stump.ConsiderPreferences(null, laboratory);
			Assert.Equal(0.15, stump.SpacingConeSide);
			Assert.Equal(0, stump.EyeletRadius);
		}

		[Fact]
		public void PhysicalGeometryKeepsTheHelixAndTheNativeMeshInStep()
		{
			var builder = new MeshBuilder(false, false, false);
			builder.AddBox(new Vector3(1, 2, 3), 2, 2, 2);
			var box = new PhysicalGeometry(builder.ToMeshGeometry3D());
			// The native copy is flat, with three doubles per Helix position.
			Assert.Equal(box.Geometry.Positions.Count * 3, box.At2Mesh.GetPositionsCopy().Length);

			box.At2Mesh.Transform(Matrix.Translation(10, 0, 0).ToDoubleArray());
			box.SyncFromSource_Positions();
			// The box is centred at x = 1, so after the +10 translation the centre is at 11.
			Assert.Equal(11, box.Geometry.Bound.Center.X, 3);

			// The box's faces repeat corner positions; merging exact duplicates leaves the 8
			// corners, and the 12 triangles keep their 36 indices.
			box.At2Mesh.DeleteExactDuplicateVertices();
			box.SyncFromSource_PositionsAndTriangles();
			Assert.Equal(8, box.Geometry.Positions.Count);
			Assert.Equal(36, box.Geometry.Indices.Count);

			// Moving the origin to the centre recentres the Helix geometry, and the sync carries
			// that to the native mesh.
			box.Geometry.MoveOrigin(box.Geometry.Bound.Center);
			box.SyncToSource_PositionsAndTriangles();
			Assert.Equal(Vector3.Zero, box.At2Mesh.GetBoundingBox().Center);

			var fromNative = new PhysicalGeometry(box.At2Mesh.Copy());
			// A box of edge 2 centred at zero spans -1 to 1, and the conversion from the native
			// mesh keeps its 12 triangles.
			Assert.Equal(new Vector3(-1, -1, -1), fromNative.Geometry.Bound.Minimum);
			Assert.Equal(12, fromNative.Geometry.Indices.Count / 3);
		}
	}
}
