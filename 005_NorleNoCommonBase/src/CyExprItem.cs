/*
 * Holds one expression string with its declared type and, once evaluated, a typed result value,
 * and applies operators to that result in place. An evaluator stores a result with SetValue, which
 * marks the item evaluated and converts the value to the declared type, or to the error type when
 * it is given a CyErr. Arithmetic, shift and numeric comparison operators go through DispatchOp,
 * which picks a float, unsigned or signed path by looking at both operands' value types. Logical,
 * string and conditional operators convert their operands directly. Every operator leaves an
 * existing error unchanged and lets an error in the right operand replace the left one, so errors
 * flow through to later expressions.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    //=========================================================================
    // An individual expression component and its associated data.
    //
    // N.B. the debugger display line is very helpful. Evaluate the CyExprItem
    // object in the immediate window to see its value in a human readable
    // printable form.
    //=========================================================================
    [DebuggerDisplay("{ToString()}")]
    public class CyExprItem
    {
        #region Properties

        /// <summary>
        /// The expression text. Assigning it clears the evaluated flag but keeps the old value and
        /// value type, so code must check IsEvaluated before it trusts the stored value after a
        /// change.
        /// </summary>
        public string Expression
        {
            get
            {
                return m_expr;
            }

            set
            {
                // Clear the IsEvaluated flag. The caller
                // will repopulate this with a new evaluated
                // value and type
                m_isEvaluated = false;
                m_expr       = value;
            }
        }

        /// <summary>
        /// True from SetValue until Expression is assigned or ForceReevaluate runs. Morph and the
        /// operators never change it, so an item changed by an operator keeps whatever flag
        /// SetValue left.
        /// </summary>
        public bool IsEvaluated
        {
            get
            {
                return m_isEvaluated;
            }
        }

        /// <summary>
        /// Set only by the three-argument constructor; the two-argument constructor leaves it
        /// false.
        /// </summary>
        public bool UseInterpolation
        {
            get
            {
                return m_useInterpolation;
            }
        }

        /// <summary>
        /// The declared type given at construction. SetValue converts any non-error result to it,
        /// and TypeMgr is reached through it.
        /// </summary>
        public CyExprType ExprType
        {
            get
            {
                return m_exprType;
            }
        }

        /// <summary>
        /// The type of the current value. It is null until SetValue or Morph runs, and the getters
        /// and operators read its Kind or flags, so calling them on an item that was never set
        /// throws a NullReferenceException.
        /// </summary>
        public CyExprType ValueType
        {
            get
            {
                return m_valueType;
            }
        }

        /// <summary>
        /// The type manager that owns the declared type. It supplies the fixed target types (bool,
        /// float, string, error, int and the sized integers) that the getters and operators convert
        /// through.
        /// </summary>
        public CyExprTypeMgr TypeMgr
        {
            get
            {
                return ExprType.TypeMgr;
            }
        }

        /// <summary>
        /// DispatchOp checks this on both operands. When it is true, the whole operation goes to
        /// FloatOp, even if the other operand is unsigned. It needs ValueType to be set, and it
        /// casts the stored value to string whenever the value type is a string type.
        /// </summary>
        private bool IsFloatLikeString
        {
            get
            {
                // When dealing with binary operators, floats are contagious.
                // In other words, if you have an int and a float, then you'll
                // get a float as the result.
                //
                // This logic also applies to strings, with one small twist:
                // if you have any string that looks like a float, you have
                // to treat it as a float, just like for floats, e.g.
                // int + "3.14" is a float but int + "3" is an int.
                if (ValueType.IsStringType &&
                    (CyExprType.GetStringType((string)m_value) == CyExprStringType.FLOAT))
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Public Operations

        /// <summary>
        /// Chains to the two-argument constructor first, so the interpolation flag is the only
        /// field set here.
        /// </summary>
        public CyExprItem ( CyExprType type, string expression, bool useInterpolation )
           : this(type, expression)
        {
            m_useInterpolation = useInterpolation;
        }

        /// <summary>
        /// Starts unevaluated with no value type and no value. SetValue or Morph must run before
        /// any getter or operator, because they read ValueType.
        /// </summary>
        public CyExprItem(CyExprType type, string expression)
        {
            m_exprType    = type;
            m_expr        = expression;
            m_valueType   = null;
            m_value       = null;
            m_isEvaluated = false;
        }

        /// <summary>
        /// Clears only the evaluated flag. The stored value and value type stay, so ToString stops
        /// printing the value while the operators still use it.
        /// </summary>
        public void ForceReevaluate ()
        {
            m_isEvaluated = false;
        }

        /// <summary>
        /// Returns the stored bool directly when the value kind is BOOL. Any other kind goes
        /// through the bool type's converter. QMarkColon calls this to choose its branch.
        /// </summary>
        public bool GetValueAsBool()
        {
            if (ValueType.Kind == CyExprKind.BOOL)
            {
                return ((bool)m_value);
            }
            else
            {
                return ((bool)TypeMgr.BoolType.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Returns null when the item is unevaluated, holds an error, or is given a type that is
        /// not an enum type. With no type, an ENUM-kind value is returned as stored. With an enum
        /// type, the value is always converted through that type, even if it already holds an enum.
        /// With no type and a non-enum value, the result is null. The IsEvaluated check comes
        /// first, so this is the one getter that is safe to call before a value exists.
        /// </summary>
        public CyExprEnumValue GetValueAsEnum ( CyExprType enumType )
        {
            // Make sure it's not an error type or unevaluated, otherwise will cause
            // conversion crash.
            if ( !IsEvaluated || ValueType.IsErrorType || ( ( enumType != null ) && !enumType.IsEnumType ) )
            {
                return ( null );
            }

            if ( ( ValueType.Kind == CyExprKind.ENUM ) && ( enumType == null ) )
            {
                return ( (CyExprEnumValue)m_value );
            }
            else if ( enumType != null )
            {
                return ( (CyExprEnumValue)( enumType.ConvertValue ( m_value ) ) );
            }
            else
            {
                return ( null );
            }
        }

        /// <summary>
        /// A stored error is returned as is; any other value goes through the error type's
        /// converter.
        /// </summary>
        public CyErr GetValueAsError()
        {
            if (ValueType.IsErrorType)
            {
                return ((CyErr)m_value);
            }
            else
            {
                return ((CyErr)TypeMgr.ErrorType.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// A FLOAT-kind value is unboxed as a double; every other kind is converted through the
        /// float type.
        /// </summary>
        public double GetValueAsFloat()
        {
            if (ValueType.Kind == CyExprKind.FLOAT)
            {
                return ((double)m_value);
            }
            else
            {
                return ((double)TypeMgr.FloatType.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Each getter tests only its own kind. INT and INT32 are separate kinds, so an INT32 value
        /// read here still goes through the int type's converter.
        /// </summary>
        public int GetValueAsInt()
        {
            if (ValueType.Kind == CyExprKind.INT)
            {
                return ((int)m_value);
            }
            else
            {
                return ((int)TypeMgr.IntType.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Only an INT32-kind value is unboxed directly; any other kind, INT included, goes through
        /// the 32-bit type's converter.
        /// </summary>
        public int GetValueAsInt32()
        {
            if (ValueType.Kind == CyExprKind.INT32)
            {
                return ((int)m_value);
            }
            else
            {
                return ((int)TypeMgr.Int32Type.ConvertValue(m_value));
            }
        }

        public uint GetValueAsUInt32()
        {
            if (ValueType.Kind == CyExprKind.UINT32)
            {
                // Unboxing in C# needs the exact boxed type, so a UINT32-kind value must really be
                // stored as a boxed uint or this cast throws InvalidCastException.
                return ((uint)m_value);
            }
            else
            {
                return ((uint)TypeMgr.UInt32Type.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Same pattern for signed 8-bit values: direct unbox for INT8, otherwise the manager's
        /// 8-bit type converts.
        /// </summary>
        public sbyte GetValueAsInt8()
        {
            if (ValueType.Kind == CyExprKind.INT8)
            {
                return ((sbyte)m_value);
            }
            else
            {
                return ((sbyte)TypeMgr.Int8Type.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Unsigned 8-bit counterpart: only a UINT8-kind value is unboxed as a byte.
        /// </summary>
        public byte GetValueAsUInt8()
        {
            if (ValueType.Kind == CyExprKind.UINT8)
            {
                return ((byte)m_value);
            }
            else
            {
                return ((byte)TypeMgr.UInt8Type.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Signed 16-bit getter; INT16 unboxes directly and other kinds convert.
        /// </summary>
        public short GetValueAsInt16()
        {
            if (ValueType.Kind == CyExprKind.INT16)
            {
                return ((short)m_value);
            }
            else
            {
                return ((short)TypeMgr.Int16Type.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Unsigned 16-bit getter; UINT16 unboxes directly and other kinds convert.
        /// </summary>
        public ushort GetValueAsUInt16()
        {
            if (ValueType.Kind == CyExprKind.UINT16)
            {
                return ((ushort)m_value);
            }
            else
            {
                return ((ushort)TypeMgr.UInt16Type.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Returns the raw stored object with no conversion. The numeric error paths and QMarkColon
        /// use it to copy another item's value into this one.
        /// </summary>
        public object GetValueAsObject()
        {
            return m_value;
        }

        /// <summary>
        /// Returns the stored string only when it is non-null and its kind is STRING. A null value,
        /// or a value of any other kind, goes through the string type's converter. Every string
        /// comparison and StringConcat reads both operands through this.
        /// </summary>
        public string GetValueAsString()
        {
            if ((m_value != null) &&
                (ValueType.Kind == CyExprKind.STRING))
            {
                return ((string)m_value);
            }
            else
            {
                return (string)(TypeMgr.StringType.ConvertValue(m_value));
            }
        }

        /// <summary>
        /// Records an evaluator's result. It marks the item evaluated, then stores a CyErr under
        /// the error type and any other object converted to the declared expression type.
        /// </summary>
        public void SetValue(object o)
        {
            m_isEvaluated = true;

            if (o is CyErr)
            {
                Morph(TypeMgr.ErrorType, o);
            }
            else
            {
                Morph(m_exprType, o);
            }
        }

        /// <summary>
        /// Replaces the value type and the value together. The new value is always the output of
        /// the new type's converter, never the raw argument. The evaluated flag is not touched.
        /// Most operator results are stored through here.
        /// </summary>
        public void Morph(CyExprType type, object o)
        {
            m_valueType = type;
            m_value     = m_valueType.ConvertValue(o);
        }

        /// <summary>
        /// Converts the current value to another type in place.
        /// </summary>
        public void Cast(CyExprType type)
        {
            // Errors can't be cast so they just propagate to following expressions
            if (!ValueType.IsErrorType)
            {
                Morph(type, m_value);
            }
        }

        /// <summary>
        /// The operations the three numeric paths share. Each path switches on this and sets its
        /// own result type per case, with BoolType for the six comparisons.
        /// </summary>
        private enum CyIntFloatOps
        {
            ADD,
            SUB,
            MULT,
            DIV,
            MOD,
            NEG,
            EQ,
            NE,
            GT,
            LT,
            GE,
            LE,
            LSH,
            RSH
        }

        /// <summary>
        /// Signed path. Both values are converted through the 32-bit int type, so an operand of
        /// another kind, such as a bool or an integer-looking string, is converted first.
        /// Arithmetic results are typed Int32Type, comparisons BoolType and shifts IntType.
        /// Example: 7 DIV 2 stores 3; 7 MOD 0 becomes a "Divide by zero" error.
        /// </summary>
        private void IntOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType t = null;

            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                Morph(other.ValueType, other.GetValueAsObject());
            }
            else
            {
                // This item's value is converted here, without changing its stored form. For NEG,
                // other is null, so v2 stays 0 and is never read.
                int v1 = (int)TypeMgr.Int32Type.ConvertValue(m_value);
                int v2 = 0;
                object o = null;

                // "other" will be null if we're negating this operator
                if (other != null)
                {
                    v2 = (int)TypeMgr.Int32Type.ConvertValue(other.m_value);
                }

                switch (op)
                {
                case CyIntFloatOps.ADD:
                    t = TypeMgr.Int32Type;
                    // Plain int arithmetic, which wraps in an unchecked context; for example,
                    // int.MaxValue + 1 gives int.MinValue.
                    o = v1 + v2;
                    break;
                case CyIntFloatOps.SUB:
                    t = TypeMgr.Int32Type;
                    o = v1 - v2;
                    break;
                case CyIntFloatOps.MULT:
                    t = TypeMgr.Int32Type;
                    o = v1 * v2;
                    break;
                case CyIntFloatOps.DIV:
                    // Checked before dividing because integer division by zero throws
                    // DivideByZeroException in C#. The item becomes an error and returns early,
                    // which skips the final Morph.
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.Int32Type;
                        // Integer division truncates toward zero, so -7 / 2 gives -3.
                        o = v1 / v2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.Int32Type;
                        // The remainder takes the dividend's sign, so -7 % 2 gives -1.
                        o = v1 % v2;
                    }
                    break;
                case CyIntFloatOps.NEG:
                    t = TypeMgr.Int32Type;
                    o = -v1;
                    break;
                case CyIntFloatOps.EQ:
                    t = TypeMgr.BoolType;
                    o = (v1 == v2);
                    break;
                case CyIntFloatOps.NE:
                    t = TypeMgr.BoolType;
                    o = !(v1 == v2);
                    break;
                case CyIntFloatOps.GT:
                    t = TypeMgr.BoolType;
                    o = (v1 > v2);
                    break;
                case CyIntFloatOps.LT:
                    t = TypeMgr.BoolType;
                    o = (v1 < v2);
                    break;
                case CyIntFloatOps.GE:
                    t = TypeMgr.BoolType;
                    o = (v1 >= v2);
                    break;
                case CyIntFloatOps.LE:
                    t = TypeMgr.BoolType;
                    o = (v1 <= v2);
                    break;
                case CyIntFloatOps.LSH:
                    // A negative shift count turns the item into an error instead of shifting.
                    if (v2 < 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Shift by a negative number is not supported"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        // C# masks an int shift count to its low five bits, so 1 << 33 gives 2,
                        // not 0.
                        o = v1 << v2;
                    }
                    break;
                case CyIntFloatOps.RSH:
                    if (v2 < 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Shift by a negative number is not supported"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        o = v1 >> v2;
                    }
                    break;
                }

                // Reached by every case that did not return early. Each member of the enum has a
                // case here, so t and o are set by this point.
                Morph(t, o);
            }
        }

        /// <summary>
        /// Unsigned path, chosen when either operand is unsigned and neither is float or
        /// float-like. Both values are converted through the 32-bit unsigned type. Arithmetic and
        /// shift results are stored under IntType and comparisons under BoolType. NEG always ends
        /// in an error here.
        /// </summary>
        private void UIntOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType t = null;

            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                Morph(other.ValueType, other.GetValueAsObject());
            }
            else
            {
                uint v1 = (uint)TypeMgr.UInt32Type.ConvertValue(m_value);
                uint v2  = 0;
                object o = null;

                // "other" will be null if we're negating this operator
                if (other != null)
                {
                    v2 = (uint)TypeMgr.UInt32Type.ConvertValue(other.m_value);
                }

                switch (op)
                {
                case CyIntFloatOps.ADD:
                    t = TypeMgr.IntType;
                    o = v1 + v2;
                    break;
                case CyIntFloatOps.SUB:
                    t = TypeMgr.IntType;
                    // uint subtraction wraps: 2 - 3 computes 4294967295, which is then passed to
                    // IntType's converter by the final Morph.
                    o = v1 - v2;
                    break;
                case CyIntFloatOps.MULT:
                    t = TypeMgr.IntType;
                    o = v1 * v2;
                    break;
                case CyIntFloatOps.DIV:
                    // Division or remainder by zero becomes an error, as on the signed path.
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        o = v1 / v2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        o = v1 % v2;
                    }
                    break;
                case CyIntFloatOps.NEG:
                    // Negating an unsigned operand is not computed; it turns the item into an
                    // error.
                    Morph(TypeMgr.ErrorType, new CyErr("Unary minus can't be used with unsigned types"));
                    return;
                case CyIntFloatOps.EQ:
                    t = TypeMgr.BoolType;
                    o = (v1 == v2);
                    break;
                case CyIntFloatOps.NE:
                    t = TypeMgr.BoolType;
                    o = !(v1 == v2);
                    break;
                case CyIntFloatOps.GT:
                    t = TypeMgr.BoolType;
                    o = (v1 > v2);
                    break;
                case CyIntFloatOps.LT:
                    t = TypeMgr.BoolType;
                    o = (v1 < v2);
                    break;
                case CyIntFloatOps.GE:
                    t = TypeMgr.BoolType;
                    o = (v1 >= v2);
                    break;
                case CyIntFloatOps.LE:
                    t = TypeMgr.BoolType;
                    o = (v1 <= v2);
                    break;
                case CyIntFloatOps.LSH:
                    if (v2 < 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Shift by a negative number is not supported"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        // The count is cast to int for the shift; C# masks a uint shift count to
                        // its low five bits as well.
                        o = v1 << (int)v2;
                    }
                    break;
                case CyIntFloatOps.RSH:
                    if (v2 < 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Shift by a negative number is not supported"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.IntType;
                        o = v1 >> (int)v2;
                    }
                    break;
                }

                Morph(t, o);
            }
        }

        /// <summary>
        /// Float path, chosen when either operand is a float or a float-like string. Both values
        /// are converted through the float type to doubles. Arithmetic is typed FloatType and
        /// comparisons BoolType. Example: int 3 DIV float 2.0 comes here and stores 1.5, where
        /// IntOp would store 1.
        /// </summary>
        private void FloatOp(CyIntFloatOps op, CyExprItem other)
        {
            CyExprType t = null;

            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                Morph(other.ValueType, other.GetValueAsObject());
            }
            else
            {
                double v1 = (double)TypeMgr.FloatType.ConvertValue(m_value);
                double v2 = 0;
                object o = null;

                // "other" will be null if we're negating this operator
                if (other != null)
                {
                    v2 = (double)TypeMgr.FloatType.ConvertValue(other.m_value);
                }

                switch (op)
                {
                case CyIntFloatOps.ADD:
                    t = TypeMgr.FloatType;
                    o = v1 + v2;
                    break;
                case CyIntFloatOps.SUB:
                    t = TypeMgr.FloatType;
                    o = v1 - v2;
                    break;
                case CyIntFloatOps.MULT:
                    t = TypeMgr.FloatType;
                    o = v1 * v2;
                    break;
                case CyIntFloatOps.DIV:
                    // Compared with exact zero, so dividing by 0.0 or -0.0 gives an error instead
                    // of the infinity or NaN that double division would give. A tiny non-zero
                    // divisor still divides.
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t = TypeMgr.FloatType;
                        o = v1 / v2;
                    }
                    break;
                case CyIntFloatOps.MOD:
                    if (v2 == 0)
                    {
                        Morph(TypeMgr.ErrorType, new CyErr("Divide by zero"));
                        return;
                    }
                    else
                    {
                        t= TypeMgr.FloatType;
                        // The double remainder keeps the dividend's sign, so 5.5 % 2 gives 1.5.
                        o = v1 % v2;
                    }
                    break;
                case CyIntFloatOps.NEG:
                    t = TypeMgr.FloatType;
                    o = -v1;
                    break;
                case CyIntFloatOps.EQ:
                    t = TypeMgr.BoolType;
                    // Exact double equality: values that differ only by rounding compare unequal,
                    // and NaN equals nothing, not even itself, which makes NE true for it.
                    o = (v1 == v2);
                    break;
                case CyIntFloatOps.NE:
                    t = TypeMgr.BoolType;
                    o = !(v1 == v2);
                    break;
                case CyIntFloatOps.GT:
                    t = TypeMgr.BoolType;
                    o = (v1 > v2);
                    break;
                case CyIntFloatOps.LT:
                    t = TypeMgr.BoolType;
                    o = (v1 < v2);
                    break;
                case CyIntFloatOps.GE:
                    t = TypeMgr.BoolType;
                    o = (v1 >= v2);
                    break;
                case CyIntFloatOps.LE:
                    t = TypeMgr.BoolType;
                    o = (v1 <= v2);
                    break;
                // Shifts are rejected for floats. Because the float test in DispatchOp comes
                // first, shifting an int by a float also ends here as an error.
                case CyIntFloatOps.LSH:
                case CyIntFloatOps.RSH:
                    Morph(TypeMgr.ErrorType, new CyErr("Shift can't be used with floating point types"));
                    return;
                }

                Morph(t, o);
            }
        }

        /// <summary>
        /// Chooses the numeric path from both operands in priority order: float or float-like
        /// string first, then unsigned, then signed. Example: uint 5 plus int 3 goes to UIntOp, and
        /// uint 5 plus float 1.0 goes to FloatOp. Both operands need ValueType set.
        /// </summary>
        private void DispatchOp(CyIntFloatOps op, CyExprItem other)
        {
            if (ValueType.IsFloatType ||
                IsFloatLikeString ||
                ((other != null) && other.ValueType.IsFloatType) ||
                ((other != null) && other.IsFloatLikeString))
            {
                FloatOp(op, other);
            }
            else if (ValueType.IsUnsignedIntegerType ||
                ((other != null) && other.ValueType.IsUnsignedIntegerType))
            {
                UIntOp(op, other);
            }
            else
            {
                IntOp(op, other);
            }
        }

        /// <summary>
        /// Each arithmetic and shift entry point stores its result in this item and leaves other
        /// unchanged.
        /// </summary>
        public void ArithAdd(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.ADD, other);
        }

        public void ArithSub(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.SUB, other);
        }

        public void ArithMult(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.MULT, other);
        }

        public void ArithDiv(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.DIV, other);
        }

        public void ArithMod(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.MOD, other);
        }

        /// <summary>
        /// Passes null as the other operand, so only this item's own type chooses the path.
        /// </summary>
        public void ArithNeg()
        {
            DispatchOp(CyIntFloatOps.NEG, null);
        }

        public void LeftShift(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.LSH, other);
        }

        public void RightShift(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.RSH, other);
        }

        /// <summary>
        /// Converts both values through the bool type and stores the result as BoolType. Both
        /// operands are already evaluated, so nothing is short-circuited: an error on the right
        /// replaces even a true left operand. other is dereferenced without a null check, so a
        /// right operand is required.
        /// </summary>
        public void LogicalOr(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if (other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                CyExprType t = TypeMgr.BoolType;
                bool v1 = (bool)t.ConvertValue(m_value);
                bool v2  = (bool)t.ConvertValue(other.m_value);

                Morph(t, (v1 || v2));
            }
        }

        /// <summary>
        /// Same shape as LogicalOr but with &amp;&amp;. A false left operand paired with an error
        /// on the right still yields the error, because the error check comes before the bool
        /// conversion.
        /// </summary>
        public void LogicalAnd(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if (other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                CyExprType t = TypeMgr.BoolType;
                bool v1 = (bool)t.ConvertValue(m_value);
                bool v2 = (bool)t.ConvertValue(other.m_value);

                Morph(t, (v1 && v2));
            }
        }

        /// <summary>
        /// Unary: converts the value through the bool type and stores its negation as BoolType.
        /// </summary>
        public void LogicalNot()
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else
            {
                CyExprType t = TypeMgr.BoolType;
                bool v = (bool)t.ConvertValue(m_value);

                Morph(t, !v);
            }
        }

        /// <summary>
        /// The numeric comparisons reuse the arithmetic dispatch, so comparing int 3 with float 3.0
        /// runs in FloatOp and stores true as BoolType.
        /// </summary>
        public void NumericEq(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.EQ, other);
        }

        public void NumericNe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.NE, other);
        }

        public void NumericGt(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.GT, other);
        }

        public void NumericLt(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.LT, other);
        }

        public void NumericGe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.GE, other);
        }

        public void NumericLe(CyExprItem other)
        {
            DispatchOp(CyIntFloatOps.LE, other);
        }

        /// <summary>
        /// Reads both sides as strings and compares them ordinally, which is case-sensitive and
        /// independent of culture, then stores the result as BoolType. The guard on a null other
        /// covers only the error test; the comparison step reads other directly.
        /// </summary>
        public void StringEq(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first, acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2  = other.GetValueAsString();

                // Ordinal comparison works on UTF-16 code units, so "a" and "A" differ.
                Morph(TypeMgr.BoolType, (StringComparer.Ordinal.Compare(v1, v2) == 0));
            }
        }

        public void StringNe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2 = other.GetValueAsString();

                Morph(TypeMgr.BoolType, !(StringComparer.Ordinal.Compare(v1, v2) == 0));
            }
        }

        /// <summary>
        /// Ordinal order sorts by code unit, so "B" is less than "a", and numeric text compares as
        /// text: for string values "10" and "9", "10" is not greater, because '1' sorts before '9'.
        /// </summary>
        public void StringGt(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2  = other.GetValueAsString();

                Morph(TypeMgr.BoolType, (StringComparer.Ordinal.Compare(v1, v2) > 0));
            }
        }

        /// <summary>
        /// Strictly less under the same ordinal order as StringGt.
        /// </summary>
        public void StringLt(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2 = other.GetValueAsString();

                Morph(TypeMgr.BoolType, (StringComparer.Ordinal.Compare(v1, v2) < 0));
            }
        }

        /// <summary>
        /// Greater-or-equal under ordinal order; two identical strings give true here and in
        /// StringLe.
        /// </summary>
        public void StringGe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2 = other.GetValueAsString();

                Morph(TypeMgr.BoolType, (StringComparer.Ordinal.Compare(v1, v2) >= 0));
            }
        }

        /// <summary>
        /// Less-or-equal under ordinal order, with the same error handling as the other string
        /// comparisons.
        /// </summary>
        public void StringLe(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2  = other.GetValueAsString();

                Morph(TypeMgr.BoolType, (StringComparer.Ordinal.Compare(v1, v2) <= 0));
            }
        }

        /// <summary>
        /// Converts both values to strings, appends the right one to the left, and stores the
        /// result as StringType. For example, "ab" and "cd" give "abcd".
        /// </summary>
        public void StringConcat(CyExprItem other)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if ((other != null) && other.ValueType.IsErrorType)
            {
                // If the error is in the second string, then
                // the first acceptable string is ignored
                m_valueType = other.ValueType;
                m_value     = other.m_value;
            }
            else
            {
                string v1 = GetValueAsString();
                string v2  = other.GetValueAsString();

                Morph(TypeMgr.StringType, v1 + v2);
            }
        }

        /// <summary>
        /// This item is the condition. It is read as a bool and then replaced by the chosen
        /// branch's value type and value, so the result takes the branch's type rather than
        /// BoolType. Both branch items arrive already evaluated, but only the chosen one is read,
        /// so an error in the other branch does not carry over.
        /// </summary>
        public void QMarkColon(CyExprItem trueItem, CyExprItem falseItem)
        {
            if (ValueType.IsErrorType)
            {
                // Don't change errors
            }
            else if (GetValueAsBool())
            {
                if (trueItem.ValueType.IsErrorType)
                {
                    // An error branch is read through GetValueAsError so its CyErr is passed on. A
                    // normal branch is copied raw and run again through the branch's own type's
                    // converter.
                    Morph(trueItem.ValueType, trueItem.GetValueAsError());
                }
                else
                {
                    Morph(trueItem.ValueType, trueItem.GetValueAsObject());
                }
            }
            else
            {
                if (falseItem.ValueType.IsErrorType)
                {
                    Morph(falseItem.ValueType, falseItem.GetValueAsError());
                }
                else
                {
                    Morph(falseItem.ValueType, falseItem.GetValueAsObject());
                }
            }
        }
        #endregion
        #region Data

        /// <summary>
        /// Source text and declared type. Both are set at construction, and only the text can be
        /// replaced later, through Expression.
        /// </summary>
        private string       m_expr;
        private CyExprType   m_exprType;

        /// <summary>
        /// Current result and its type. Both are null until first set, and every operator
        /// overwrites them in place.
        /// </summary>
        private CyExprType   m_valueType;
        private object       m_value;

        /// <summary>
        /// Set only by SetValue and cleared by Expression's setter or ForceReevaluate.
        /// </summary>
        private bool         m_isEvaluated;
        private bool         m_useInterpolation;
#endregion
        /// <summary>
        /// Shows the value, marked with a star, only when the item is evaluated, then the declared
        /// type's name and the expression text. The DebuggerDisplay attribute shows this string.
        /// </summary>
        public override string ToString()
        {
            string s = "";

            if (IsEvaluated) // Don't expose unevaluated literals 
            {
                s += string.Format ( "*Value={0} ", m_value.ToString() );
            }

            s += string.Format("ExprType={0} Expression={1}", ExprType.Name, Expression);

            return ( s );
        }
    }
}
