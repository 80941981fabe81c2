    /*
     * Defines a token source that yields one Symbol per next_token call.
     */
    namespace BriteNia.CS_CUP.Runtime
    {
        public interface Scanner
        {
            Symbol next_token();
        }
    }
