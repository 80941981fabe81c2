/*
 * Runs an external program on a worker thread with standard input, output and error redirected.
 * Output and error lines arrive through asynchronous process events and are appended to in-memory
 * buffers. Callers read these buffers line by line through blocking readers, and write to the
 * program through its standard input. Start must come before the reader and writer properties,
 * which throw otherwise; Stop kills the program and joins the worker. Shared state is coordinated
 * by IsRunning, by IsReady, and by locking each buffer stream, which also serves as the monitor
 * readers wait on.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base {

    #region Class CyIOExecWrapper
    public class CyIOExecWrapper
    {
        /// <summary>
        /// True from Start until the worker finishes. Getters and readers wait only while it is
        /// true, and it is read and written under m_runningLock.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock( m_runningLock )
                {
                    return m_bIsRunning;
                }
            }
            set
            {
                lock( m_runningLock )
                {
                    m_bIsRunning = value;
                }
            }
        }

        /// <summary>
        /// Throws unless a run is active, then waits until the process has started or the worker
        /// has stopped. It returns one reader created on first use after each Start, so all callers
        /// share that reader's position.
        /// </summary>
        public TextReader StdOutReader
        {
            get
            {
                if( !IsRunning )
                {
                    throw new Exception( "Spawn thread has not been started."  );
                }

                // The readers and the stdin writer all wait on m_readyLock until the worker sets
                // IsReady, which happens only after the process has started, or until the worker stops.
                lock( m_readyLock )
                {
                    // Block until process has started or died
                    while( !IsReady && IsRunning )
                    {
                        Monitor.Wait( m_readyLock );
                    }

                    if( m_stdoutReader == null )
                    {
                        m_stdoutReader = new SyncStreamReader( this, m_stdoutStream );
                    }
                    return m_stdoutReader;
                }
            }
        }

        public TextReader StdErrReader
        {
            get
            {
                if( !IsRunning )
                {
                    throw new Exception( "Spawn thread has not been started."  );
                }

                lock( m_readyLock )
                {
                    // Block until process has started or died
                    while( !IsReady && IsRunning )
                    {
                        Monitor.Wait( m_readyLock );
                    }

                    if( m_stderrReader == null )
                    {
                        m_stderrReader = new SyncStreamReader( this, m_stderrStream );
                    }
                    return m_stderrReader;
                }
            }
        }

        /// <summary>
        /// Waits like the readers, then returns the process's standard input, so writes go straight
        /// to the child process.
        /// </summary>
        public TextWriter StdInWriter
        {
            get
            {
                if( !IsRunning )
                {
                    throw new Exception( "Spawn thread has not been started."  );
                }

                lock( m_readyLock )
                {
                    // Block until process has started or died
                    while( !IsReady && IsRunning )
                    {
                        Monitor.Wait( m_readyLock );
                    }

                    // Throws if the process has not been started, as when this is reached after
                    // the worker stopped.
                    return m_proc.StandardInput;
                }
            }
        }
        private SyncStreamReader m_stdoutReader;
        private SyncStreamReader m_stderrReader;

        /// <summary>
        /// Setting it true wakes every thread waiting on m_readyLock; setting it false wakes no
        /// one.
        /// </summary>
        protected bool IsReady
        {
            get
            {
                lock( m_readyLock )
                {
                    return m_bIsReady;
                }
            }
            set
            {
                lock( m_readyLock )
                {
                    m_bIsReady = value;
                    if( value )
                    {
                        Monitor.PulseAll (m_readyLock);
                    }
                }
            }
        }
        private bool m_bIsRunning;
        private bool m_bIsReady;
        /// <summary>
        /// m_readyLock guards IsReady and is the monitor for start-up waits. m_runningLock guards
        /// IsRunning. m_terminationLock keeps kill attempts from the caller and the worker apart.
        /// </summary>
        private object m_readyLock = new object();
        private object m_runningLock = new object();
        private object m_terminationLock = new object();
        private Thread m_procThread;
        private Process m_proc;
        private string m_appPath;
        private string m_args;
        /// <summary>
        /// Each output buffer is a MemoryStream shared by a handler's StreamWriter and a
        /// SyncStreamReader. The write position is kept separately because both sides move the same
        /// Position, and the stream object itself is the lock and monitor for both sides.
        /// </summary>
        private MemoryStream m_stdoutStream;
        private long m_stdoutWritePos;
        private StreamWriter m_stdout;
        private MemoryStream m_stderrStream;
        private long m_stderrWritePos;
        private StreamWriter m_stderr;

        public CyIOExecWrapper( string appPath, string args )
        {
            m_appPath = appPath;
            m_args    = args;

            IsRunning = false;
            IsReady   = false;
        }

        /// <summary>
        /// Throws if a run is active. Otherwise it creates fresh output buffers and clears the
        /// readers, so the next getter builds new readers over the new buffers.
        /// </summary>
        public void Start( )
        {
            if( IsRunning )
            {
                throw new Exception( "Spawn thread is already running."  );
            }

            m_stdoutStream = new MemoryStream( );
            m_stdout       = new StreamWriter( m_stdoutStream );
            m_stdoutReader = null;

            m_stderrStream = new MemoryStream( );
            m_stderr       = new StreamWriter( m_stderrStream );
            m_stderrReader = null;

            m_procThread = CyBasic.CreateThreadWithInvariantCulture( new ThreadStart( ExecBody ) );

            // IsRunning is set before the thread starts, so getters called right after Start wait
            // instead of throwing.
            IsRunning = true;
            IsReady   = false;

            m_procThread.Name = "CyIOExecWrapper";
            m_procThread.Start( );
        }

        /// <summary>
        /// Kills the process first so the worker's WaitForExit returns, then joins the worker and
        /// closes the process handle. Joining before killing could block until the program ends by
        /// itself.
        /// </summary>
        public void Stop( )
        {
            TerminateProcess( );

            if( m_procThread != null )
            {
                m_procThread.Join( );
                m_procThread = null;
            }

            if( m_proc != null )
            {
                m_proc.Close( );
                m_proc = null;
            }
        }

        /// <summary>
        /// Worker thread body: starts the process with all three streams redirected, marks it
        /// ready, begins asynchronous line reading, and waits for exit.
        /// </summary>
        protected void ExecBody( )
        {
            m_proc = new Process( );
            bool started = false;
            try
            {
                ProcessStartInfo psi = m_proc.StartInfo;
                psi.FileName               = m_appPath;
                psi.Arguments              = m_args;
                // Redirection requires UseShellExecute to be false.
                psi.UseShellExecute        = false;
                psi.CreateNoWindow         = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError  = true;
                psi.RedirectStandardInput  = true;

                // Handlers are attached before Start so they are in place when line reading
                // begins.
                m_proc.OutputDataReceived += new DataReceivedEventHandler( StdOutputHandler );
                m_proc.ErrorDataReceived += new DataReceivedEventHandler( StdErrorHandler );

                m_proc.Start( );
                started = true;

                // Waiting readers are released once Start succeeds, so m_proc.StandardInput is
                // valid by then, or when the worker stops.
                IsReady = true;

                // From here on, each line arrives through the handlers on other threads, which is
                // why the handlers lock the streams.
                m_proc.BeginOutputReadLine( );
                m_proc.BeginErrorReadLine( );

                m_proc.WaitForExit( );
            }
            catch( System.ComponentModel.Win32Exception we )
            {
                // If the process cannot be started, the message is appended to the error buffer,
                // so a caller reading StdErrReader sees why nothing ran.
                string msg = string.Format( "Couldn't start the process: \"{0}\". {1}"
                    , m_appPath, we.ToString( ) );
                lock( m_stderrStream )
                {
                    m_stderrStream.Seek( m_stderrWritePos, SeekOrigin.Begin );
                    m_stderr.WriteLine( msg );
                    m_stderr.Flush( );
                    m_stderrWritePos = m_stderrStream.Position;
                }
            }
            catch( System.Exception )
            {
            }
            finally
            {
                // Cleanup order matters: kill, wait for exit, clear IsRunning, then pulse every
                // monitor. The pulses let blocked getters and ReadLine calls recheck IsRunning and
                // return instead of waiting on.
                TerminateProcess( );
                if( started )
                {
                    // The parameterless WaitForExit also waits for redirected asynchronous output
                    // to be handled, so the handlers have run before IsRunning drops.
                    m_proc.WaitForExit( );
                }

                IsRunning = false;

                lock( m_readyLock )
                {
                    Monitor.PulseAll( m_readyLock );
                }

                // Unblock anyone waiting for output
                lock( m_stdoutStream )
                {
                    Monitor.PulseAll( m_stdoutStream );
                }

                // Unblock anyone waiting for output
                lock( m_stderrStream )
                {
                    Monitor.PulseAll( m_stderrStream );
                }
            }
        }

        /// <summary>
        /// Called by both Stop and the worker's cleanup. It kills only a process that has not
        /// exited, swallows the two exception types Kill can raise here, and always clears IsReady
        /// when a process object exists.
        /// </summary>
        protected void TerminateProcess( )
        {
            lock( m_terminationLock )
            {
                if ( m_proc != null )
                {
                    try
                    {
                        if ( !m_proc.HasExited )
                        {
                            m_proc.Kill( );
                        }
                    }
                    catch ( System.ComponentModel.Win32Exception )
                    {
                        // Typically, an abnormal exit in compile or linker status = error
                    }
                    catch ( InvalidOperationException )
                    {
                        // The process was never started
                    }
                    finally
                    {
                        IsReady = false;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one line at the saved write position, records the new end, and wakes one waiting
        /// reader. The final event of a closed stream has null Data, and WriteLine then adds an
        /// empty line.
        /// </summary>
        protected void StdOutputHandler( object sender, DataReceivedEventArgs args )
        {
            string line = args.Data;

            lock( m_stdoutStream )
            {
                m_stdoutStream.Seek( m_stdoutWritePos, SeekOrigin.Begin );
                m_stdout.WriteLine( line );
                m_stdout.Flush( );
                m_stdoutWritePos = m_stdoutStream.Position;
                Monitor.Pulse( m_stdoutStream );
            }
        }

        protected void StdErrorHandler( object sender, DataReceivedEventArgs args )
        {
            string line = args.Data;

            lock( m_stderrStream )
            {
                m_stderrStream.Seek( m_stderrWritePos, SeekOrigin.Begin );
                m_stderr.WriteLine( line );
                m_stderr.Flush( );
                m_stderrWritePos = m_stderrStream.Position;
                Monitor.Pulse( m_stderrStream );
            }
        }


        /// <summary>
        /// TextReader over a shared output buffer that keeps its own read position. Only ReadLine
        /// is overridden; it blocks until a line is available or the process has stopped.
        /// </summary>
        protected class SyncStreamReader : TextReader
        {
            public SyncStreamReader( CyIOExecWrapper exec, Stream s )
            {
                m_exec = exec;
                m_reader = new StreamReader( s );
                m_stream = s;
                m_readPos = 0;
            }

            public override string ReadLine( )
            {
                string line;
                lock( m_stream )
                {
                    m_stream.Seek( m_readPos, SeekOrigin.Begin );

                    // Loops until a line appears, so a null return means the worker has stopped
                    // and no further line was available.
                    while( ( line = m_reader.ReadLine( ) ) == null
                           && m_exec.IsRunning )
                    {
                        // Wait releases the stream lock so a handler can append. After waking, the
                        // stream is rewound to this reader's position because the handler moved
                        // it.
                        Monitor.Wait( m_stream );
                        m_stream.Seek( m_readPos, SeekOrigin.Begin );
                    }

                    if( line != null )
                    {
                        // The position advances only when a line was read, so the next call
                        // resumes from where this read left the stream.
                        m_readPos = m_stream.Position;
                    }
                }

                return line;
            }

            private CyIOExecWrapper m_exec;
            private StreamReader m_reader;
            private Stream m_stream;
            private long m_readPos;
        }

    }
    #endregion // Class CyIOExecWrapper
}
