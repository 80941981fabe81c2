/*
 * Wraps one named catalog resource whose value is kept as text, and reads that text as an int,
 * uint, double, bool, enum or list of removed numbers. Each `Is*` check stores its parse outcome
 * in a three-state field, which stays valid because `Value` is set only in the constructor. The
 * matching `*Value` accessors parse again on every call and ignore whether parsing worked, so
 * callers test the `Is*` property first, as `CyPlmComponentMap` and `CyDcUtils` do.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyDcResource
    {
        #region Properties

        public string DisplayName { get; private set; }

        /// <summary>
        /// This is private and exposed only through `StringValue`. It is never reassigned after
        /// construction, and the cached `Is*` results depend on that.
        /// </summary>
        private string Value { get; set; }

        #endregion

        #region Constructor/Initialization Methods

        public CyDcResource(string name, string value)
        {
            DisplayName = name;
            Value = value;
        }

        #endregion

        /// <summary>
        /// Defines an enumeration that is used to cache the result of the
        /// operation to avoid unnecessary lookup operations to avoid
        /// performance hit.
        /// </summary>
        private enum CyIsKind { UNKNOWN = 0, YES, NO };

        #region Type Check and Conversion Methods

        /// <summary>
        /// `UNKNOWN` means the check has not run yet. The first call to each `Is*` property
        /// replaces it with `YES` or `NO`.
        /// </summary>
        CyIsKind m_isBool = CyIsKind.UNKNOWN;

        CyIsKind m_isInt = CyIsKind.UNKNOWN;

        CyIsKind m_isDouble = CyIsKind.UNKNOWN;

        CyIsKind m_isRemovedList = CyIsKind.UNKNOWN;

        public bool IsInt
        {
            get
            {
                if (CyIsKind.UNKNOWN == m_isInt)
                {
                    int num;
                    // `int.TryParse` without a culture argument uses the current culture.
                    // `IntValue` parses on its own with `CyBasic.ParseIntegerStrict`.
                    m_isInt = int.TryParse(Value, out num) ? CyIsKind.YES : CyIsKind.NO;
                }

                return CyIsKind.YES == m_isInt;
            }
        }

        public int IntValue
        {
            get
            {
                int num;
                // The success flag is ignored, and the result is whatever `ParseIntegerStrict`
                // wrote to `num`.
                CyBasic.ParseIntegerStrict(Value, out num);
                return num;
            }
        }

        CyIsKind m_isUint = CyIsKind.UNKNOWN;

        public bool IsUint
        {
            get
            {
                if (CyIsKind.UNKNOWN == m_isUint)
                {
                    uint num;
                    // Negative text such as "-1" fails this check, because `uint.TryParse` rejects
                    // a sign on negative values.
                    m_isUint = uint.TryParse(Value, out num) ? CyIsKind.YES : CyIsKind.NO;
                }

                return CyIsKind.YES == m_isUint;
            }
        }

        public uint UintValue
        {
            get
            {
                uint num;
                CyBasic.ParseUnsignedIntegerStrict(Value, out num);
                return num;
            }
        }

        public bool IsDouble
        {
            get
            {
                if (CyIsKind.UNKNOWN == m_isDouble)
                {
                    double num;
                    // `NumberStyles.Float` with the invariant culture accepts "1.5" and "1e3" but
                    // rejects group separators such as "1,000".
                    m_isDouble = double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out num) ? CyIsKind.YES : CyIsKind.NO;
                }

                return CyIsKind.YES == m_isDouble;
            }
        }

        public double DoubleValue
        {
            get
            {
                double num;
                // The result of `TryParseResonableDouble` is discarded, and `num` is returned as
                // written.
                CyBasic.TryParseResonableDouble(Value, CultureInfo.InvariantCulture, out num);
                return num;
            }
        }


        public bool IsBool
        {
            get
            {
                if (CyIsKind.UNKNOWN == m_isBool)
                {
                    // The check ignores case and matches on prefix, so "Yes", "no" and "NONE" all
                    // count as bool. `Boolean.TryParse` adds "true" and "false" in any case.
                    var val = Value.ToUpperInvariant();
                    var isBool = val.StartsWith("YES", StringComparison.Ordinal) || val.StartsWith("NO", StringComparison.Ordinal)
                        || val == "Y" || val == "N" || Boolean.TryParse(Value, out bool _);
                    m_isBool = isBool ? CyIsKind.YES : CyIsKind.NO;
                }

                return CyIsKind.YES == m_isBool;
            }
        }

        public bool BoolValue
        {
            get
            {
                var result = false;
                var val = Value.ToUpperInvariant();
                // Any YES prefix or a lone "Y" gives true, any NO prefix or a lone "N" gives
                // false, and only other text reaches `Boolean.TryParse`. Text that none of these
                // accept gives false.
                if ((val.StartsWith("YES", StringComparison.Ordinal) || val == "Y"))
                {
                    result = true;
                }
                else if((val.StartsWith("NO", StringComparison.Ordinal) || val == "N"))
                {
                    result = false;
                }
                else
                {
                    Boolean.TryParse(Value, out result);
                }

                return result;
            }
        }

        public bool IsRemovedList
        {
            get
            {
                if (CyIsKind.UNKNOWN == m_isRemovedList)
                {
                    // Matches the empty string, the exact uppercase "NA", or semicolon-separated
                    // digit runs such as "3;17;42". Signs and spaces do not match.
                    m_isRemovedList = Regex.IsMatch(Value, @"^(|NA|[0-9]+(;[0-9]+)*)$", RegexOptions.ExplicitCapture) ? CyIsKind.YES : CyIsKind.NO;
                }

                return CyIsKind.YES == m_isRemovedList;
            }
        }

        public IList<int> RemovedListValue
        {
            get
            {
                // "na" in any case gives an empty list through `IsNA`, and "3;17" gives [3, 17].
                // Any other text makes `int.Parse` throw, so check `IsRemovedList` first.
                return string.IsNullOrEmpty(Value) || IsNA
                     ? (IList<int>)new List<int>()
                     : Array.ConvertAll(Value.Split(';'), int.Parse);
            }
        }

        public bool IsNA
        {
            get { return Value.Equals("NA", StringComparison.InvariantCultureIgnoreCase); }
        }

        public bool IsString
        {
            // Always true, because every value is stored as text.
            get { return true; }
        }

        public string StringValue
        {
            get { return Value; }
        }

        public override string ToString()
        {
            // Bool-like values come back in normalized form: "yes" becomes "True" and "N" becomes
            // "False".
            return IsBool ? BoolValue.ToString(CultureInfo.InvariantCulture) : StringValue;
        }

        public T EnumValue<T>()
        {
            // Returns `default(T)` when `T` is not an enum or the text names no member. Otherwise
            // it parses ignoring case.
            return IsEnum<T>() ? (T) Enum.Parse(typeof (T), Value, true) : default(T);
        }

        public bool IsEnum<T>()
        {
            bool isEnum;
            if (typeof(T).IsEnum)
            {
                isEnum = false;
                // Compares member names after lowercasing both sides with the current culture.
                // Numeric text such as "1" matches no name, even though `Enum.Parse` would accept
                // it.
                foreach (var name in Enum.GetValues(typeof(T)))
                {
                    if (name.ToString().ToLower() == Value.ToString(CultureInfo.InvariantCulture).ToLower())
                    {
                        isEnum = true;
                        break;
                    }
                }
            }
            else
            {
                isEnum = false;
            }

            return isEnum;
        }

        #endregion
    }
}
