using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger.Properties;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Interface to manage a single, supported embedded target hardware.
    /// Contains information on the hardware architecture and the memory layout of the hardware.
    /// This interface is extended into a proper IDebuggerTarget upon project construction.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces",
        Justification = "To be filled by the debugger at a later date.")]
    public interface ICySupportedTarget : ICyUsableTarget, IBrinoVexTarget
    {
        /// <summary>
        /// The device's running state.
        /// </summary>
        CyRsltOrErr<Boolean> IsRunning { get; }

        /// <summary>
        /// The hardware architecture of the target.
        /// </summary>
        ICyDeviceHardware Hardware { get; }

        /// <summary>
        /// The device object, contains the supported architectures
        /// and various RDL information about the target.
        /// </summary>
        ICyDcDevice Device { get; }

        /// <summary>
        /// The endian of the target.
        /// </summary>
        CyDataEncoding Endian { get; set; }

        /// <summary>
        /// The silicon ID of the target.
        /// </summary>
        UInt32 CypressSiliconID { get; }

        /// <summary>
        /// Determines the running state of the target, and may halt
        /// or resume the device.
        /// </summary>
        /// <param name="state">The requested target run state.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr SetRunState( CyDeviceState state );

        /// <summary>
        /// If supported (e.g. drivers are loaded),
        /// retrieves the current revision of the chip.
        /// </summary>
        /// <param name="revision">The current revision of the chip.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr GetSiliconRevision( out CyDcSiliconRev revision );

        /// <summary>
        /// Attempts to enumerate the target and attach to it.
        /// </summary>
        /// <param name="targetInvalidated">
        /// Whether the target was invalidated or not as the result of a PostPortAcquire.
        /// True if the target was invalidated; False if the target was known and validated.
        /// If true, the caller should repopulate the silicon IDs before calling Acquire().
        /// </param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr PostPortAcquireInitialize( out Boolean targetInvalidated );

        /// <summary>
        /// Read a block of memory from the target.
        /// </summary>
        /// <param name="readAddr">The physical address at which to start reading.</param>
        /// <param name="readLen">The length in bytes of the block to read.</param>
        /// <param name="buf">Outgoing read buffer.</param>
        /// <param name="accessSize">The memory access size in bytes to use for the read operation.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr ReadMem( uint readAddr, uint readLen, out byte[] buf, int accessSize = 0 );

        /// <summary>
        /// Write a block of memory to the target.
        /// </summary>
        /// <param name="writeAddr">The physical address at which to start writing.</param>
        /// <param name="writeBuf">The buffer to write.</param>
        /// <param name="accessSize">The memory access size in bytes to use for the write operation.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr WriteMem( uint writeAddr, byte[] writeBuf, int accessSize = 0 );

        /// <summary>
        /// Read the contents of the general purpose register specified.
        /// </summary>
        /// <param name="regNum">The register to read.</param>
        /// <param name="buf">The outgoing buffer containing the read data.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr ReadSingleRegister( uint regNum, out byte[] buf );

        /// <summary>
        /// Write the contents of the general purpose register specified.
        /// </summary>
        /// <param name="regNum">The register to write to.</param>
        /// <param name="buf">The buffer to write to the register.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr WriteSingleRegister( uint regNum, byte[] buf );

        /// <summary>
        /// Read and retrieve the value of one or more registers from the device.
        /// </summary>
        /// <param name="buf">
        /// The outgoing buffer containing all register values.
        /// Contains <see cref="NorleNo.Common.Base.CyRegister.NonArchNumRegs"/>
        /// values (PC or general registers).
        /// </param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr ReadAllRegisters( out byte[] buf );

        /// <summary>
        /// Writes the value of one or more registers to the device.
        /// </summary>
        /// <param name="writeBuf">
        /// The buffer containing all register values to write.
        /// The buffer should contain <see cref="NorleNo.Common.Base.CyRegister.NonArchNumRegs"/>
        /// values (PC or general registers).
        /// </param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr WriteAllRegisters( byte[] writeBuf );

        /// <summary>
        /// Insert a breakpoint in the device.
        /// </summary>
        /// <param name="type">The type of breakpoint.</param>
        /// <param name="address">The physical address at which to insert the breakpoint.</param>
        /// <param name="length">The length of the breakpoint in bytes.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr InsertBreakpoint( CyHardwareBreakpointType type, CyDebugAddress address, uint length );

        /// <summary>
        /// Remove a breakpoint from the device.
        /// </summary>
        /// <param name="type">The type of breakpoint.</param>
        /// <param name="address">The physical address at which to remove the breakpoint.</param>
        /// <param name="length">The length of the breakpoint in bytes.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr RemoveBreakpoint( CyHardwareBreakpointType type, CyDebugAddress address, uint length );

        /// <summary>
        /// Retrieve the halt reason, if any, from a halted device.
        /// </summary>
        /// <param name="reason">A pair expressing the reason and address of the halt.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr GetHaltReason( out CyPair<CyHaltReason, CyDebugAddress> reason );

        /// <summary>
        /// Resets the target device. This may re-enumerate the target device.
        /// When the method call returns, the chip may not be fully prepared to debug if the port has been
        /// reset. The caller should follow this call with a call to PostResetInitialize, in order to
        /// complete all post-reset fixups to prepare the target for debugger use.
        /// </summary>
        /// <param name="target">
        /// The target object, post-reset. Caller should release all reference to the old target.
        /// </param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr Reset( ref ICySupportedTarget target );

        /// <summary>
        /// Completes the post-reset fixups to prepare the device for debug. Typically,
        /// if the device was reset using the reset sequence included as part of this device class, and the
        /// reset option ultimately re-enumerated the target, then this function should complete all post-reset
        /// fixups to prepare the target for debugging.
        /// </summary>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr PostResetInitialize();

        /// <summary>
        /// Sets the breakpoint details for the target.
        /// </summary>
        /// <param name="setAddress">Physical address to set the breakpoint interrupt instruction.</param>
        /// <param name="fixupAddress">Logical address where SBReg lives.</param>
        /// <param name="mask">Bitmask for enabling breakpoints to pass through.</param>
        /// <returns>An error object, if an error occurs.</returns>
        CyErr SetBreakpointDetails( CyDebugAddress setAddress, CyDebugAddress fixupAddress, byte mask );

        ///<summary>
        ///Creates an object containing the CyAutoDbgTarget API
        /// for this Supported Target object
        ///</summary>
        NorleNo.JalneMex.ICyAutoDbgTarget CreateAutomationProxy();

        /// <summary>
        /// Per-target user options
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        Int32 NumBreakpoints { get; }

        /// <summary>
        /// Per-target user options
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        Int32 NumWatchpoints { get; }

        /// <summary>
        /// Per-target user options
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        Boolean ExitDebugStateAfterProgram { get; }
    }
}

namespace NorleNo.Common.Debugger.Properties
{
    /// <summary>
    /// Warning level for use when software breakpoints are inserted.
    /// </summary>
    public enum CySwBreakpointWarnLevel
    {
        /// <summary>Never warn the user if a software breakpoint is inserted.</summary>
        NEVER,
        /// <summary>Warn the user if the first software breakpoint is inserted.</summary>
        ON_FIRST,
        /// <summary>Warn the user if every software breakpoint is inserted.</summary>
        ON_EACH,
    }

    /// <summary>
    /// The interface to get and set radix preferences.
    /// </summary>
    public interface ICyRadixPreference
    {
        /// <summary>
        /// Gets the default radix name for display purposes.
        /// </summary>
        String DefaultRadixName { get; }

        /// <summary>
        /// Gets and sets the default radix.
        /// </summary>
        CyAutoDbgRadix DefaultRadix { get; set; }

        /// <summary>
        /// Event to notify when a new default radix is in effect.
        /// </summary>
        /// <seealso cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/>
        /// <seealso cref="System.ComponentModel.PropertyChangedEventHandler"/>
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
