/*
 * An abstract modifier attached to a tooth spot that keeps its own jaw bone type in step with the
 * spot's name. Setting Spot moves the property-change subscription from the old spot to the new
 * one, and a name change on the current spot recomputes JawBoneTypeId. Subclasses provide cloning
 * and the two mesh steps, AttachPre and CombineWith, against a jaw bone and an order.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using Ralvirix.Environment.Models;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

#nullable enable

namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public abstract class ToothSpotModifierBase : PhysicalObjectBase, ICombinableWithJawBoneInOrder
  {
    public IHasDentalModelMaterials? Materials { get; set; }

    protected ToothSpotModifierBase() { }
    protected ToothSpotModifierBase(ToothSpotModifierBase original) : base(original) { }

    private ToothSpot? _Spot;
    [DataMember(Name = "spot")]
    public ToothSpot? Spot { get => _Spot; set => SetProperty(ref _Spot, value, SpotChanged); }

    private void SpotChanged(ToothSpot? arg1, ToothSpot? arg2)
    {
      // Unsubscribing the old spot stops its later name changes from rewriting this modifier's jaw
      // bone type.
      if (arg1 == null) {
      } else
        arg1.Unsubscribe(SpotPropChanged);

      if (arg2 == null)
        return;
      arg2.Subscribe(SpotPropChanged, true);
    }

    private void SpotPropChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.Is(nameof(ToothSpot.Name))) {
        // A cleared Spot maps to none.
        JawBoneTypeId = Spot?.JawBoneTypeId ?? Catalogue.JawBoneTypeId_None;
      }
    }


    public abstract ToothSpotModifierBase Clone();


    public abstract bool AttachPre(ref MeshHandle currentResult, JawBone p, OrderPrintCreatable order);
    public abstract void CombineWith(ref MeshHandle currentResult, JawBone p, OrderPrintCreatable order);
  }
}
