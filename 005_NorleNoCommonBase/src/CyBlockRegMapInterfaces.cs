/*
 * Declares the access kinds of a register and a container of block instances that can add
 * sub-blocks and look up elements by full name. It also declares a visitor pair: a visitable
 * element's Visit takes an ICyBlockRegMapVisitor, which has one overload for each of six element
 * kinds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    [Guid("0DA96E3B-0964-448c-8D0F-9F8CB16C76E0")]
    [CyTypeMapper]
    public enum CyRegisterAccess
    {
        R,
        W,
        RW,
        RCLR,
        RCLRW,
        RWCLR,
        RWOCLR,
        RWOSET,
        RWZCLR,
    }

    // ------------------------------------------------------------------------
    public interface ICyBlockContainer
    {
        string FullName
        {
            get;
        }

        IEnumerable<CyBlockInst> Blocks
        {
            get;
        }

        CyErr AddSubBlock(CyBlockInst subBlock);
        CyBlockElement GetElementByFullName(string fullName);
    }

    // ------------------------------------------------------------------------
    public interface ICyBlockRegMapVisitable
    {
        void Visit(ICyBlockRegMapVisitor visitor);
    }

    // ------------------------------------------------------------------------
    public interface ICyBlockRegMapVisitor
    {
        /// <summary>
        /// The argument's static type decides, by overload resolution, which of these Visit methods
        /// is called.
        /// </summary>
        void Visit(CyBlockRegMap blockRegMap);
        void Visit(CyBlockInst blockInst);
        void Visit(CyRegister register);
        void Visit(CyRegField regField);
        void Visit(CyRegFieldValue regFieldValue);
        void Visit(CyMemory memory);
    }
}
