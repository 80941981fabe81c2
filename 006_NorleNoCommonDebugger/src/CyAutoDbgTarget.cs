/*
 * Exposes a debug target's part number, description, serialized name, silicon ID and byte order to
 * automation callers. The target is held only through a WeakReference, so this wrapper does not
 * keep it alive. Every property resolves the target through GetTarget and performs its read inside
 * SafeCallCustom.
 */
using NorleNo.JalneMex;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using NorleNo.Framework;
using System;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgTarget : CyAutoFwkBase, ICyAutoDbgTarget
    {
        public CyAutoDbgTarget(NorleNoFramework fwk, ICySupportedTarget target)
            : base(fwk)
        {
            // Only the weak reference is stored; the constructor keeps no strong copy of target.
            m_target = new WeakReference(target);
        }

        /// <summary>
        /// Binds to the main framework for callers that have no framework instance of their own.
        /// </summary>
        public CyAutoDbgTarget(ICySupportedTarget target)
            : this(NorleNoFramework.MainFramework, target)
        {
        }

        internal ICySupportedTarget GetTarget()
        {
            // Hands the weak reference to Strong together with the error text used when the target
            // can no longer be reached.
            return Strong<ICySupportedTarget>(m_target, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public string PartName
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    ICySupportedTarget target = GetTarget();
                    return target.Device.PartNumber;
                });
            }
        }

        public string Description
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    ICySupportedTarget target = GetTarget();
                    return target.Description;
                });
            }
        }

        public string SerializeName
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    ICySupportedTarget target = GetTarget();
                    return target.Serialize;
                });
            }
        }

        public uint SiliconID
        {
            get
            {
                return SafeCallCustom<uint>(delegate
                {
                    ICySupportedTarget target = GetTarget();
                    return target.CypressSiliconID;
                });
            }
        }

        public bool IsLittleEndian
        {
            get
            {
                return SafeCallCustom<bool>(delegate
                {
                    ICySupportedTarget target = GetTarget();
                    // Only LSB encoding counts as little-endian; any other CyDataEncoding value
                    // yields false.
                    if (target.Endian == CyDataEncoding.LSB)
                    {
                        return true;
                    }
                    return false;
                });
            }
        }

        private WeakReference m_target;
    }
}
