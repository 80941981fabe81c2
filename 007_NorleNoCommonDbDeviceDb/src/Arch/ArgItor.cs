/*
 * Steps forward through a string array as an enumerator of strings, starting before the first
 * element, so MoveNext must succeed before Current is read.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
	public class ArgItor : System.Collections.Generic.IEnumerator<string>
	{
        public ArgItor(String[] args)
        {
            m_cur = -1;
            m_args = args;
        }

        public String Current
        {
            // Reading this before the first MoveNext, or after MoveNext returns false, indexes
            // outside the array and throws.
            get { return m_args[m_cur]; }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
        //Destructor
        ~ArgItor()
        {
            Dispose(false);
        }

        System.Object System.Collections.IEnumerator.Current
        {
            get { return (System.Object)Current; }
        }

        public bool MoveNext()
        {
            m_cur++;
            // For a two-element array, the third call moves the index to 2 and returns false;
            // Reset puts it back to -1.
            return (m_cur < m_args.Length);
        }

        public void Reset()
        {
            m_cur = -1;
        }

        int m_cur;
        String[] m_args;
	}
}
