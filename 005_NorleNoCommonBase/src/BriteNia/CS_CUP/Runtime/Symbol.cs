namespace BriteNia.CS_CUP.Runtime
{
	/// <summary> Defines the Symbol class, which is used to represent all terminals 
	/// and nonterminals while parsing.  The lexer should pass CUP Symbols
	/// and CUP returns a Symbol.
	/// 
	/// </summary>
	
	/// <summary> This class defines the Symbols returned by the lexer and manipulated
	/// by the parser.  It consists of a token number (sym) as defined by the
	/// generated sym.java file along an attached value (value).  A Symbol
	/// constructor is provided that will optionally take left and right 
	/// string markers.  These can be used to aid in error message handling.
	/// 
	/// </summary>
	public class Symbol
	{
		/// <summary> The symbol number of the terminal or non terminal being represented 
		/// The token code that this object represents, as defined by the sym class.
		/// 
		/// </summary>
		public int sym;			
		
		/// <summary> The parse state to be recorded on the parse stack with this symbol 
		/// Used only by the parser, not by the Lexer.
		/// 
		/// </summary>
		public int parse_state;	
		
		/// <summary> This allows us to catch some errors caused by scanners recycling
		/// symbols.  For right now, this is a debugging aid, as it will
		/// slow down the code.  In the future, it may allow code optimization
		/// due to the way new precedence relations are calculated.
		/// 
		/// </summary>
		public bool used_by_parser;				
		
		/// <summary> The token's left marker, as defined by the Lexer.  It isn't manipulated
		/// by the parser, as it can be any object.  It is used by a syntax error
		/// class to hold offset information.
		/// 
		/// </summary>
		public int left;
		
		/// <summary> Same as left, but this represents an offset that is one past the end
		/// of the token.
		/// 
		/// </summary>
		public int right;
		
		/// <summary> The token's value, as defined by the Lexer.  It isn't manipulated by the
		/// parser, as it can be any object.
		/// 
		/// </summary>
		public System.Object value;
		
		/// <summary> Full constructor used by Lexer (e.g. for terminal symbols).  It allows
		/// for the symbol and its left and right markers to be set.
		/// 
		/// </summary>
		/// <param name="id">the symbol number of terminal
		/// </param>
		/// <param name="l">left location it was found at (column or offset)
		/// </param>
		/// <param name="r">right location it was found at (column, offset + 1).
		/// </param>
		public Symbol(int id, int l, int r, System.Object o):this(id)
		{
			// This runs after this(id), so sym and parse_state are already set. parse_state is -1.
			left = l;
			right = r;
			value = o;
		}
		
		/// <summary> Constructor used by Lexer (e.g. for terminal symbols).  This allows the
		/// symbol to be created w/o the left and right markers.
		/// 
		/// </summary>
		/// <param name="id">the symbol number of terminal
		/// </param>
		/// <param name="o">the assocated value
		/// </param>
		public Symbol(int id, System.Object o):this(id, - 1, - 1, o)
		{
		}
		
		/// <summary> Constructor for no left/right or value version of a symbol.  This could
		/// be used by a Lexer or parser to create stack or EOF symbols (e.g.)
		/// </summary>
		/// <param name="id">the symbol number of terminal
		/// </param>
		/// <param name="l">left location it was found at its line
		/// </param>
		/// <param name="r">right location it was found at its line
		/// 
		/// </param>
		public Symbol(int id, int l, int r):this(id, l, r, null)
		{
		}
		
		/// <summary> Constructor for a terminal when yytext isn't being saved.  It takes a
		/// symbol number and a java.lang.Object as value.
		/// 
		/// </summary>
		/// <param name="sym_num">Number of the symbol type used to represent this terminal
		/// 
		/// </param>
		public Symbol(int sym_num):this(sym_num, - 1)
		{
			// These fields are set again here even though the other constructors already set them.
			// A symbol made with only an id has -1 for both positions and a null value.
			left = - 1;
			right = - 1;
			value = null;
		}
		
		/// <summary> Constructor for everything but terminals.  It takes a symbol number,
		/// but not a value, nor left nor right.
		/// 
		/// </summary>
		/// <param name="sym_num">Number of the symbol type used to represent this non terminal
		/// 
		/// </param>
		/// <param name="state">Parse state number
		/// </param>
		public Symbol(int sym_num, int state)
		{
			// This is the only constructor that sets sym and parse_state directly. All the others
			// reach it through the chain.
			sym = sym_num;
			parse_state = state;
		}
		
		/// <summary>
		/// convert symbol object to human-readable representation.
		/// </summary>
		public override System.String ToString()
		{
			// This shows only the symbol number, e.g. "#5". The value and positions are not
			// included.
			return "#" + System.Convert.ToString(sym);
		}
	}
}
