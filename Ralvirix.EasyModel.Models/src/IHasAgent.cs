/*
 * Contracts for objects that expose an agent mesh with interest and smoothing flags, plus a
 * variant that serves the mesh through a lazy cache.
 */
using System.ComponentModel;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using HelixToolkit.SharpDX.Core;

namespace Ralvirix.EasyModel.Models {

	/// <summary>
	/// Inheriting INotifyPropertyChanged means implementers must raise change events so that
	/// changes to the agent properties can be observed.
	/// </summary>
	public interface IHasAgent : SharpDxIinPoseHierarchy , INotifyPropertyChanged{
		public MeshGeometry3D Agent { get; }
		public double AgentInterest { get; set; }
		public bool IsAgentInterested { get; set; }
		
		public bool IsAgentTextureInterested { get; set; }

		public bool AgentSmooth { get; }

	}

	public interface IHasAsyncAgent {
		public bool IsAgentAvailable { get; }
		public LazyCache<MeshGeometry3D> AgentCache { get; }
		
	}
}
