namespace Talrabex.Library {
	/// <summary>
	/// Shared assembly attribute values. The assembly and file versions are separate strings.
	/// </summary>
	public static class TalrabexConstants {
		public const string AssemblyCompany = "Talrabex AB";
		public const string AssemblyProduct = "certregistry.example Certificate Database";
		public const string AssemblyCopyright = "Copyright © Talrabex 2003-2017";
		public const string AssemblyVersion = "5.0.1.0";
		public const string AssemblyFileVersion = "5.0.0.0";
	}
}
