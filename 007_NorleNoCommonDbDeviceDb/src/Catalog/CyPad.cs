/*
 * Models one physical device pad: its number, port and pin location, pad type, supply name,
 * fixed-function list and a set of capability bit flags. PopulateCapabilities builds the flags
 * from the pad type, the pad name and each fixed function, and EnableIOCapability and
 * DisableIOCapability can adjust them until Freeze swaps the function list for a read-only wrapper
 * and sets m_frozen. The Is* properties test those flags or the pad type. The lookup methods
 * search FixedFunctions by block name, instance and signal, some also matching alias terms from
 * CyPin. SaveXml writes the pad and its functions as a "pad" element, and equality, hashing and
 * ordering rest on Number and the port/pin location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorleNo.Common.Db.DeviceDb.Arch;



namespace NorleNo.Common.Db.DeviceDb.Catalog
{
	public class CyPad : IEquatable<CyPad>, IComparable<CyPad>
	{
		/// <summary>
		/// Sentinel for Port and PortPin on pads that are not on a port; IsPortPin needs both to
		/// differ from it, while SaveXml checks only Port.
		/// </summary>
		internal const int NOT_A_PORT_PIN = -1;

		public readonly int Number;
		public readonly String IOSupply;
		public readonly String Name;
		public readonly int Port;
		public readonly int PortPin;
		public readonly CyPadType Function;
		/// <summary>
		/// Set by Freeze; once true, EnableIOCapability and DisableIOCapability silently do
		/// nothing.
		/// </summary>
		private bool m_frozen;
		/// <summary>
		/// Starts as a mutable List that callers can fill; after Freeze it is a ReadOnlyCollection,
		/// so adding through this property then throws NotSupportedException.
		/// </summary>
		public IList<CyFixedFunction> FixedFunctions{ get; private set; }
		public CyIOCapability IOCapabilities{ get; private set; }

		public CyPad(int number, int port, int portPin, String name, CyPadType function, String ioSupply)
		{
			Number = number;
			Port = port;
			PortPin = portPin;
			Name = name;
			Function = function;
			FixedFunctions = new List<CyFixedFunction>();
			IOCapabilities = CyIOCapability.NONE;
			IOSupply = ioSupply;
		}

		// IO Capabilities
		public bool IsTrace
		{
			get { return HasIoCapability(CyIOCapability.TRACE); }
		}

		public bool IsJtag4
		{
			get { return HasIoCapability(CyIOCapability.JTAG); }
		}

		public bool IsJtag5
		{
			// Either the JTAG flag or the JTAG_NTRST flag alone is enough here.
			get { return HasIoCapability(CyIOCapability.JTAG) || HasIoCapability(CyIOCapability.JTAG_NTRST); }
		}

		public bool IsSwd
		{
			get { return HasIoCapability(CyIOCapability.SWD); }
		}

		public bool IsSwv
		{
			get { return HasIoCapability(CyIOCapability.SWO); }
		}

		public bool IsMhzXtal
		{
			// Either the input side or the output side of the crystal counts.
			get { return HasIoCapability(CyIOCapability.ECO_MHZ_XI) || HasIoCapability(CyIOCapability.ECO_MHZ_XO); }
		}

		public bool IsKhzXtal
		{
			get { return HasIoCapability(CyIOCapability.ECO_32KHZ_XI) || HasIoCapability(CyIOCapability.ECO_32KHZ_XO); }
		}

		public bool IsOptionalXres
		{
			// Requires a port pin, unlike IsDedicatedXres, which needs a dedicated pad whose name
			// starts with "XRES".
			get { return IsPortPin && HasIoCapability(CyIOCapability.XRES); }
		}

		public bool IsDedicatedXres
		{
			get { return IsDedicatedPad && Name.StartsWith("XRES"); }
		}

		public static String MakeIOName(int portNum, int pinNum)
		{
			// For example, MakeIOName(2, 5) gives "P2[5]".
			return "P" + portNum + "[" + pinNum + "]";
		}


		internal void Freeze()
		{
			FixedFunctions = new System.Collections.ObjectModel.ReadOnlyCollection<CyFixedFunction>(FixedFunctions);
			m_frozen = true;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// GPIO Type and Fixed Functions for use in the SchDev UDBPasssist type controls
		/// </summary>
		/// <returns>GPIO Type and Fixed Functions as string[]</returns>
		public string[] GetDisplayFeatures(bool includeGpioType)
		{
			// The HashSet drops duplicate strings, such as two fixed functions with the same
			// ToString text; pads that are not port pins return an empty array.
			var retList = new HashSet<string>();
			if (IsPortPin)
			{
				if (includeGpioType)
				{
					var gpioTypeString = GetIOTypeDisplayText();
					if (!string.IsNullOrEmpty(gpioTypeString))
					{
						retList.Add(gpioTypeString);
					}
				}
                foreach (var ffunc in FixedFunctions)
                {
                    // LCD functions are left out of the display list even though
                    // PopulateCapabilities still turns them into LCD flags.
                    if (ffunc.FFB != "M0S8LCD")
                    {
                        retList.Add(ffunc.ToString());
                    }
                }
			}
			return retList.ToArray();
		}

        public string GetIOTypeDisplayText()
		{
			var retVal = String.Empty;
			if (IsPortPin)
			{
				// IsGPIO is also true for OVTIO, so the extra IsOVTIO test is what lets OVTIO show
				// its name: SIO gives "SIO", OVTIO gives "OVTIO", plain GPIO gives an empty
				// string.
				if (!IsGPIO || IsOVTIO)
				{
					retVal = Function.ToString();
				}
			}
			return retVal;
		}

		public bool IsGPIO
		{
			// OVTIO pads count as GPIO here.
			get { return (Function == CyPadType.GPIO) || IsOVTIO; }
		}

		public bool IsSIO
		{
			get { return Function == CyPadType.SIO; }
		}

		public bool IsUSBIO
		{
			get { return Function == CyPadType.USBIO; }
		}

		public bool IsOVTIO
		{
			get { return Function == CyPadType.OVTIO; }
		}

		public bool IsSenseIO
		{
			get { return Function == CyPadType.SENSEIO; }
		}

		public bool IsPowerPad
		{
			get { return (Function == CyPadType.PWR) || (Function == CyPadType.GND); }
		}

		public bool IsDedicatedPad
		{
			get { return (Function == CyPadType.DEDICATED) && !IsGPIO; }
		}

		public bool IsIoPinPad
		{
			// Decided by pad type only, unlike IsPortPin, which looks at the port and pin numbers.
			get { return (Function == CyPadType.GPIO) || (Function == CyPadType.OVTIO) || (Function == CyPadType.SIO) || (Function == CyPadType.USBIO); }
		}

		public bool IsPortPin
		{
			get { return (Port != NOT_A_PORT_PIN) && (PortPin != NOT_A_PORT_PIN); }
		}

		public bool HasIoCapability(CyIOCapability capability)
		{
			// True only when every bit of the argument is set, so a combined argument needs all of
			// its flags.
			return (IOCapabilities & capability) == capability;            
		}

		public bool HasRequiredFunctions(String ffb, CyPortDef port)
		{
			return HasRequiredFunctions(ffb, port.Name);
		}

		public bool HasRequiredFunctions(String ffb, String signal)
		{
			// An index of -1 matches any block instance.
			return HasRequiredFunctions(ffb, signal, -1);
		}

		/// <summary>
		/// Matches the block name, then the instance unless index is negative, then the exact
		/// signal or any alias that CyPin gives for the requested block and signal; the first match
		/// in list order wins.
		/// </summary>
		public bool HasRequiredFunctions(String ffb, String signal, int index)
		{
			foreach(var fixedFunc in FixedFunctions)
			{
				if (fixedFunc.FFB == ffb)
				{
					if ((index < 0) || (fixedFunc.Inst == index))
					{
						if (fixedFunc.Signal == signal)
						{
							return true;
						}
						foreach (var alias in CyPin.GetAdditionalTermsForFunction(ffb, signal))
						{
							if (alias == fixedFunc.Signal)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Uses no aliases. The wire must match unless isPermutable is true, and AltID is compared
        /// only when performAltIdCheck is true; with the defaults, wire alone decides among
        /// same-signal entries.
        /// </summary>
        public bool HasRequiredFunctions(String ffb, String signal, int index, int wire, bool isPermutable = false, uint altId = 0, bool performAltIdCheck = false)
        {
            foreach (var fixedFunc in FixedFunctions)
            {
                if (fixedFunc.FFB == ffb)
                {
                    if ((index < 0) || (fixedFunc.Inst == index))
                    {
                        if (fixedFunc.Signal == signal)
                        {
                            if (isPermutable || fixedFunc.Wire == wire)
                            {
                                if (!performAltIdCheck || fixedFunc.AltID == altId)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public void EnableIOCapability(CyIOCapability capability)
		{
			// Ignored after Freeze rather than throwing.
			if (!m_frozen)
			{
				IOCapabilities |= capability;
			}
		}

		internal void DisableIOCapability(CyIOCapability capability)
		{
			if (!m_frozen)
			{
				IOCapabilities &= ~capability;
			}
		}

		/// <summary>
		/// The collected flags are ORed into IOCapabilities, so bits set earlier by
		/// EnableIOCapability are kept; this method does not check m_frozen.
		/// </summary>
		internal void PopulateCapabilities(ICyDcDevice dev)
		{
			var capabilities = CyIOCapability.NONE;

			if (IsPortPin)
			{
				// Port pins on devices of either of these families get both LCD flags whatever
				// their fixed functions are.
				var isArm = CyDcUtils.IsPrivoNo3(dev) || CyDcUtils.IsPrivoNo5(dev);
				if (isArm)
				{
					capabilities |= CyIOCapability.LCD_COM | CyIOCapability.LCD_SEG;
				}
			}

			// "XTAL32O" is tested first, so a name containing both strings gets only the output
			// flag.
			if (Name.Contains("XTAL32O"))
			{
				capabilities |= CyIOCapability.ECO_32KHZ_XO;
			}
			else if (Name.Contains("XTAL32I"))
			{
				capabilities |= CyIOCapability.ECO_32KHZ_XI;
			}

			// Pad types with no case here, such as PWR, GND and DEDICATED, add no flags in this
			// step.
			switch (Function)
			{
				case CyPadType.GPIO:
					capabilities |= CyIOCapability.DIGITAL | CyIOCapability.ANALOG | CyIOCapability.ROUTABLE | CyIOCapability.GPIO | CyIOCapability.PORT_INTERRUPT;
					break;
				case CyPadType.OVTIO:
					capabilities |= CyIOCapability.DIGITAL | CyIOCapability.ANALOG | CyIOCapability.ROUTABLE | CyIOCapability.GPIO | CyIOCapability.OVTIO | CyIOCapability.PORT_INTERRUPT | CyIOCapability.HOTSWAP;
					break;
				case CyPadType.SIO:
					capabilities |= CyIOCapability.DIGITAL | CyIOCapability.ROUTABLE | CyIOCapability.SIO | CyIOCapability.PORT_INTERRUPT | CyIOCapability.HOTSWAP;
                    if (CyDcUtils.IsPrivoNo4(dev)) // PrivoNo 4 SIOs can do analog.
                    {
                        capabilities |= CyIOCapability.ANALOG;
                    }
					break;
				case CyPadType.USBIO:
					capabilities |= CyIOCapability.DIGITAL | CyIOCapability.ROUTABLE | CyIOCapability.PORT_INTERRUPT;
					break;
                case CyPadType.SENSEIO:
                    capabilities |= CyIOCapability.TRUETOUCH;
                    break;
			}

			foreach (var ff in FixedFunctions)
			{
				switch (ff.FFB)
				{
					case "M0S8LCD":
						if (ff.Signal == "com")
						{
							capabilities |= CyIOCapability.LCD_COM;
						}
						else if (ff.Signal == "seg")
						{
							capabilities |= CyIOCapability.LCD_SEG;
						}
						break;
					case "I2C":
						// Any I2C signal other than "scl" is treated as SDA; the XTAL, DSM, JTAG,
						// SWD and TSS4 cases below split their signals the same two-way.
						capabilities |= ff.Signal == "scl" ? CyIOCapability.I2C_SCL : CyIOCapability.I2C_SDA;                        
						break;
					case "USB":
						if (ff.Signal == "dp")
						{
							capabilities |= CyIOCapability.USB_D_PLUS;
						}
						else if (ff.Signal == "dm")
						{
							capabilities |= CyIOCapability.USB_D_MINUS;
						}
						else if (ff.Signal == "vbus_valid" || ff.Signal == "vbus_det")
						{
							// Ignore VBUS detect (although both VBUS pins are supposedly necessary
							//     for operation, it has always just Worked(TM) when only dedicating
							//     one otherwise, so simply leave it be (for now)).
						}
						break;
                    case "XTAL":
                        // Any signal other than "X0" maps to the X1 flag.
                        capabilities |= ff.Signal == "X0" ? CyIOCapability.XTAL_X0 : CyIOCapability.XTAL_X1;
                        break;
                    case "XTAL_32kHz":
                        capabilities |= ff.Signal == "X0" ? CyIOCapability.XTAL32_X0 : CyIOCapability.XTAL32_X1;
                        break;
					case "BLE":
					// BLE and WCO share the same wco_out/wco_in mapping that SRSS also uses.
					case "WCO":
						if (ff.Signal == "wco_out")
						{
							capabilities |= CyIOCapability.ECO_32KHZ_XO;
						}
						else if (ff.Signal == "wco_in")
						{
							capabilities |= CyIOCapability.ECO_32KHZ_XI;
						}
						break;

                    case "VIDAC":
						capabilities |= CyIOCapability.DAC_HI_OUT;
						break;
					case "DSM":
						capabilities |= CyIOCapability.EXT_VREF;
						// Every DSM function sets EXT_VREF plus one of the two port flags.
						capabilities |= ff.Signal == "ext_pin_1" ? CyIOCapability.DSM_PORT_RANDOM : CyIOCapability.DSM_PORT_DIRECT;
						break;
                    case "SAR":
                    case "SARADC":
						// Only these two signal names set the flag; other SAR signals add nothing.
						if (ff.Signal.Equals("ext_pin") || ff.Signal.Equals("ext_vref"))
						{
							capabilities |= CyIOCapability.SAR_EXT_PIN;
						}
                        break;
                    case "OA":
                    case "OpAmp":
                        if (ff.Signal.Equals("vplus") || ff.Signal.Equals("vplus_alt"))
                        {
                            capabilities |= CyIOCapability.ABUF_POS;
                        }
                        else if (ff.Signal.Equals("vminus"))
                        {
                            capabilities |= CyIOCapability.ABUF_NEG;
                        }
                        else if (ff.Signal.Equals("vout") || ff.Signal.Equals("vout10"))
                        {
                            capabilities |= CyIOCapability.ABUF_OUT;
                        }
                        else if (ff.Signal.Equals("ctb_dsi_comp"))
                        {
                            // Nothing to do
                        }
                        break;
					case "TRACE":
						capabilities |= CyIOCapability.TRACE;
						break;
					case "XRES":
						capabilities |= CyIOCapability.XRES;
						break;
					case "JTAG":
						capabilities |= ff.Signal == "ntrst" ? CyIOCapability.JTAG_NTRST : CyIOCapability.JTAG;
						break;
                    case "CPUSS":
					case "SWD":
						// CPUSS and SWD share one mapping: "swv" gives SWO, anything else gives
						// SWD.
						capabilities |= ff.Signal == "swv" ? CyIOCapability.SWO : CyIOCapability.SWD;
						break;
                    case "TSS4":
						capabilities |= ff.Signal == "extsync" ? CyIOCapability.TDM_EXT_SYNC_PORT : CyIOCapability.TDM_FSYNC_PORT;
						break;
					case "SRSS":
						if (ff.Signal == "wakeup")
						{
							capabilities |= CyIOCapability.WAKEUP;
						}
							// External clock is not MHz/kHz, hide from macros
						else if (ff.Signal == "ext_clk")
						{
							capabilities |= CyIOCapability.EXTCLK;
						}
							// External vref is not MHz/kHz, hide from macros
						else if (ff.Signal == "ext_vref")
						{
							// This break leaves the switch, so ext_vref adds no flag.
							break;
						}
						else if (ff.Signal == "wco_out")
						{
							capabilities |= CyIOCapability.ECO_32KHZ_XO;
						}
						else if (ff.Signal == "wco_in")
						{
							capabilities |= CyIOCapability.ECO_32KHZ_XI;
						}
						else if (ff.Signal == "eco_out")
						{
							capabilities |= CyIOCapability.ECO_MHZ_XO;
						}
						else if (ff.Signal == "eco_in")
						{
							capabilities |= CyIOCapability.ECO_MHZ_XI;
						}
						break;
					case "CSD":
						if (ff.Signal.Equals("csh"))
						{
							capabilities |= CyIOCapability.CSD_SHIELD_TANK;
						}
						else if (ff.Signal.Equals("cmod"))
						{
							capabilities |= CyIOCapability.CSD_CMOD;
						}
						break;
				   
				}
			}
			IOCapabilities |= capabilities;
		}

		/// <summary>
		/// Returns the first function of that block in list order, or null if the pad has none.
		/// </summary>
		public CyFixedFunction GetFFBFromPad(string ffbType)
		{
			foreach (var ff in FixedFunctions)
			{
				if (ffbType == ff.FFB)
				{
					return ff;
				}
			}
			return null;
		}

		public CyFixedFunction GetFFBFromPad(string ffbType, string signal, bool includeAdditional = true, int ffbInst = -1)
		{
			foreach(var ff in FixedFunctions)
			{
				if (ffbType == ff.FFB)
				{
					// An ffbInst of -1 matches any instance.
					if ((ffbInst < 0) || (ffbInst == ff.Inst))
					{
						if (signal == ff.Signal)
						{
							return ff;
						}
						else if (includeAdditional)
						{
							// Aliases here come from the pad's own fixed function, and their names
							// are compared with the requested signal.
							foreach (var addTerm in CyPin.GetAdditionalTermsForFunction(ff))
							{
								if (signal == addTerm.Name)
								{
									return ff;
								}
							}
						}
					}
				}
			}
			return null;
		}

		public override bool Equals(object obj)
		{
			// The "as" cast gives null for other types, so Equals returns false for them.
			return Equals(obj as CyPad);
		}

		public bool Equals(CyPad other)
		{
			// Pads are equal when their Numbers match, even if names or ports differ.
			return (other != null) && (other.Number == Number);
		}

		public override int GetHashCode()
		{
			// Hashing on Number alone keeps this consistent with Equals.
			return Number.GetHashCode();
		}


		internal void SaveXml(XmlWriter writer)
		{
			writer.WriteStartElement("pad");
			writer.WriteAttributeString("name", Name);
			writer.WriteAttributeString("number", "" + Number);
			// Only Port is checked, and pinId is written together with it.
			if (NOT_A_PORT_PIN != Port)
			{
				writer.WriteAttributeString("portId", "" + Port);
				writer.WriteAttributeString("pinId", "" + PortPin);
			}
			if (!string.IsNullOrEmpty(IOSupply))
			{
				writer.WriteAttributeString("ioSupplyPin", IOSupply);
			}
			// Power and ground pads repeat their own name as powerPadNames.
			if ((Function == CyPadType.PWR) || (Function == CyPadType.GND))
			{
				writer.WriteAttributeString("powerPadNames", Name);
			}
			// The flags are written as 16 hex digits; for example, a value of 5 becomes
			// "0x0000000000000005".
			writer.WriteAttributeString("capabilities", string.Format("0x{0:X16}", (ulong)IOCapabilities));
			foreach (var func in FixedFunctions)
			{
				func.SaveXml(writer);
				foreach (var alias in CyPin.GetAdditionalTermsForFunction(func))
				{
					// Each alias is written as a separate function element, copied with the alias
					// name, wire index and resource, after its primary function.
					func.CopyForSignal(alias.Name, alias.WireIdx, alias.Resource).SaveXml(writer);
				}
			}
			writer.WriteEndElement();
		}

        /// <summary>
        /// Null sorts first. When both pads are port pins they sort by port, then pin. Otherwise,
        /// or when port and pin are equal, Number decides, so P1[3] numbered 10 sorts before P2[0]
        /// numbered 4.
        /// </summary>
        public int CompareTo(CyPad other)
		{
			if (other == null)
			{
				return 1;
			}
			// Otherwise, sort by port then pin number if the pads are port pins.
			else if (this.IsPortPin && other.IsPortPin)
			{
				var result = Port.CompareTo(other.Port);
				if (result == 0)
				{
					result = PortPin.CompareTo(other.PortPin);
				}
				if (result != 0)
				{
					return result;
				}
			}
			return Number.CompareTo(other.Number);
		}
	}
}
