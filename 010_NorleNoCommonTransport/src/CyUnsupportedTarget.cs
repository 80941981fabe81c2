/*
 * Provides placeholder targets for devices that are found but cannot be used, plus a small SPI
 * transfer buffer. CyUnsupportedTarget keeps the channel, name and silicon id it is given and
 * reports CanUse as false. Initialize and UnInitialize only record or clear the handle, and
 * Startup returns an error. CyUnsupportedJtagTarget adds an instruction-register size and works
 * out its chain position on demand.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
	public abstract class CyUnsupportedTarget : ICyUsableTarget
	{
		private readonly IBrinoVexChannel m_channel;
		private readonly string m_name;
		private readonly UInt32 m_siliconId;

		public string DisplayName
		{
			get { return m_name; }
		}
		public string Description
		{
			get { return string.Format(resource.UnsupportedDeviceDesc, System.Windows.Forms.Application.ProductName); }
		}
		public string Serialize { get { return string.Empty; } }

		public IBrinoVexChannel Channel { get { return m_channel; } }
		public UInt32 SiliconID { get { return m_siliconId; } }

		/// <summary>
		/// The setter ignores its value, so the target can never be marked usable.
		/// </summary>
		public bool CanUse
		{ 
			get { return false; } 
			set { }
		}

		public Int64 Handle { get; private set;} 

		protected CyUnsupportedTarget(IBrinoVexChannel channel, string name, UInt32 siliconId)
		{
			m_channel = channel;
			m_name = name;
			m_siliconId = siliconId;

			// -1 marks the target as not initialized; UnInitialize restores it.
			Handle = -1;
		}

		public CyErr Initialize(Int64 handle)
		{
			Handle = handle;
			return CyErr.Ok;
		}

		public CyErr UnInitialize()
		{
			Handle = -1;
			return CyErr.Ok;
		}

		public CyErr Startup()
		{
			return new CyErr("Cannot call Startup on an UnknownTarget");
		}
	}

	public class CyUnsupportedJtagTarget : CyUnsupportedTarget, ICyJtagTarget
	{
		private readonly int m_irSize;
		private readonly int m_index;

		/// <summary>
		/// Hides the base Channel with a JTAG-typed view. The constructor only accepts an
		/// ICyJtagChannel, so the cast matches.
		/// </summary>
		protected ICyJtagChannel Channel
		{
			get { return base.Channel as ICyJtagChannel; }
		}

		public int InstrRegisterSize
		{
			get { return m_irSize; }
		}
		public int Index
		{
			// The constructor sets m_index to -1, so each read looks the index up in the channel's
			// JTAG chain.
			get { return m_index >= 0 ? m_index : CyJtagStateMachine.GetJTagIndex(Channel.JtagChain, this); }
		}

		public CyUnsupportedJtagTarget(ICyJtagChannel channel, string name, UInt32 siliconID, int irSize)
			: base(channel, name, siliconID)
		{
			m_irSize = irSize;
			m_index = -1;
		}

		public CyErr SoftReset()
		{
			return CyErr.Ok;
		}
	}

	public class CySpiPacket
	{
		public const int SS_SELECT = 10;
		private byte[] dataIn;
		public byte[] DataIn { get { return dataIn; } set { dataIn = value; } }
		private byte[] dataOut;
		public byte[] DataOut { get { return dataOut; } set { dataOut = value; } }

		/// <summary>
		/// DataIn and DataOut start zero-filled with the same length, Size.
		/// </summary>
		public CySpiPacket(int Size)
		{
			DataIn = new byte[Size];
			DataOut = new byte[Size];
		}
	}
}
