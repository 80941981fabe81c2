namespace NorleNo.Common.Base
{
    public class CyObstacle
    {
        #region Public Properties

        public string SignalName { get; set; }
        /// <summary>
        /// Set to true by the public constructor; only subclasses can start with a soft obstacle.
        /// </summary>
        public bool IsHard { get; set; }

        //It means an Id which is increamented for every object being created. This id represents the order in which obstacles have been created.
        public virtual int Id
        {
            get
            {
                return m_obstacleId;
            }

            set
            {
                m_obstacleId = value;
            }
        }

        #endregion Public Properties


        #region Creator

        /// <summary>
        /// Constructor for the Obstacle object.
        /// </summary>
        public CyObstacle() : this(true) { }

        /// <summary>
        /// Constructor for the Obstacle object.
        /// </summary>
        protected CyObstacle(bool isHard)
        {
            this.IsHard = isHard;
            // Ids start at 1 and follow construction order across every instance, subclasses
            // included; the shared counter has no lock, so objects built on several threads at
            // once can get the same id.
            m_obstacleId = ++m_lastId;
        }
        #endregion Creator

        #region Private Fields
        static int m_lastId = 0;
        private int m_obstacleId = 0;
        #endregion
    }
}
