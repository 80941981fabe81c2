/*
 * Keeps a per-user mapping from port type strings to transfer protocols as two parallel arrays,
 * through a local-file settings provider. The constructor calls Upgrade once and then clears its
 * flag. GetAssociatedProtocol finds the index of a type and returns the protocol at that index.
 * SetAssociatedProtocol overwrites or appends, so both arrays stay the same length and order.
 */
using NorleNo.Common.Base;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
	[System.Configuration.SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
	public sealed class SolmeRexSettings : CyApplicationSettingsBase
	{
        public const string PORT_TYPES_NAME = "PortTypes";
        public const string PORT_PROTOCOLS_NAME = "PortProtocols";

		public SolmeRexSettings()
		{
			// UpgradeRequired defaults to true, so Upgrade runs on a new store. Setting it false
			// stops later constructions from repeating it.
			if (UpgradeRequired)
			{
				Upgrade();
				UpgradeRequired = false;
			}
		}

		[global::System.Configuration.DefaultSettingValueAttribute("true")]
		[global::System.Configuration.UserScopedSettingAttribute()]
		public bool UpgradeRequired
		{
			get { return ((bool)(this["UpgradeRequired"])); }
			set { this["UpgradeRequired"] = value; }
		}

		[global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n</ArrayOfString>")]
        [global::System.Configuration.UserScopedSettingAttribute]
        public string[] PortTypes {
			get { return ((string[])(this[PORT_TYPES_NAME])); }
			set { this[PORT_TYPES_NAME] = value; }
		}

		[global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfCyTransferProtocol xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"></ArrayOfCyTransferProtocol>")]
        [global::System.Configuration.UserScopedSettingAttribute]
		public CyTransferProtocol[] PortProtocols {
			get { return ((CyTransferProtocol[])(this[PORT_PROTOCOLS_NAME])); }
			set { this[PORT_PROTOCOLS_NAME] = value; }
		}

		public CyTransferProtocol GetAssociatedProtocol (string type)
		{
            if (PortTypes == null)
                return default(CyTransferProtocol);

			for (int i = 0; i < PortTypes.Length; i++)
			{
				if (PortTypes[i] == type)
				{
					// A type's protocol sits at the same index in PortProtocols, and the first
					// match wins.
					return PortProtocols[i];
				}
			}
            return default(CyTransferProtocol);
		}

		public void SetAssociatedProtocol (string type, CyTransferProtocol protocol)
		{
			// A missing or empty store is seeded with this one pair. The loop below then matches
			// it at index 0, so nothing is appended.
			if (PortTypes == null || PortProtocols == null || PortTypes.Length == 0 || PortProtocols.Length == 0)
			{
				PortTypes = new string[1] {type};
				PortProtocols = new CyTransferProtocol[1] {protocol};				
			}

			bool found = false;
			// Every matching index is updated, so duplicate types all get the new protocol.
			for (int i = 0; i < PortTypes.Length; i++)
			{
				if (PortTypes[i] == type)
				{
					PortProtocols[i] = protocol;
					found = true;
				}
			}

			if (!found)
			{
				// With two stored types, the new length-3 arrays copy indices 0–1 and take the new
				// pair at index 2.
				string[] newType = new string[PortTypes.Length + 1];
				CyTransferProtocol[] newProtocol = new CyTransferProtocol[PortTypes.Length + 1];

				System.Array.Copy (PortTypes, newType, PortTypes.Length);
				System.Array.Copy (PortProtocols, newProtocol, PortTypes.Length);

				newType[PortTypes.Length] = type;
				newProtocol[PortTypes.Length] = protocol;

				PortTypes = newType;
				PortProtocols = newProtocol;
			}
		}
	}
}
