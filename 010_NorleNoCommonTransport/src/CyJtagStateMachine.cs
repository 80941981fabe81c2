/*
 * Produces the bit stream for one JTAG scan on a chain of targets. TransitionTo gives the TAP
 * state paths, and GetChainPlacement counts the devices and instruction-register bits on each side
 * of the chosen target. GenerateJtagData packs path bits, padding and packet data into bytes of
 * four clock slots each, with the path bit in the high nibble and the data bit in the low one. The
 * caller's tracked state is passed by ref and left at RUN_TEST_IDLE, so consecutive calls continue
 * from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Transport
{
  public static class CyJtagStateMachine
  {
    public static readonly CyJtagPacket ResetPacket = new CyJtagPacket(CyJtagState.TEST_LOGIC_RESET, 0, 0, new bool[] { });

    const bool H = true;
    const bool L = false;
    const int BYTE_SIZE = 8;
    const int NIBBLE_SIZE = 4;
    const int JTAG_QUANTA = 16;
    const byte HIGH_IDENT = 1;
    const byte LOW_IDENT = 0;

    /// <summary>
    /// Returns the TMS levels, one per clock, that walk the TAP controller from oldState to
    /// newState; SHIFT targets stop on the Shift state itself. Pairs not listed, including a
    /// newState of UNKNOWN, give an empty array.
    /// </summary>
    public static bool[] TransitionTo(CyJtagState oldState, CyJtagState newState)
    {
      var path = new bool[] { }; // null path

      switch (newState)
      {
        case CyJtagState.TEST_LOGIC_RESET:
          path = new bool[5] 
          {
            H, H, H, H, H
          };
          break;
        case CyJtagState.RUN_TEST_IDLE:
          switch (oldState)
          {
            case CyJtagState.TEST_LOGIC_RESET:
            case CyJtagState.RUN_TEST_IDLE:
              path = new bool[] {
                L
              };
              break;
            case CyJtagState.UNKNOWN:
              path = new bool[6] { // reset
                H, H, H, H, H, L,
              };
              break;
            case CyJtagState.SHIFT_DR:
              path = new bool[3] {
                H, H, L,
              };
              break;
            case CyJtagState.SHIFT_IR:
              path = new bool[3] {
                H, H, L,
              };
              break;
            default:
              break;
          }
          break;
        case CyJtagState.SHIFT_DR:
          switch (oldState)
          {
            case CyJtagState.TEST_LOGIC_RESET:
              path = new bool[] {
                L, H, L, L
              };
              break;
            case CyJtagState.RUN_TEST_IDLE:
              path = new bool[] {
                H, L, L
              };
              break;
            case CyJtagState.UNKNOWN:
              path = new bool[] { // reset, Run-Test/Idle, Select-DR-Scan, Capture-DR
                H, H, H, H, H, L, H, L, L
              };
              break;
            case CyJtagState.SHIFT_DR:
            case CyJtagState.SHIFT_IR:
              path = new bool[] { // Update, Select-DR-Scan, Capture-DR
                H, H, H, L, L
              };
              break;
            default:
              break;
          }
          break;
        case CyJtagState.SHIFT_IR:
          switch (oldState)
          {
            case CyJtagState.TEST_LOGIC_RESET:
              path = new bool[] {
                L, H, H, L, L
              };
              break;
            case CyJtagState.RUN_TEST_IDLE:
              path = new bool[] {
                H, H, L, L
              };
              break;
            case CyJtagState.UNKNOWN:
              path = new bool[] { // reset, Run-Test/Idle, Select-DR-Scan, Select-IR-Scan, Capture-IR
                H, H, H, H, H, L, H, H, L, L
              };
              break;
            case CyJtagState.SHIFT_DR:
            case CyJtagState.SHIFT_IR:
              path = new bool[] { // Update, Select-DR-Scan, Select-IR-Scan, Capture-IR
                H, H, H, H, L, L
              };
              break;
            default:
              break;
          }
          break;
        default:
          break;
      }
      return path;
    }

    /// <summary>
    /// Targets enumerated before position index count as pre, and those after it count as post;
    /// each adds its InstrRegisterSize to the matching IR total. Example: IR sizes 4, 5, 6 with
    /// index 1 give preDevices 1, preIRbits 4, postDevices 1, postIRbits 6. Returns false when
    /// index is never reached, and then every target has been counted as pre.
    /// </summary>
    public static bool GetChainPlacement(IEnumerable<ICyJtagTarget> targets, int index,
                out int preDevices, out int preIRbits, out int postDevices, out int postIRbits)
    {
      bool bBefore = false;
      int count = -1;
      preDevices = preIRbits = postDevices = postIRbits = 0;
      foreach (var target in targets)
      {
        count = count + 1;
        if (count == index)
        {
          bBefore = true;
          continue;
        }
        if (!bBefore)
        {
          preDevices = preDevices + 1;
          preIRbits = preIRbits + target.InstrRegisterSize;
        }
        else
        {
          postDevices = postDevices + 1;
          postIRbits = postIRbits + target.InstrRegisterSize;
        }
      }
      return bBefore;
    }

    public static int GetJTagIndex(IEnumerable<ICyJtagTarget> targets, ICyJtagTarget target)
    {
      int count = 0;
      foreach (var cur in targets)
      {
        if (target == cur)
        {
          return count;
        }
        count = count + 1;
      }
      return -1;
    }

    /// <summary>
    /// Each output byte holds four slots. When the slot counter reaches four, it wraps to zero and
    /// the byte index advances; starting at idx -1 and bit 4 makes the first call land on byte 0,
    /// slot 0.
    /// </summary>
    static private void ShouldSetNextJtagByte(ref int bit, ref int idx)
    {
      if (NIBBLE_SIZE == bit)
      {
        bit = 0;
        idx = idx + 1;
      }
    }

    /// <summary>
    /// Stream order is: path into instr.State, post padding, packet data, pre padding, then the
    /// path back to RUN_TEST_IDLE. offset receives the slot where the target's own data starts.
    /// </summary>
    public static byte[] GenerateJtagData(IEnumerable<ICyJtagTarget> targets, int index, CyJtagPacket instr, ref CyJtagState oldState, out int offset)
    {
      bool[] topath = TransitionTo(oldState, instr.State);
      bool[] backpath = TransitionTo(instr.State, CyJtagState.RUN_TEST_IDLE);
      oldState = CyJtagState.RUN_TEST_IDLE;
      int preDevices, preIRbits, postDevices, postIRbits;
      GetChainPlacement(targets, index, out preDevices, out preIRbits, out postDevices, out postIRbits);
      // Slot count: one per path, data and padding bit, with at least one data slot, less one
      // because the first backpath bit shares the last shifted slot. Example: RUN_TEST_IDLE to
      // SHIFT_DR (3 slots), 8 data bits, back to idle (3), one pre device gives 3+8+3-1+1 = 14
      // slots. Doubling gives 28 bits, which rounds to 32, so the result is 4 bytes.
      int length = topath.Length + Math.Max(1, instr.Data.Length) + backpath.Length - 1;
      length += (instr.State == CyJtagState.SHIFT_IR) ? (preIRbits + postIRbits) : (preDevices + postDevices);
      length *= 2;
      if (length % JTAG_QUANTA != 0)
      {
        length += (JTAG_QUANTA - (length % JTAG_QUANTA));
      }
      var data = new byte[length / BYTE_SIZE];
      Array.Clear(data, 0, data.Length);

      var i = -1;
      int bit = NIBBLE_SIZE;
      for (int j = 0; j < topath.Length; ++j)
      {
        ShouldSetNextJtagByte(ref bit, ref i);
        // Path bits go into the high nibble, so slot 0 sets bit 4 and slot 3 sets bit 7. The data
        // nibble stays zero while moving between states.
        data[i] |= (byte)((topath[j] ? HIGH_IDENT : LOW_IDENT) << ((bit + NIBBLE_SIZE) % BYTE_SIZE));
        ++bit;
      }

      // Padding for the other devices fills only the low nibble. In an IR scan, each device gets
      // its instruction-register width of ones; in a DR scan, each device gets a single zero slot.
      if (instr.State == CyJtagState.SHIFT_IR)
      {
        for (int j = 0; j < postIRbits; ++j)
        {
          ShouldSetNextJtagByte(ref bit, ref i);
          data[i] |= (byte)(HIGH_IDENT << bit);
          ++bit;
        }
      }
      else
      {
        for (int j = 0; j < postDevices; ++j)
        {
          ShouldSetNextJtagByte(ref bit, ref i);
          data[i] |= (byte)(0 << bit);
          ++bit;
        }
      }
      for (int j = 0; j < instr.Data.Length; ++j)
      {
        ShouldSetNextJtagByte(ref bit, ref i);
        data[i] |= (byte)((instr.Data[j] ? HIGH_IDENT : LOW_IDENT) << (bit % BYTE_SIZE));
        ++bit;
      }
      if (instr.State == CyJtagState.SHIFT_IR)
      {
        for (int j = 0; j < preIRbits; ++j)
        {
          ShouldSetNextJtagByte(ref bit, ref i);
          data[i] |= (byte)(1 << bit);
          ++bit;
        }
      }
      else
      {
        for (int j = 0; j < preDevices; ++j)
        {
          ShouldSetNextJtagByte(ref bit, ref i);
          data[i] |= (byte)(0 << bit);
          ++bit;
        }
      }

      // The first backpath bit is ORed into the high nibble of the last filled slot (bit - 1).
      // This way the step out of the Shift state happens on the same clock as the last shifted
      // bit, and the remaining backpath bits take new slots.
      data[i] |= (byte)((backpath[0] ? HIGH_IDENT : LOW_IDENT) << ((bit - 1 + NIBBLE_SIZE) % BYTE_SIZE));
      for (int j = 1; j < backpath.Length; ++j)
      {
        ShouldSetNextJtagByte(ref bit, ref i);
        data[i] |= (byte)((backpath[j] ? HIGH_IDENT : LOW_IDENT) << ((bit + NIBBLE_SIZE) % BYTE_SIZE));
        ++bit;
      }
      var offsetorg = (instr.State == CyJtagState.SHIFT_IR) ? postIRbits : postDevices;
      // In the example above, 3 path slots plus 0 post slots give an offset of 3.
      offset = topath.Length + offsetorg;
      return data;
    }
  }
}
