/*
 * Carries project-manager data as remotable records: a project dependency whose full path is split
 * into file name and directory, the settings for creating a new workspace or project, and device
 * and component document lists that answer whether a file name is among their paths. Each class
 * overrides or inherits InitializeLifetimeService returning null, so remoted instances have no
 * lease and live until their app domain unloads.
 */
#region Using directives
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;                
#endregion

namespace NorleNo.JalneMex {
	#region CyAutoPmPrjDep Class

	[System.Serializable]
	[System.Diagnostics.DebuggerDisplay("{ToString()}")]
	public class CyAutoPmPrjDep : System.MarshalByRefObject {

		#region Base overrides

		public override object InitializeLifetimeService() {
			return null;
		}

		#endregion

		public CyAutoPmPrjDep(string prjPath, bool isCode, bool isComponent) {
			IsCode = isCode;
			IsComponent = isComponent;

			// For example prjPath C:\w\app.cyprj gives Name app.cyprj and Path C:\w. A path with
			// no directory part gives an empty Path, and a null prjPath leaves all three null.
			Name = System.IO.Path.GetFileName(prjPath);
			Path = System.IO.Path.GetDirectoryName(prjPath);
			PathAndName = prjPath;

		}

		/// <summary>
		/// Project file name without the project path
		/// </summary>
		public string Name {
			get;
			private set;
		}

		/// <summary>
		/// Project path
		/// </summary>
		public string Path {
			get;
			private set;
		}

		/// <summary>
		/// Project path + file name
		/// </summary>
		public string PathAndName {
			get;
			private set;
		}

		/// <summary>
		/// is code project
		/// </summary>
		public bool IsCode {
			// IsCode and IsComponent stay settable after construction, unlike the three path
			// properties.
			get;
			set;
		}

		/// <summary>
		/// is component project
		/// </summary>
		public bool IsComponent {
			get;
			set;
		}

		public override string ToString() {
			// The DebuggerDisplay attribute on the class also uses this to show instances in the
			// debugger.
			return string.Format("Name={0} Path={1} IsCode={2} IsComponent={3}", Name, Path, IsCode, IsComponent);
		}
	}//class CyAutoPmPrjDep 

	#endregion

	#region create new ws and project
	[System.Serializable]
	public abstract class CyAutoPmNewPrjWksInfo : System.MarshalByRefObject {
		#region Base overrides

		public override object InitializeLifetimeService() {
			return null;
		}

		#endregion

		protected CyAutoPmNewPrjWksInfo(string wksName, string prjName, string wksOrPrjDir, CyAutoPmNewPrjTemplateVariety tplVariety) {
			WksName = wksName;
			PrjName = prjName;
			WksOrPrjDir = wksOrPrjDir;
			TemplateVariety = tplVariety;
		}

		public string WksName { get; private set;}
		public string PrjName { get; private set;}
		public string WksOrPrjDir { get; private set; }
		public CyAutoPmNewPrjTemplateVariety TemplateVariety { get; private set; }

	}//class CyAutoPmNewPrjWksInfo

	#region ws
	[System.Serializable]
	public class CyAutoPmNewWksInfo : CyAutoPmNewPrjWksInfo {
		/// <summary>
		/// A workspace has no project, so the project name is passed as null and the template
		/// variety is fixed to WORKSPACE.
		/// </summary>
		public CyAutoPmNewWksInfo(string wksName, string wksDir)
			: base(wksName, null, wksDir, CyAutoPmNewPrjTemplateVariety.WORKSPACE) { 
		}
	}

	#endregion

	#endregion

	#region CyAutoPmDevDocs Class
	public class CyAutoPmDevDocs : System.MarshalByRefObject {
		public CyAutoPmDevDocs(List<string> srgPaths, string datasheetUrl, string trmUrl) {
			SystemReferenceGuidePaths = srgPaths;
			DatasheetUrl = datasheetUrl;
			TechnicalReferenceManualUrl = trmUrl;
		}

		private List<string> SystemReferenceGuidePaths { get; set; }
		public string DatasheetUrl { get; private set; }
		public string TechnicalReferenceManualUrl { get; private set; }

		/// <summary>
		/// Compares only the file-name part of each stored path, ordinal and case-sensitive. With a
		/// stored path C:\docs\srg.pdf, "srg.pdf" matches but "SRG.pdf" does not. A null list
		/// throws NullReferenceException.
		/// </summary>
		public bool ContainsSRGPath(string filename) {
			foreach (string srg in SystemReferenceGuidePaths) {
				if (string.Equals(Path.GetFileName(srg), filename)) {
					return true;
				}
			}
			return false;
		}

		public override object InitializeLifetimeService() {
			return null;
		}
	}//class CyAutoPmDevDocs 

	#endregion
	#region CyAutoPmCompDoc Class
	public class CyAutoPmCompDoc : System.MarshalByRefObject {
		public CyAutoPmCompDoc(string componentName, IEnumerable<string> paths) {
			Name = componentName;
			Paths = paths;
		}
		public string Name { get; private set; }
		public IEnumerable<string> Paths { get; private set; }

		/// <summary>
		/// Uses the same file-name match as ContainsSRGPath over Paths. Paths is kept as passed in
		/// rather than copied, so the sequence is enumerated anew on each call.
		/// </summary>
		public bool ContainsFile(string filename) {
			foreach (string path in Paths) {
				if (string.Equals(Path.GetFileName(path),filename)) {
					return true;
				}
			}
			return false;
		}

		public override object InitializeLifetimeService() {
			return null;
		}
	}//class CyAutoPmCompDoc 

	#endregion
}//namespace NorleNo.JalneMex
