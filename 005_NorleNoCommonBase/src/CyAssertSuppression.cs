/*
 * Swallows trace failures whose message matches a per-message quota given at construction. The
 * constructor copies the quota, saves the current Trace listeners and replaces all of them with
 * this instance, so every Fail call ends in HandleMessage. Matching messages use up their count;
 * others are tallied separately. Disposing restores the saved listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    // This class is clearly to workaround some issues,
    // this usage pattern causes assert ignoring while this instance of class is alive
    // AND messages are not stored to log explicitly
    public class CyAssertSuppression : DefaultTraceListener
    {
        private Dictionary<String, int> m_messagesToSuppress = new Dictionary<string, int>();

        /// <summary>
        /// Contains number of messages which is unsupressed. This needs to be non-destructive impact.
        /// </summary>
        private Dictionary<String, int> m_unhandledMessages = new Dictionary<string, int>();

        private TraceListener[] m_originalListeners;

        public CyAssertSuppression( Dictionary<String, int> messages )
        {
            foreach( KeyValuePair<string, int> kvp in messages )
            {
                m_messagesToSuppress.Add( kvp.Key, kvp.Value );
            }

            // The snapshot must be taken before the listeners are cleared, or the originals could
            // not be restored.
            m_originalListeners = new TraceListener[ Trace.Listeners.Count ];
            Trace.Listeners.CopyTo( m_originalListeners, 0 );

            Trace.Listeners.Clear();
            Trace.Listeners.Add( this );
        }

        private void HandleMessage( String message )
        {
            int cnt;

            if( m_messagesToSuppress.TryGetValue( message, out cnt ) )
            {
                // remove last one
                if( cnt > 1 )
                {
                    // With a quota of 2, the first match leaves 1 and the second removes the
                    // entry; a third occurrence is then counted as unhandled.
                    m_messagesToSuppress[ message ] = cnt - 1;
                }
                else
                    m_messagesToSuppress.Remove( message );
            }
            else
            {
                // unhandled message
                if( m_unhandledMessages.TryGetValue( message, out cnt ) )
                {
                    m_unhandledMessages[ message ] = cnt + 1;
                }
                else
                    m_unhandledMessages[ message ] = 1;
            }
        }

        public override void Fail( string message )
        {
            HandleMessage( message );
        }

        public override void Fail( string message, string detailMessage )
        {
            // The detail text is ignored; matching uses the message alone.
            HandleMessage( message );
        }

        protected override void Dispose( bool wasUser )
        {
            if( wasUser )
            {
                // Listeners are restored only on explicit disposal; the finalizer passes false,
                // which leaves this instance installed.
                Trace.Listeners.Remove( this );
                Trace.Listeners.AddRange( m_originalListeners );
            }

            base.Dispose( wasUser );
        }

        ~CyAssertSuppression()
        {
            this.Dispose( false );
            Trace.WriteLine( "This should have been properly disposed! Asserts were never restored" );
        }
    }
}
