/*
 * Carries BrinoVex memory reads and writes over an I2C channel. ChannelConnect applies the stored
 * settings, enumerates devices, then takes and acquires the first target. ReadData and WriteData
 * then send packets to that target at the configured device address, putting a one- or two-byte
 * big-endian sub-address in front when sub-addressing is enabled. m_target is the shared state: it
 * stays null until ChannelConnect picks a target, and transfers return CommErrNoConnection while
 * it is null.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.DataTransfer
{
  public class CyI2cTransportHandler : IBrinoVexHandler
  {
    #region Constructors

    public CyI2cTransportHandler(ICyI2cChannel channel, CyI2cOptionsWrapper options)
    {
      m_channel = channel;
      m_options = options;
    }

    #endregion

    #region IBrinoVexHandler Members

    public BrinoVexOptions Options
    {
      get
      {
        return m_options;
      }
    }

    public int MaxTransferSize
    {
      get
      {
        return MAX_TRANSFER_SIZE;
      }
    }

    /// <summary>
    /// Gives 0 when sub-addressing is off or the size index is unrecognised, and otherwise 1 or 2.
    /// This is the same mapping ReadData and WriteData use when they build packets.
    /// </summary>
    public int MemoryOffsetSize
    {
      get
      {
        int size = 0;

        if (m_options.SupportSubAddress)
        {
          switch (m_options.SubAddressSize)
          {
            case SUBADDR_IDX_IGNORE:
              size = 0;
              break;
            case SUBADDR_IDX_1BYTE:
              size = 1;
              break;
            case SUBADDR_IDX_2BYTE:
              size = 2;
              break;
          }
        }

        return size;
      }
    }

    public string SummaryInfo
    {
      get
      {
        string summary = string.Empty;

        if (m_options != null)
        {
          summary = string.Format("I2C Address: {0}", m_options.Address);
        }

        return summary;
      }
    }

    /// <summary>
    /// Only the setting named i2cAddress, matched case-insensitively, is handled here: its value is
    /// parsed as an integer and stored as the device address, and a parse failure returns before
    /// the channel is touched. Every setting that gets past that step, i2cAddress included, is then
    /// forwarded to the channel when the channel implements ICyConfigurableChannel. Otherwise the
    /// call returns an error, even though a parsed address has already been stored. setting must
    /// not be null.
    /// </summary>
    public CyErr SetParameter(string protocol, string setting, string value)
    {
      var retVal = CyErr.Ok;

      if (string.Equals(setting.ToLowerInvariant(), "i2cAddress".ToLowerInvariant()))
      {
        int intVal;
        if (CyBasic.ParseIntegerStrict(value, out intVal))
        {
          m_options.Address = intVal;
        }
        else
        {
          retVal = new CyErr(string.Format("Unable to parse value: {0} to integer", value));
        }
      }

      if (retVal.IsOk)
      {
        var configurableChannel = m_channel as ICyConfigurableChannel;
        if (configurableChannel != null)
        {
          configurableChannel.SetParameter(protocol, setting, value);
          retVal = CyErr.Ok;
        }
        else
        {
          retVal = new CyErr("Channel is not configurable");
        }
      }

      return retVal;
    }

    /// <summary>
    /// ChannelConnect calls this first, and its result decides whether a target is looked up at
    /// all.
    /// </summary>
    public virtual CyErr ApplyProperties()
    {
      return m_channel.ApplyI2cSettings(m_options.Settings);
    }

    /// <summary>
    /// Devices are enumerated whatever the outcome of applying settings, but a target is taken only
    /// on success. It must be both an ICyI2cTarget and an ICyUsableTarget to be acquired. A
    /// settings failure is wrapped in CommErrConfiguring with its original message.
    /// </summary>
    public virtual CyErr ChannelConnect()
    {
      CyErr err = ApplyProperties();

      bool stateChanged;
      m_channel.EnumerateDevices(true, out stateChanged);
      if (err.IsOk)
      {
        try
        {
          // Any exception while fetching the first target leaves m_target null, which becomes
          // I2cSetupError below.
          System.Collections.Generic.IEnumerator<IBrinoVexTarget> e = m_channel.Targets.GetEnumerator();
          e.MoveNext();
          m_target = e.Current as ICyI2cTarget;
        }
        catch
        {
          m_target = null;
        }

        var usableTarget = m_target as ICyUsableTarget;
        if (usableTarget != null)
        {
          err = m_channel.Acquire(usableTarget);
        }
        else
        {
          err = new CyErr(NorleNo.Common.Transport.resource.I2cSetupError);
        }
      }
      else
      {
        err = new CyErr(string.Format(NorleNo.Common.Transport.resource.CommErrConfiguring, err.Message));
      }

      return err;
    }

    public virtual CyErr ChannelDisconnect()
    {
      CyErr err = CyErr.Ok;

      if (m_target != null)
      {
        err = m_channel.Unacquire((ICyUsableTarget)m_target);
      }

      return err;
    }

    /// <summary>
    /// data must already be at least size long, because the result is copied into it and the
    /// reference is never replaced. With index 1 or 2, the size-long buffer moves to memAddr and
    /// buf becomes the address bytes for the four-argument packet. Otherwise memAddr stays null and
    /// the three-argument packet carries the size-long buffer.
    /// </summary>
    public virtual CyErr ReadData(int addr, int size, ref byte[] data)
    {
      var err = CyErr.Ok;

      if (m_target != null)
      {
        var buf = new byte[size];
        byte[] memAddr = null;

        if (m_options.SupportSubAddress)
        {
          switch (m_options.SubAddressSize)
          {
            case SUBADDR_IDX_IGNORE:
              // data already has the correct values
              break;
            // High byte first: addr 0x1234 gives { 0x12, 0x34 } in 2-byte mode and { 0x34 } in
            // 1-byte mode.
            case SUBADDR_IDX_1BYTE:
              memAddr = buf;
              buf = new byte[] { ((byte)((uint)addr & 0xFF)) };
              break;
            case SUBADDR_IDX_2BYTE:
              memAddr = buf;
              buf = new byte[] { (byte)((uint)(addr & 0xff00) >> 8), (byte)((uint)addr & 0xff) };
              break;
            default:
              err = new CyErr(resource.CommErrConfiguration);
              break;
          }
        }

        if (err.IsOk)
        {
          var packet = (memAddr == null) ? new CyI2cPacket(m_options.Address, true, buf) : new CyI2cPacket(m_options.Address, true, buf, memAddr);

          err = m_channel.SendPacket(m_target, packet);

          if (err.IsOk && !packet.Ack)
          {
            err = new CyErr(NorleNo.Common.Transport.resource.I2cErrorPacketAck);
          }

          if (packet.Ack)
          {
            System.Array.Copy(packet.Result, data, size);
          }
        }
      }
      else
      {
        err = new CyErr(resource.CommErrNoConnection);
      }

      return err;
    }

    /// <summary>
    /// Index 0, or sub-addressing off, sends data as is. Indexes 1 and 2 prepend the address high
    /// byte first, so addr 0x0105 with { 0xAA } in 2-byte mode sends { 0x01, 0x05, 0xAA }. An
    /// unknown index sends nothing, and a missing acknowledge turns a successful send into
    /// I2cErrorPacketAck.
    /// </summary>
    public virtual CyErr WriteData(int addr, byte[] data)
    {
      var err = CyErr.Ok;

      if (m_target != null)
      {
        byte[] buf = null;

        if (m_options.SupportSubAddress)
        {
          switch (m_options.SubAddressSize)
          {
            case SUBADDR_IDX_IGNORE:
              buf = data;
              break;
            case SUBADDR_IDX_1BYTE:
              buf = new byte[data.Length + 1];
              buf[0] = (byte)addr;
              System.Array.Copy(data, 0, buf, 1, data.Length);
              break;
            case SUBADDR_IDX_2BYTE:
              buf = new byte[data.Length + 2];
              buf[0] = (byte)((addr & 0xFF00) >> 8);
              buf[1] = (byte)addr;
              System.Array.Copy(data, 0, buf, 2, data.Length);
              break;
            default:
              err = new CyErr(resource.CommErrNoConfiguration);
              break;
          }
        }
        else
        {
          buf = data;
        }

        if (err.IsOk)
        {
          var packet = new CyI2cPacket(m_options.Address, false, buf);
          err = m_channel.SendPacket(m_target, packet);

          if (err.IsOk && !packet.Ack)
          {
            err = new CyErr(resource.I2cErrorPacketAck);
          }
        }
      }
      else
      {
        err = new CyErr(resource.CommErrNoConnection);
      }

      return err;
    }

    #endregion

    #region Constants

    private const int MAX_TRANSFER_SIZE = 32;

    /// <summary>
    /// MemoryOffsetSize treats any other SubAddressSize value as no sub-address, while ReadData and
    /// WriteData return an error for it.
    /// </summary>
    private const int SUBADDR_IDX_IGNORE = 0;
    private const int SUBADDR_IDX_1BYTE = 1;
    private const int SUBADDR_IDX_2BYTE = 2;

    #endregion

    #region Members

    private ICyI2cChannel m_channel;
    private CyI2cOptionsWrapper m_options;
    private ICyI2cTarget m_target;

    #endregion
  }
}
