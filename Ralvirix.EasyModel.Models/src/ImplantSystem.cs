using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// <para>Identifies a group of screws applicable to a surgical situation, e.i. implant for a specific series is
	/// acquired from a concrete manufacturer.</para>
	/// </summary>
	public class ImplantSystem : NamedBase
	{
		/// <summary>
		/// Assets path to mesh with implantate analogue and base.
		/// </summary>
		private string _MeshArchivePath;
		/// <summary>
		/// Mesh with analogue and base of implant.
		/// </summary>
		private string _BasePath;
		/// <summary>
		/// Mesh with abutment of implant.
		/// </summary>
		private string _AbutmentPath;
		/// <summary>
		/// <para>Proposal for a universally valid cut clearance in percent.</para>
		/// </summary>
		private double _ProposedCutClearance = 100;
		/// <summary>
		/// <para>Proposal for a authentic/natural patient cut clearance in percent.</para>
		/// </summary>
		private double _ProposedCutClearanceAlt = 100;

		/// <summary>
		/// <para>Proposal for a universally valid cut clearance in percent.</para>
		/// </summary>
		public double ProposedCutClearance
		{
			get => _ProposedCutClearance;
			set => SetProperty(ref _ProposedCutClearance, value);
		}

		/// <summary>
		/// <para>Proposal for a authentic/natural patient cut clearance in percent.</para>
		/// </summary>
		public double ProposedCutClearanceAlt
		{
			// Chosen instead of ProposedCutClearance when the best parameter set id is
			// "ralvirix-au".
			get => _ProposedCutClearanceAlt;
			set => SetProperty(ref _ProposedCutClearanceAlt, value);
		}

		/// <summary>
		/// <para>Assets path to mesh with implantate analogue and base.</para>
		/// </summary>
		public string MeshArchivePath
		{
			get
			{
				return _MeshArchivePath;
			}
			set
			{
				SetProperty(ref _MeshArchivePath, value);
			}
		}

		/// <summary>
		/// <para>Mesh with analogue and base of implant.</para>
		/// </summary>
		public string BasePath
		{
			get
			{
				return _BasePath;
			}
			set
			{
				SetProperty(ref _BasePath, value);
			}
		}

		/// <summary>
		/// <para>Mesh with abutment of implant.</para>
		/// </summary>
		public string AbutmentPath
		{
			get
			{
				return _AbutmentPath;
			}
			set
			{
				SetProperty(ref _AbutmentPath, value);
			}
		}
	}
}
