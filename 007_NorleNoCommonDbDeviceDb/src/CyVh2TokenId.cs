//**************************************
// CyVh2TokenId enumeration
//**************************************
public enum CyVh2TokenId
{
    /// <summary>
    /// Members take consecutive values from UNKNOWN = 0, so EOF ends at 40. The enum is declared
    /// outside any namespace, and inserting a member shifts every later value.
    /// </summary>
    UNKNOWN = 0,
    ARCHITECTURE,
    ATTRIBUTE,
    BEGINX,
    BUFFER,
    COLON,
    COMMA,
    COMPONENT,
    DIRECTION,
    END,
    ENTITY,
    GENERIC,
    GETS,
    GOESTO,
    IN,
    INOUT,
    IS,
    LP,
    LABEL,
    MAP,
    OF,
    OTHERS,
    OUT,
    PACKAGE,
    PERIOD,
    PORT,
    SEMI,
    SIGNAL,
    TERMINAL,
    USE,
    NAME,
    QSTRING,
    BITLIT,
    INTEGER,
    REAL,
    OR,
    AND,
    NOT,
    PTERMTOEQN,
    RP,
    EOF
}
