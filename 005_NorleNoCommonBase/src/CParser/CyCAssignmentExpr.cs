            /*
             * Declares the kinds of operator, declaration specifier, qualifier, member access and
             * literal used to tag C syntax tree nodes. Each enum is a plain list of names with no
             * behaviour. Storage classes start at 0, type specifiers at 100 and type qualifiers at
             * 200, so the integer values of these three declaration-specifier kinds never overlap.
             */
            namespace NorleNo.Common.Base.CParser
            {
                    /// <summary>
                    /// Members run from the loosest-binding C binary operator (logical or) to the
                    /// tightest (multiplicative), so LOG_OR is 0 and MOD is 17.
                    /// </summary>
                    public enum CyCBinaryOpFlavor
                    {
                        LOG_OR = 0,
                        LOG_AND,
                        BIT_OR,
                        BIT_XOR,
                        BIT_AND,
                        EQ,
                        NE,
                        LT,
                        GT,
                        LE,
                        GE,
                        SHIFT_R,
                        SHIFT_L,
                        ADD,
                        SUB,
                        MUL,
                        DIV,
                        MOD
                    };

                    /// <summary>
                    /// Prefix forms take the values 0 to 8, and the postfix increment and decrement
                    /// come last at 9 and 10.
                    /// </summary>
                    public enum CyCUnaryOpFlavor
                    {
                        ADDRESS_OF = 0,
                        DEREFERENCE,
                        PLUS,
                        NEGATE,
                        BIT_COMPLEMENT,
                        LOG_COMPLEMENT,
                        PRE_INC,
                        PRE_DEC,
                        SIZEOF,
                        POST_INC,
                        POST_DEC
                    };

                    public enum CyCStorageClassSpecifierFlavor
                    {
                        TYPEDEF,
                        EXTERN,
                        STATIC,
                        AUTO,
                        REGISTER
                    };

                    public enum CyCTypeSpecifierFlavor
                    {
                        /// <summary>
                        /// Starting at 100 keeps these values apart from the storage classes: INT
                        /// is 103, while STATIC is 2.
                        /// </summary>
                        VOID = 100,
                        CHAR,
                        SHORT,
                        INT,
                        LONG,
                        FLOAT,
                        DOUBLE,
                        SIGNED,
                        UNSIGNED,
                        BOOL,
                        COMPLEX,
                        IMAGINARY
                    };

                    public enum CyCTypeQualFlavor
                    {
                        /// <summary>
                        /// Starting at 200 keeps qualifiers above the type specifiers, which end at
                        /// IMAGINARY = 111.
                        /// </summary>
                        CONST = 200,
                        VOLATILE,
                        RESTRICT
                    };

                    public enum CyCMemberSelectorFlavor
                    {
                        PERIOD = 0,
                        ARROW
                    };
                
                    public enum CyCLiteralExprFlavor
                    {
                        IDENTIFIER = 0,
                        CONSTANT,
                        STRING
                    };
    }
