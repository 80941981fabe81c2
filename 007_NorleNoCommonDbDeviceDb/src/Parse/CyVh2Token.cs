/*
 * Holds one scanned token: its kind, source text, position, and a value object that the
 * constructor derives from the text through the CyBuildDB passed in. The kind chooses how the
 * value is derived: a name node for keywords, names and quoted strings, a direction object for
 * direction keywords, a parsed number, or a converted bit literal. Callers then read that value
 * through the paired Is/As properties. One shared instance marks end of input.
 */
using System;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Parse
{
    [System.Diagnostics.DebuggerDisplay("Text={Text} TokenId={TokenId} Line={Line} Offset={Offset}")]
    public class CyVh2Token
    {
        /// <summary>
        /// The caller passes a zero-based line; only db is used, and only for the kinds that look
        /// up names, directions or bit literals.
        /// </summary>
        public CyVh2Token(NorleNo.Common.Db.DeviceDb.Parse.CyBuildDB db, CyVh2TokenId id, String text, int line, int offset)
        {
            m_tokId = id;
            m_text = text;
            m_line = (line + 1);
            m_offset = offset;

            switch (id)
            {
                case CyVh2TokenId.ARCHITECTURE:
                case CyVh2TokenId.ATTRIBUTE:
                case CyVh2TokenId.BEGINX:
                case CyVh2TokenId.COMPONENT:
                case CyVh2TokenId.END:
                case CyVh2TokenId.ENTITY:
                case CyVh2TokenId.GENERIC:
                case CyVh2TokenId.IS:
                case CyVh2TokenId.LABEL:
                case CyVh2TokenId.MAP:
                case CyVh2TokenId.OF:
                case CyVh2TokenId.OTHERS:
                case CyVh2TokenId.PACKAGE:
                case CyVh2TokenId.PORT:
                case CyVh2TokenId.SIGNAL:
                case CyVh2TokenId.TERMINAL:
                case CyVh2TokenId.USE:
                case CyVh2TokenId.NAME:
                case CyVh2TokenId.OR:
                case CyVh2TokenId.AND:
                    // Keywords, plain names and the OR/AND operators all share the name node that
                    // db.FindName returns for their text, so IsName is true for them.
                    m_obj = db.FindName(text).NameNode;
                    break;

                case CyVh2TokenId.BUFFER:
                    // Each of the four direction keywords is rewritten to the single DIRECTION
                    // kind, so TokenId no longer equals the id passed in. The specific direction
                    // is carried only in the object from db.ToDirection.
                    m_tokId = CyVh2TokenId.DIRECTION;
                    m_obj = db.ToDirection(text, CyDirection.BUFFER);
                    break;

                case CyVh2TokenId.IN:
                    m_tokId = CyVh2TokenId.DIRECTION;
                    m_obj = db.ToDirection(text, CyDirection.IN);
                    break;

                case CyVh2TokenId.INOUT:
                    m_tokId = CyVh2TokenId.DIRECTION;
                    m_obj = db.ToDirection(text, CyDirection.INOUT);
                    break;

                case CyVh2TokenId.OUT:
                    m_tokId = CyVh2TokenId.DIRECTION;
                    m_obj = db.ToDirection(text, CyDirection.OUT);
                    break;

                case CyVh2TokenId.INTEGER: // int, not integer.
                    // Int32.Parse throws on text outside the Int32 range or not in integer form,
                    // and the exception leaves the constructor.
                    m_obj = Int32.Parse(text);
                    break;

                case CyVh2TokenId.REAL:
                    // float.Parse uses the invariant culture, so the decimal separator it accepts
                    // does not depend on the machine.
                    m_obj = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    break;

                case CyVh2TokenId.BITLIT:
                    // Text includes quotes.
                    text = text.Substring(1, text.Length - 2);
                    // The value comes from db.BitLitToInt, applied to the text with its first and
                    // last characters removed.
                    m_obj = db.BitLitToInt(text);
                    break;

                case CyVh2TokenId.QSTRING:
                    // When the text does not end in a quote, a parse error is reported through db
                    // and the db's line and offset tracking is advanced before the quotes are
                    // stripped.
                    if (text[text.Length - 1] != '"')
                    {
                        db.ErrorParsing("Unterminated quoted string", text);
                        db.BumpLineCountAndIncrOffset(text.Length - 1);
                    }

                    // The first and last characters are dropped before the name lookup, so "abc"
                    // resolves to the name abc.
                    text = text.Substring(1, text.Length - 2);
                    m_obj = db.FindName(text).NameNode;
                    break;

                case CyVh2TokenId.UNKNOWN:
                default:
                    // With no value object, every Is property below returns false.
                    m_obj = null;
                    break;
            }
        }

        public CyVh2TokenId TokenId { get { return m_tokId; } }
        public String Text { get { return m_text; } }
        public int Line { get { return (m_line); } }
        public int Offset { get { return m_offset; } }

        /// <summary>
        /// Each As property casts without checking, so call the matching Is property first; a
        /// different or missing value makes the cast throw.
        /// </summary>
        public Boolean IsReal { get { return (m_obj is Single); } }
        public Single AsReal { get { return ((Single)m_obj); } }
        public Boolean IsChar { get { return (m_obj is Char); } }
        public Char AsChar { get { return ((Char)m_obj); } }
        public Boolean IsInt { get { return (m_obj is Int32); } }
        public Int32 AsInt { get { return ((Int32)m_obj); } }
        public Boolean IsName { get { return (m_obj is CyNameNode); } }
        public CyNameNode AsName { get { return ((CyNameNode)m_obj); } }
        public Boolean IsProp { get { return (m_obj is CyProp); } }
        public CyProp AsProp { get { return ((CyProp)m_obj); } }
        public Boolean IsEqn { get { return (m_obj is CyEqn); } }
        public CyEqn AsEqn { get { return ((CyEqn)m_obj); } }
        public Boolean IsPterm { get { return (m_obj is CyPterm); } }
        public CyPterm AsPterm { get { return ((CyPterm)m_obj); } }
        public Boolean IsPropSet { get { return (m_obj is CyPropSet); } }
        public CyPropSet AsPropSet { get { return ((CyPropSet)m_obj); } }
        public Boolean IsDirName { get { return (m_obj is CyDirName); } }
        public CyDirName AsDirName { get { return ((CyDirName)m_obj); } }

        static CyVh2Token()
        {
            // The EOF kind falls to the default branch, which never touches db, so building this
            // instance with a null db and text works; its Line is 1.
            m_eof = new CyVh2Token(null, CyVh2TokenId.EOF, null, 0, 0);
        }

        public static CyVh2Token Eof { get { return m_eof; } }


        
        public Boolean IsEof {
            get {
                #pragma warning disable 0252
                // This compares references, so only the shared Eof instance counts as end of
                // input, not another token built with the EOF kind.
                return (this == m_eof);
                #pragma warning restore 0252
            }
        }  
        
        private static readonly CyVh2Token m_eof;

        private CyVh2TokenId m_tokId;
        private String m_text;
        private Object m_obj; // An optional second object.
        private int m_line; // Starts at 1.
        private int m_offset;
    }
}
