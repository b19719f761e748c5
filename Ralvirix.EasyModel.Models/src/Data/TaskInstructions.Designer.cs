namespace Ralvirix.EasyModel.Models.Data {
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class TaskInstructions {

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal TaskInstructions() {
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ralvirix.EasyModel.Models.Data.TaskInstructions", typeof(TaskInstructions).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		public static string Attachments {
			get {
				return ResourceManager.GetString("Attachments", resourceCulture);
			}
		}

		public static string Attachments_Gravur {
			get {
				return ResourceManager.GetString("Attachments_Gravur", resourceCulture);
			}
		}

		public static string Attachments_KfoVerbinder {
			get {
				return ResourceManager.GetString("Attachments_KfoVerbinder", resourceCulture);
			}
		}

		public static string DatenAufbereiten {
			get {
				return ResourceManager.GetString("DatenAufbereiten", resourceCulture);
			}
		}

		public static string DesignModell {
			get {
				return ResourceManager.GetString("DesignModell", resourceCulture);
			}
		}

		public static string Gingiva_DefStaerke {
			get {
				return ResourceManager.GetString("Gingiva_DefStaerke", resourceCulture);
			}
		}

		public static string Gingiva_FlacherBoden {
			get {
				return ResourceManager.GetString("Gingiva_FlacherBoden", resourceCulture);
			}
		}

		public static string Gingiva_Wurzel {
			get {
				return ResourceManager.GetString("Gingiva_Wurzel", resourceCulture);
			}
		}

		public static string Implantat {
			get {
				return ResourceManager.GetString("Implantat", resourceCulture);
			}
		}

		public static string Kieferkammmitte {
			get {
				return ResourceManager.GetString("Kieferkammmitte", resourceCulture);
			}
		}

		public static string Kieferkammmitte_KfO {
			get {
				return ResourceManager.GetString("Kieferkammmitte_KfO", resourceCulture);
			}
		}

		public static string Okklusionsebene {
			get {
				return ResourceManager.GetString("Okklusionsebene", resourceCulture);
			}
		}

		public static string PruefenAusgeben {
			get {
				return ResourceManager.GetString("PruefenAusgeben", resourceCulture);
			}
		}

		public static string Registrierung {
			get {
				return ResourceManager.GetString("Registrierung", resourceCulture);
			}
		}

		public static string Scanachsen {
			get {
				return ResourceManager.GetString("Scanachsen", resourceCulture);
			}
		}

		public static string Standard {
			get {
				return ResourceManager.GetString("Standard", resourceCulture);
			}
		}

		public static string StumpfZahn {
			get {
				return ResourceManager.GetString("StumpfZahn", resourceCulture);
			}
		}
	}
}
