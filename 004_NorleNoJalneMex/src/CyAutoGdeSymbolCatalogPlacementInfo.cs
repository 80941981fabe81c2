/*
 * Pairs a catalog placement string with a name-to-value parameter map. The one-argument
 * constructor passes an empty map, and a null lifetime lease keeps remoted instances alive.
 */
#region Using statements
using System.Collections.Generic;
#endregion

namespace NorleNo.JalneMex {
	#region Class CyAutoGdeSymbolCatalogPlacementInfo
	[System.Serializable]
	public class CyAutoGdeSymbolCatalogPlacementInfo : System.MarshalByRefObject {
	

	public readonly string CatalogPlacement;
	public readonly IEnumerable<KeyValuePair<string, string>> Parameters;

	public CyAutoGdeSymbolCatalogPlacementInfo(string catalogPlacement, Dictionary<string, string> parameters) {
		CatalogPlacement = catalogPlacement;                
		// Copying the dictionary keeps the caller's later edits out of Parameters; a null map
		// throws ArgumentNullException.
		Parameters = new Dictionary<string, string>(parameters);
	}

	public CyAutoGdeSymbolCatalogPlacementInfo(string catalogPlacement) : this(catalogPlacement, new Dictionary<string, string>()) {
	}

	public override object InitializeLifetimeService() {
		return null;
	}

	}//class CyAutoGdeSymbolCatalogPlacementInfo
	#endregion





}//namespace NorleNo.JalneMex
