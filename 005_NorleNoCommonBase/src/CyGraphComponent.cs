namespace NorleNo.Common.Base
{
    // ============================================================
    // CLASS: CyGraphComponent<T>
    //
    // DESCRIPTION:
    //      This class is the base for all graph nodes. It defines
    //      an ID as well as a Data element. The data element is a
    //      user specified type that defines what the data of the
    //      node is.
    //
    //      Every graph node is assigned a unique integer ID. However
    //      it is the users responsibility to assign all unique ID's.
    //      The graph structure does not check IDs for validity.
    //
	// REFERENCES:
	//		[1] Horowitz, Sahni, "Fundamentals of Data Structures in
	//		    Pascal", Second Edition, pp 617.
    // ============================================================
    public abstract class CyGraphComponent
    {
        private int m_id;
        public int Id { get { return m_id; } }

        protected CyGraphComponent(int id)
        {
            m_id = id;
        }
    }

    /// <summary>
    /// The ID is fixed at construction, while Data may be replaced at any time.
    /// </summary>
    public abstract class CyGraphComponent<T> : CyGraphComponent
    { 
        private T m_data;

        public T Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        protected CyGraphComponent(T data, int id)
            :base(id)
        {            
            m_data = data;
        }
        
        public override string ToString()
        {
            // Throws NullReferenceException if Data is null.
            return "[" + GetType().Name + " id=" + Id + " data=" + m_data.ToString() + "]";
        }
    }
}
